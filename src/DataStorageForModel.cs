/*
 * Holds per-model data set from elsewhere: an identifier, a material index with -1 meaning unset,
 * texture and material lists, and a vector; Start does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Random = UnityEngine.Random;
using System.Timers;
using System;

public class DataStorageForModel : MonoBehaviour
{
	public string modelID = string.Empty;
	public int materialIndex = -1;
	[HideInInspector]
	public List<Texture> glassesMaterialTextureArray = new List<Texture> ( );
	public List<MaterialManager> materialManager = new List<MaterialManager>();
	[HideInInspector]
	public Vector3 modelVector = new Vector3( 100.0f, 100.0f, 100.0f );
	void Start ()
	{
	}
}
