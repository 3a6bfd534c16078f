/*
 * Serializable record of a resource type with an icon path and a target path.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ResourcesBody
{
	public ResouresType type;
	public string icon_path;
	public string target_path;
	
}
