/*
 * Holds serializable Unity settings for a base-makeup setup: model and preview prefabs, strings, a
 * target and a scale.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

//底妆系统
[System.Serializable]
public class OverallMakeup_data
{
    public GameObject Makeup_model;//载入的底妆Prefab
    public GameObject Makeup_ui;//底妆的预览Prefab（带Renderer）LocalScale=1
    public string[] Makeup_xmls;
    public string target = string.Empty;
    /// <summary>
    /// Hidden from the Inspector, but still serialized because it is public.
    /// </summary>
    [HideInInspector]
    public bool __instance = false;
    public float Makeup_model_Scale=1;
}
