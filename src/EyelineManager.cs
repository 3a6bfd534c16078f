/*
 * Puts an eyeliner drawing on one skinned mesh renderer and reports results through
 * MainManager.Instance.Unity2Native. Load, a coroutine, picks a drawing, builds a fresh material
 * with its color and strength, and downloads the drawing's texture. Once finished_index reaches
 * finished_value, judge_load_finished puts the material on the renderer, or puts the hide material
 * there and retries once. change_drawing swaps the texture on the loaded material and _AlphaLevel
 * changes its strength, and both need a finished Load first. Show, Hide and Revoke switch the
 * renderer between the loaded material and the hide material, and clearDataToReturn drops the data
 * and saved strengths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnitySDKs;

public class EyelineManager : MonoBehaviour
{
    public Texture2D menu_icon;

    [HideInInspector]
    public Eyeline_data data;
    public Material makeup_material;
    public SkinnedMeshRenderer Eyeline_TL;
    public List<ResourcesBody> Body = new List<ResourcesBody>();

    /// <summary>
    /// Material built by the latest Load. Null means the last load or download failed, and
    /// change_drawing, _AlphaLevel and Show all test it.
    /// </summary>
    private Material __material;
    /// <summary>
    /// Counts finished texture steps in the current Load. With finished_value fixed at 1, a single
    /// step, whether downloaded or skipped, completes the load.
    /// </summary>
    private int finished_index = 0;
    private int finished_value = 1;
    private bool load_finished = false;
    /// <summary>
    /// Zero-based index of the current drawing, unlike Load's one-based draw_index. It keys the
    /// saved strength and tells which change_drawing download is current.
    /// </summary>
    private int draw_index_value = 0;

    /// <summary>
    /// Strengths set by _AlphaLevel, keyed by data.Name, an underscore and the drawing index, so
    /// name A with drawing 2 gives "A_2". They outlive Load calls and are cleared only by
    /// clearDataToReturn.
    /// </summary>
    private Dictionary<string, float> AlphaLevel_arr = new Dictionary<string, float>();

    /// <summary>
    /// Both stay false until a load settles. They make a repeated Show or Hide call do nothing.
    /// </summary>
    private bool show, hide;

    void Start()
    {
        // Starts the renderer on the hide material before anything is loaded.
        Revoke();
    }

    /// <summary>
    /// draw_index is one-based. layer 1 is the first attempt and layer 0 the only retry: a failure
    /// at layer 1 starts one more Load at layer 0, and a failure at layer 0 sends
    /// create_material_failed_makeup when load_callback is set.
    /// </summary>
    public IEnumerator Load(int draw_index, bool load_callback, bool drawing_callback, byte layer = 1)
    {
        // Waits one frame, so a retry started from inside judge_load_finished runs its body on a
        // later frame.
        yield return 0;

        // Clearing load_finished makes Show and Hide do nothing until this load reaches
        // judge_load_finished.
        load_finished = false;
        show = false;
        hide = false;
        finished_index = 0;
        draw_index_value = 0;

        if (Eyeline_TL != null && data != null && makeup_material != null && data.drawings != null && data.drawings.Count > 0)
        {
            Eyeline_drawing drawing = null;
            // Low indexes are clamped and high ones fall back to the first drawing. With three
            // drawings, 0 becomes 1 and picks index 0, 2 picks index 1, and 5 picks index 0 with
            // draw_index_value left at 0.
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

            // Built from the template's shader alone, so the template's own property values are
            // not carried over.
            __material = new Material(makeup_material.shader);
            __material.name = "Eyeline";

            // Strength precedence: a saved value above 0 wins, then the drawing's _alpha_level
            // unless it is -1, then the alpha of data._Color. Example: _alpha_level 0.6 and a
            // saved 0.3 give 0.3, while a saved 0 is ignored and gives 0.6.
            float alpha = 1;
            if (data.drawings[draw_index_value]._alpha_level != -1)
            {
                alpha = data.drawings[draw_index_value]._alpha_level;
            }
            else
            {
                alpha = data._Color.a;
            }

            if (AlphaLevel_arr != null)
            {
                string attr_name = data.Name + "_" + draw_index_value;
                if (AlphaLevel_arr.ContainsKey(attr_name) && AlphaLevel_arr[attr_name] > 0)
                {
                    alpha = AlphaLevel_arr[attr_name];
                }
            }

            if (drawing != null)
            {
                __material.SetColor("_Color", new Color(data._Color.r, data._Color.g, data._Color.b, alpha));
                MainManager.Instance.Unity2Native.Makeup_alpha("Eyeline", alpha);
                if (drawing._MainTex_material != null && drawing._MainTex_material.Trim() != string.Empty)
                {
                    // A later Load replaces __material, so the callback can tell its load is stale.
                    Material material = __material;
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawing._MainTex_material, data.isLocal, delegate (Texture2D texture)
                    {
                        if (material != __material) return;
                        if (texture != null)
                        {
                            __material.SetTexture("_MainTex", texture);
                        }
                        else
                        {
                            // A failed download clears the material, so judge_load_finished shows
                            // the hide material and then retries or reports failure.
                            __material = null;
                        }

                        finished_index++;
                        // This call runs a frame or more after the one below it. The finished_index
                        // check makes sure only the call that sees the completed count applies the
                        // result.
                        judge_load_finished(draw_index, load_callback, drawing_callback, layer);
                    });
                }
                else
                {
                    // Without a texture URL the step still counts as done, but the load fails.
                    finished_index++;
                    __material = null;
                }
            }
            else
            {
                finished_index++;
                __material = null;
            }

            // Covers the paths that finish without a download; a download always reports on a
            // later frame, so here its count is still short.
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
    /// Does nothing until the expected number of steps is done. Then it settles the load either way
    /// and sets load_finished, which lets Show and Hide act.
    /// </summary>
    private void judge_load_finished(int draw_index, bool load_callback, bool drawing_callback, byte layer = 0)
    {
        if (finished_value <= finished_index)
        {
            if (__material != null)
            {
                Eyeline_TL.materials = new Material[] { __material };
                Eyeline_TL.materials[0].name = "Eyeline";

                show = true;

                if (load_callback)
                {
                    MainManager.Instance.Unity2Native.Load_message("create_material_successful_makeup");
                }

                // Builds one JSON object per drawing with its index, id and texture path, commas
                // only between objects, and sends them wrapped with the target name. Null or blank
                // ids and textures go out as empty strings. Example: two drawings give
                // [{"index":0,...},{"index":1,...}].
                if (drawing_callback && data != null && data.drawings != null && data.drawings.Count > 0)
                {
                    string tmp = string.Empty;
                    for (short di = 0; di < data.drawings.Count; di++)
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
                    MainManager.Instance.Unity2Native.Makeup_drawings("{\"target\":\"Eyeline\",\"drawings\":[" + tmp + "]}");
                }
            }
            else
            {
                // Failure path: the hide material goes back on the renderer.
                Eyeline_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                Eyeline_TL.materials[0].name = "MakeupMaterial_hide";
                show = false;

                // A failed first attempt retries at once at layer 0. A failed retry reports
                // failure when load_callback is set, then stops.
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

            // Also set on failure, so Show and Hide still act after a failed load; Show then puts
            // the hide material back.
            load_finished = true;
        }
    }

    /// <summary>
    /// __index is zero-based, unlike Load's draw_index. Needs a finished Load that left a material.
    /// Without one, or when __index is past the end or the drawing has no texture URL, it reports
    /// change_material_failed_makeup. On success the downloaded texture goes onto the existing
    /// material, with the strength worked out again for the new index.
    /// </summary>
    public void change_drawing(int __index)
    {
        if (Eyeline_TL != null && data != null && __material != null)
        {
            Eyeline_drawing drawing = null;
            if (data.drawings != null && data.drawings.Count > 0 && __index < data.drawings.Count)
            {
                drawing = data.drawings[__index];
                // Set before the download starts, so a second change_drawing makes the first one's
                // callback stale through the index check.
                draw_index_value = __index;
            }

            if (drawing != null)
            {
                if (drawing._MainTex_material != null && drawing._MainTex_material.Trim() != string.Empty)
                {
                    // A later Load or change_drawing, or clearDataToReturn, makes this download stale.
                    Material material = __material;
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawing._MainTex_material, data.isLocal, delegate (Texture2D texture)
                    {
                        if (material != __material || data == null || __index != draw_index_value) return;
                        if (texture != null)
                        {
                            // Same strength precedence as Load, using the new index, so a strength
                            // saved for this drawing is applied again.
                            float alpha = 1;
                            if (data.drawings[draw_index_value]._alpha_level != -1)
                            {
                                alpha = data.drawings[draw_index_value]._alpha_level;
                            }
                            else
                            {
                                alpha = data._Color.a;
                            }

                            if (AlphaLevel_arr != null)
                            {
                                string attr_name = data.Name + "_" + draw_index_value;
                                if (AlphaLevel_arr.ContainsKey(attr_name) && AlphaLevel_arr[attr_name] > 0)
                                {
                                    alpha = AlphaLevel_arr[attr_name];
                                }
                            }

                            __material.SetColor("_Color", new Color(data._Color.r, data._Color.g, data._Color.b, alpha));
                            MainManager.Instance.Unity2Native.Makeup_alpha("Eyeline", alpha);
                            // The previous texture is destroyed before the new one is set, with
                            // asset destruction allowed, so replaced downloads are not kept.
                            Texture oldMainTex = __material.GetTexture("_MainTex");
                            if (oldMainTex != null)
                            {
                                DestroyImmediate(oldMainTex, true);
                            }
                            __material.SetTexture("_MainTex", texture);
                            Eyeline_TL.materials = new Material[] { __material };
                            Eyeline_TL.materials[0].name = "Eyeline";

                            MainManager.Instance.Unity2Native.Load_message("change_material_successful_makeup");
                        }
                        else
                        {
                            // A failed download leaves the current drawing on screen and only
                            // reports failure.
                            MainManager.Instance.Unity2Native.Load_message("change_material_failed_makeup");
                        }
                    });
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
        else
        {
            MainManager.Instance.Unity2Native.Load_message("change_material_failed_makeup");
        }
    }

    /// <summary>
    /// Clamps value to 0..1, so 1.4 becomes 1, then saves it for the current drawing and puts it in
    /// the alpha of the material color. A saved 0 dims the material now, but Load and
    /// change_drawing skip saved zeros and use the drawing's default.
    /// </summary>
    public void _AlphaLevel(float value)
    {
        if (Eyeline_TL != null && data != null && __material != null)
        {
            if (value > 1)
            {
                value = 1;
            }
            else if (value < 0)
            {
                value = 0;
            }

            if (AlphaLevel_arr == null)
            {
                AlphaLevel_arr = new Dictionary<string, float>();
            }

            string attr_name = data.Name + "_" + draw_index_value;
            if (AlphaLevel_arr.ContainsKey(attr_name))
            {
                AlphaLevel_arr[attr_name] = value;
            }
            else
            {
                AlphaLevel_arr.Add(attr_name, value);
            }
            __material.SetColor("_Color", new Color(data._Color.r, data._Color.g, data._Color.b, value));
            // While hidden the new strength waits for Show, which puts __material back.
            if (hide) return;
            Eyeline_TL.materials = new Material[] { __material };
            Eyeline_TL.materials[0].name = "Eyeline";
        }
    }

    /// <summary>
    /// Hides the makeup and clears load_finished, so Show and Hide do nothing until the next Load
    /// settles. __material itself is kept.
    /// </summary>
    public void Revoke()
    {
        load_finished = false;
        show = false;
        hide = false;

        if (Eyeline_TL != null)
        {
            Eyeline_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
            Eyeline_TL.materials[0].name = "MakeupMaterial_hide";
        }
    }

    public void Show()
    {
        // Acts only after a settled load and when not already shown.
        if (!load_finished || show)
        {
            return;
        }

        show = true;
        hide = false;


        if (Eyeline_TL != null)
        {
            if (__material != null)
            {
                Eyeline_TL.materials = new Material[] { __material };
                Eyeline_TL.materials[0].name = "Eyeline";
            }
            else
            {
                // A failed load leaves __material null, so showing falls back to the hide
                // material.
                Eyeline_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                Eyeline_TL.materials[0].name = "MakeupMaterial_hide";
            }
        }
    }

    public void Hide()
    {
        // Acts only after a settled load and when not already hidden; __material keeps its texture
        // and strength for Show.
        if (!load_finished || hide)
        {
            return;
        }
        show = false;
        hide = true;

        if (Eyeline_TL != null)
        {
            Eyeline_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
            Eyeline_TL.materials[0].name = "MakeupMaterial_hide";
        }
    }

    /// <summary>
    /// Drops data, the icon reference, the Body list and saved strengths, but leaves the renderer
    /// and __material as they are. With data null, change_drawing reports failure, _AlphaLevel does
    /// nothing, and pending change_drawing callbacks return early.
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
