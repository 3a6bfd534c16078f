/*
 * Holds scene references for glasses: four parent transforms, each paired with a GameObject slot
 * hidden from the Inspector, plus menu icons and resource lists for glasses and contact lenses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GlassesManager : MonoBehaviour
{
    public Texture2D menu_icon;
    public Texture2D menu_icon_Contactlenses;

    public Transform Glasses_parent_TL;
    [HideInInspector]
    public GameObject gameObject_TL;

    public Transform Glasses_parent_TR;
    [HideInInspector]
    public GameObject gameObject_TR;

    public Transform Glasses_parent_BL;
    [HideInInspector]
    public GameObject gameObject_BL;

    public Transform Glasses_parent_BR;
    [HideInInspector]
    public GameObject gameObject_BR;


    public List<ResourcesBody> Body = new List<ResourcesBody>();
    public List<ResourcesBody> Body_Contactlenses = new List<ResourcesBody>();

    void Start()
    {

    }
}
