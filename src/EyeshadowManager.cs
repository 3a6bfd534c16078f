/*
 * Puts an eyeshadow drawing on one skinned mesh renderer, built from a main texture and an
 * optional mask, and reports results through MainManager.Instance.Unity2Native. Load and
 * change_drawing each start one or two downloads into a fresh two-slot shadowCombineTextureArr and
 * count them in finished_index against finished_value. The last download to arrive makes
 * judge_load_finished or __change_drawing set the textures on __material and put it on the
 * renderer, or put the hide material there. Strength is saved at twice the slider value and
 * reported at half. Show, Hide, Revoke and clearDataToReturn swap or reset what the renderer
 * shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnitySDKs;

/// <summary>
/// Load only requires the colors list to be non-empty.
/// </summary>
[Serializable]
public class Eyeshadow_colors
{
    public Color _Color;
    public float _OpenSF;
}

[Serializable]
public class Eyeshadow_material
{
    public float _ColorAlpha;
    public float _OpenDJ;
    public float _SF;
    public float alpha_level = -1;
}

/// <summary>
/// One eyeshadow drawing. _Theshadowcombineurl is the main texture and must load,
/// _TheshadowGallerycombineurl is the optional mask, and _MainTex_id and _MainTex_texture are only
/// reported to the native side.
/// </summary>
[Serializable]
public class Eyeshadow_drawing
{
    public string _MainTex_id = null;
    public string _MainTex_texture = null;
    public string _MainTex_material = null;
    public List<Eyeshadow_material> attribute = new List<Eyeshadow_material>();
    public string _Theshadowcombineurl = null;
    public string _TheshadowGallerycombineurl = null;
}

/// <summary>
/// Name keys the saved strengths and isLocal is passed to every download.
/// </summary>
[Serializable]
public class Eyeshadow_data
{
    public string Name = string.Empty;
    public bool isLocal;
    public List<Eyeshadow_colors> colors = new List<Eyeshadow_colors>();
    public List<Eyeshadow_drawing> drawings = new List<Eyeshadow_drawing>();
}

public class EyeshadowManager : MonoBehaviour
{
    public Texture2D menu_icon;

    [HideInInspector]
    public Eyeshadow_data data;
    public Material makeup_material;
    /// <summary>
    /// Shared texture set as _SFTex, only when a drawing has a mask.
    /// </summary>
    public Texture2D SFTex;
    public SkinnedMeshRenderer Eyeshadow_TL;
    public List<ResourcesBody> Body = new List<ResourcesBody>();

    /// <summary>
    /// Built by each Load. A failed main texture and Revoke set it to null, after which
    /// change_drawing reports failure and _AlphaLevel does nothing until the next Load.
    /// </summary>
    private Material __material;
    private int finished_index = 0;
    /// <summary>
    /// Number of downloads a load waits for: 1, plus 1 when the drawing has a mask URL.
    /// </summary>
    private int finished_value = 1;
    private bool load_finished = false;
    private int draw_index_value = 0;

    [HideInInspector]
    public Texture2D[] shadowCombineTextureArr;

    /// <summary>
    /// Saved strengths, keyed by data.Name, an underscore and the drawing index, each holding twice
    /// the slider value.
    /// </summary>
    private Dictionary<string, float> AlphaLevel_arr = new Dictionary<string, float>();

    private bool show, hide;

    void Start()
    {
        Revoke();
    }

    /// <summary>
    /// draw_index is one-based; layer 1 is the first attempt and layer 0 the only retry. Empty
    /// colors or drawings fail at once with no retry, while a missing renderer, data or template
    /// retries after 0.2 seconds.
    /// </summary>
    public IEnumerator Load(int draw_index, bool load_callback, bool drawing_callback, byte layer = 1)
    {
        // Waits one frame, so a retry started inside judge_load_finished runs on a later frame.
        yield return 0;

        load_finished = false;
        show = false;
        hide = false;
        finished_index = 0;
        draw_index_value = 0;

        if (Eyeshadow_TL != null && data != null && data.colors != null && data.drawings != null && makeup_material != null)
        {
            if (data.colors.Count == 0 || data.drawings.Count == 0)
            {
                if (load_callback)
                {
                    MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
                }
                yield break;
            }

            Eyeshadow_drawing drawing = null;
            if (data.drawings != null && data.drawings.Count > 0)
            {
                // Same index rule as EyelineManager: below 1 counts as 1, and past the end falls
                // back to the first drawing with draw_index_value 0.
                if (draw_index < 1)
                {
                    draw_index = 1;
                }

                if (draw_index <= data.drawings.Count)
                {
                    draw_index_value = draw_index - 1;
                    drawing = data.drawings[draw_index_value];
                }
                else
                {
                    drawing = data.drawings[0];
                }
            }

            __material = new Material(makeup_material.shader);
            __material.name = "Eyeshadow";

            // Starts at 1 and only a saved value above 0 replaces it; the drawing's alpha_level is
            // not read here.
            float alpha = 1;

            if (AlphaLevel_arr != null)
            {
                string attr_name = data.Name + "_" + draw_index_value;
                if (AlphaLevel_arr.ContainsKey(attr_name) && AlphaLevel_arr[attr_name] > 0)
                {
                    alpha = AlphaLevel_arr[attr_name];
                }
            }

            __material.SetFloat("_TransVal", alpha);
            // The saved value is twice the slider value, so halving reports the slider value. A
            // saved 0.8 sets _TransVal to 0.8 and reports 0.4, and the default 1 reports 0.5.
            MainManager.Instance.Unity2Native.Makeup_alpha("Eyeshadow", alpha / 2f);
            __material.SetFloat("_Light", MainManager.Instance.eyeshadow_Light);
            if (drawing != null)
            {
                // Example: with both URLs set, finished_value is 2, so the first callback only
                // counts and the second settles the load. With no mask URL, one callback settles
                // it.
                finished_value = 1;

                if (drawing._TheshadowGallerycombineurl != null && drawing._TheshadowGallerycombineurl.Trim() != string.Empty)
                {
                    finished_value++;
                }

                // Slot 0 holds the main texture and slot 1 the mask. A missing mask is allowed,
                // but a missing main texture fails the load. A later Load or change_drawing makes
                // a new array, so the callbacks can tell they are stale.
                this.shadowCombineTextureArr = new Texture2D[2];
                Texture2D[] textures = shadowCombineTextureArr;

                if (drawing._Theshadowcombineurl != null && drawing._Theshadowcombineurl.Trim() != string.Empty)
                {
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawing._Theshadowcombineurl, data.isLocal, delegate (Texture2D texture)
                    {
                        if (textures != shadowCombineTextureArr) return;
                        if (texture != null)
                        {
                            shadowCombineTextureArr[0] = texture;
                        }
                        else
                        {
                            // A failed main texture fails the whole load.
                            __material = null;
                        }

                        finished_index++;
                        judge_load_finished(draw_index, load_callback, drawing_callback, layer);
                    });
                }
                else
                {
                    // No main URL: every step is marked done, and the judge_load_finished call
                    // below fails the load.
                    finished_index = finished_value;
                    __material = null;
                }

                if (drawing._TheshadowGallerycombineurl != null && drawing._TheshadowGallerycombineurl.Trim() != string.Empty)
                {
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawing._TheshadowGallerycombineurl, data.isLocal, delegate (Texture2D texture)
                    {
                        if (textures != shadowCombineTextureArr) return;
                        // A failed mask still counts as done, and the drawing then shows without a
                        // mask.
                        if (texture != null)
                        {
                            shadowCombineTextureArr[1] = texture;
                        }

                        finished_index++;
                        judge_load_finished(draw_index, load_callback, drawing_callback, layer);
                    });
                }
            }
            else
            {
                finished_index = finished_value;
            }

            // Settles the load here only when no download is pending; otherwise the count is still
            // short and the last callback settles it.
            judge_load_finished(draw_index, load_callback, drawing_callback, layer);
        }
        else
        {
            if (layer == 1)
            {
                yield return new WaitForSeconds(0.2f);
                StartCoroutine(Load(draw_index, load_callback, drawing_callback, 0));
            }
            else
            {
                if (load_callback)
                {
                    MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
                }
            }
        }
    }

    /// <summary>
    /// Waits until finished_index reaches finished_value, then applies the textures or the hide
    /// material, and sets load_finished either way so Show and Hide can act.
    /// </summary>
    private void judge_load_finished(int draw_index, bool load_callback, bool drawing_callback, byte layer = 0)
    {
        if (finished_value <= finished_index)
        {
            if (__material != null && shadowCombineTextureArr != null)
            {
                __material.SetTexture("_MainTex", shadowCombineTextureArr[0]);
                // With a mask it sets SFTex, the mask and _OpenSF 1. Without one, _OpenSF is 0 and
                // the fresh material gets neither texture.
                if (shadowCombineTextureArr[1] != null)
                {
                    __material.SetTexture("_SFTex", SFTex);
                    __material.SetTexture("_Mask", shadowCombineTextureArr[1]);
                    __material.SetFloat("_OpenSF", 1);
                    Eyeshadow_TL.materials = new Material[] { __material };
                }
                else
                {
                    __material.SetFloat("_OpenSF", 0);
                    Eyeshadow_TL.materials = new Material[] { __material };
                }

                Eyeshadow_TL.materials[0].name = "Eyeshadow";

                show = true;

                if (load_callback)
                {
                    MainManager.Instance.Unity2Native.Load_message("create_material_successful_makeup");
                }

                // Same JSON list as EyelineManager: one object per drawing with index, id and
                // texture path, blanks sent as empty strings, commas only between objects.
                if (drawing_callback && data != null && data.drawings != null && data.drawings.Count > 0)
                {
                    string tmp = string.Empty;
                    for (int di = 0; di < data.drawings.Count; di++)
                    {
                        string texture = data.drawings[di]._MainTex_texture;
                        if (texture == null || texture.Trim() == string.Empty)
                        {
                            texture = string.Empty;
                        }
                        string material = data.drawings[di]._MainTex_id;
                        if (material == null || material.Trim() == string.Empty)
                        {
                            material = string.Empty;
                        }
                        if (di == (data.drawings.Count - 1))
                        {
                            tmp = tmp + "{\"index\":" + di + ",\"id\":\"" + material + "\",\"texture\":\"https://assets.example/v1/catalog/" + texture + "\"}";
                        }
                        else
                        {
                            tmp = tmp + "{\"index\":" + di + ",\"id\":\"" + material + "\",\"texture\":\"https://assets.example/v1/catalog/" + texture + "\"},";
                        }
                    }
                    MainManager.Instance.Unity2Native.Makeup_drawings("{\"target\":\"Eyeshadow\",\"drawings\":[" + tmp + "]}");
                }
            }
            else
            {
                // Failure path: the hide material goes on. A first attempt retries at layer 0, and
                // a retry reports failure when load_callback is set.
                Eyeshadow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                show = false;

                if (layer == 1)
                {
                    StartCoroutine(Load(draw_index, load_callback, drawing_callback, 0));
                }
                else
                {
                    if (load_callback)
                    {
                        MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
                    }
                }
            }

            load_finished = true;
        }
    }

    /// <summary>
    /// __index is zero-based. Needs a finished Load that left a material. It reloads the drawing's
    /// textures into a new array and settles through __change_drawing, which sends no success
    /// message. An index past the end reports change_material_failed_makeup.
    /// </summary>
    public void change_drawing(int __index)
    {
        if (Eyeshadow_TL != null && data != null && __material != null)
        {
            Eyeshadow_drawing drawing = null;
            if (data.drawings != null && data.drawings.Count > 0 && __index < data.drawings.Count)
            {
                drawing = data.drawings[__index];
                // Stored before the downloads, so __change_drawing reads the saved strength for
                // the new drawing.
                draw_index_value = __index;
            }

            if (drawing != null)
            {
                // A later Load or change_drawing makes a new array, and clearDataToReturn drops
                // data, so the callbacks can tell they are stale.
                this.shadowCombineTextureArr = new Texture2D[2];
                Texture2D[] textures = shadowCombineTextureArr;

                // Resets the count for this drawing: 1 step, or 2 with a mask URL.
                finished_index = 0;
                finished_value = 1;
                if (drawing._TheshadowGallerycombineurl != null && drawing._TheshadowGallerycombineurl.Trim() != string.Empty)
                {
                    finished_value++;
                }

                if (drawing._Theshadowcombineurl != null && drawing._Theshadowcombineurl.Trim() != string.Empty)
                {
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawing._Theshadowcombineurl, data.isLocal, delegate (Texture2D texture)
                    {
                        if (textures != shadowCombineTextureArr || data == null) return;
                        if (texture != null)
                        {
                            shadowCombineTextureArr[0] = texture;
                        }
                        else
                        {
                            // A failed main texture clears __material, so later change_drawing and
                            // _AlphaLevel calls report failure or do nothing until Load runs
                            // again.
                            __material = null;
                        }
                        finished_index++;
                        __change_drawing(drawing);
                    });
                }
                else
                {
                    finished_index = finished_value;
                    __material = null;
                    // Without a main URL the drawing fails at once, which hides the old one.
                    __change_drawing(drawing);
                }

                if (drawing._TheshadowGallerycombineurl != null && drawing._TheshadowGallerycombineurl.Trim() != string.Empty)
                {
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawing._TheshadowGallerycombineurl, data.isLocal, delegate (Texture2D texture)
                    {
                        if (textures != shadowCombineTextureArr || data == null) return;
                        if (texture != null)
                        {
                            shadowCombineTextureArr[1] = texture;
                        }
                        finished_index++;
                        __change_drawing(drawing);
                    });
                }
            }
            else
            {
                MainManager.Instance.Unity2Native.Load_message("change_material_failed_makeup");
            }

        }
        else
        {
            MainManager.Instance.Unity2Native.Load_message("change_material_failed_makeup");
        }
    }

    /// <summary>
    /// Runs after each counted step and acts only once the count is complete. It repeats
    /// judge_load_finished's texture setup, then applies the saved strength again and sets show and
    /// load_finished. It neither retries nor sends a load message.
    /// </summary>
    private void __change_drawing(Eyeshadow_drawing drawing)
    {
        if (finished_value <= finished_index)
        {
            if (__material != null && shadowCombineTextureArr != null)
            {
                __material.SetTexture("_MainTex", shadowCombineTextureArr[0]);

                if (shadowCombineTextureArr[1] != null)
                {
                    __material.SetTexture("_SFTex", SFTex);
                    __material.SetTexture("_Mask", shadowCombineTextureArr[1]);
                    __material.SetFloat("_OpenSF", 1);
                    Eyeshadow_TL.materials = new Material[] { __material };
                }
                else
                {
                    __material.SetFloat("_OpenSF", 0);
                    Eyeshadow_TL.materials = new Material[] { __material };
                }

                Eyeshadow_TL.materials[0].name = "Eyeshadow";

                // A saved strength counts only above 0. A saved 0.6 sets _TransVal 0.6 and reports
                // 0.3, and with no saved value it sets 1 and reports 0.5.
                float alpha = 1;
                if (AlphaLevel_arr != null)
                {
                    string attr_name = data.Name + "_" + draw_index_value;
                    if (AlphaLevel_arr.ContainsKey(attr_name) && AlphaLevel_arr[attr_name] > 0)
                    {
                        alpha = AlphaLevel_arr[attr_name];
                    }
                }

                Eyeshadow_TL.materials[0].SetFloat("_TransVal", alpha);
                MainManager.Instance.Unity2Native.Makeup_alpha("Eyeshadow", alpha / 2f);
                show = true;
            }
            else
            {
                Eyeshadow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                show = false;
            }

            load_finished = true;
        }
    }

    /// <summary>
    /// Clamps value to 0..1 and doubles it before saving and applying, so 0.3 becomes 0.6 and 1.5
    /// becomes 2. It writes _TransVal on the first renderer material that has that property and
    /// stops there; __material is only checked as a precondition.
    /// </summary>
    public void _AlphaLevel(float value)
    {
        if (Eyeshadow_TL != null && Eyeshadow_TL.materials != null && data != null && __material != null)
        {
            if (value > 1)
            {
                value = 1;
            }
            else if (value < 0)
            {
                value = 0;
            }

            float value_tmp = value * 2;

            if (AlphaLevel_arr == null)
            {
                AlphaLevel_arr = new Dictionary<string, float>();
            }

            string attr_name = data.Name + "_" + draw_index_value;
            if (AlphaLevel_arr.ContainsKey(attr_name))
            {
                AlphaLevel_arr[attr_name] = value_tmp;
            }
            else
            {
                AlphaLevel_arr.Add(attr_name, value_tmp);
            }

            for (int i = 0; i < Eyeshadow_TL.materials.Length; i++)
            {
                if (Eyeshadow_TL.materials[i] != null && Eyeshadow_TL.materials[i].HasProperty("_TransVal"))
                {
                    Eyeshadow_TL.materials[i].SetFloat("_TransVal", value_tmp);
                    break;
                }
            }
        }
    }

    public void Revoke()
    {
        load_finished = false;
        show = false;
        hide = false;

        if (Eyeshadow_TL != null)
        {
            Eyeshadow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
            Eyeshadow_TL.materials[0].name = "MakeupMaterial_hide";
        }
        // Unlike EyelineManager.Revoke, it also drops __material, so change_drawing reports
        // failure and _AlphaLevel does nothing until the next Load.
        __material = null;
    }

    public void Show()
    {
        // Acts only after a settled load and when not already shown; after a failed load it shows
        // the hide material.
        if (!load_finished || show)
        {
            return;
        }

        show = true;
        hide = false;


        if (Eyeshadow_TL != null)
        {
            if (__material != null)
            {
                Eyeshadow_TL.materials = new Material[] { __material };
                Eyeshadow_TL.materials[0].name = "Eyeshadow";
            }
            else
            {
                Eyeshadow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                Eyeshadow_TL.materials[0].name = "MakeupMaterial_hide";
            }
        }
    }

    public void Hide()
    {
        // Acts only after a settled load and when not already hidden; __material keeps its
        // textures for Show.
        if (!load_finished || hide)
        {
            return;
        }
        show = false;
        hide = true;

        if (Eyeshadow_TL != null)
        {
            Eyeshadow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
            Eyeshadow_TL.materials[0].name = "MakeupMaterial_hide";
        }
    }

    /// <summary>
    /// Drops data, the icon reference, the Body list and saved strengths, but not __material or the
    /// renderer. Pending change_drawing callbacks then return early on the data check.
    /// </summary>
    public void clearDataToReturn()
    {
        if (menu_icon != null)
        {
            menu_icon = null;
        }

        if (Body != null)
        {
            Body.Clear();
        }
        data = null;

        load_finished = false;
        show = false;
        hide = false;

        if (AlphaLevel_arr != null)
        {
            AlphaLevel_arr.Clear();
        }

    }
}
