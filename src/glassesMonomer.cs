/*
 * Pairs a target name with one MaterialAttribute set of material settings.
 */
using UnityEngine;

[System.Serializable]
public class glassesMonomer {
	public string target = string.Empty;
	public MaterialAttribute materiaData = new MaterialAttribute();

}
