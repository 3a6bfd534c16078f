/*
 * Serializable eyeline makeup data with the same shape as the eyelash classes: a local flag, a
 * name, a color, and drawings with optional alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnitySDKs;

[System.Serializable]
public class Eyeline_drawing
{
    public string _MainTex_id;
    public string _MainTex_texture;
    public string _MainTex_material;
    public float _alpha_level = -1f;
}
[System.Serializable]
public class Eyeline_data
{
    public bool isLocal;
    public string Name = string.Empty;
    public Color _Color;
    public List<Eyeline_drawing> drawings = new List<Eyeline_drawing>();
}
