/*
 * Holds a texture URL and a shader name, the latter empty by default.
 */
using UnityEngine;

[System.Serializable]
public class meitongMonomer {

	public string texture_url;
	public string material_shader = string.Empty;
}
