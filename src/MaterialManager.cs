/*
 * Pairs glassesMonomer and meitongMonomer data with a material name and an index that defaults to
 * -1.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialManager
{
	public List<glassesMonomer> glassesData;
	public meitongMonomer meitongData;
	public int materialIndex = -1;
	public string materialName = string.Empty;
}
