/*
 * Shows an eyebrow material on a one-slot skinned mesh renderer and reports outcomes through
 * MainManager.Instance.Unity2Native, following the blush manager's steps with a single material
 * instead of two slots. Load picks a drawing by one-based index, builds a material from
 * makeup_material's shader, sets its colour and strength, and downloads its texture.
 * judge_load_finished then installs it or MakeupMaterial_hide, retrying once before it reports
 * failure. change_drawing, _AlphaLevel, Show, Hide and Revoke act on the loaded material.
 * Strengths set by the user are remembered per Name and index until clearDataToReturn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySDKs;
using LitJson;

/// <summary>
/// Reads its input from Eyebrow_data; Eyebrow_TL always receives a one-element material array.
/// </summary>
public class EyebrowManager : MonoBehaviour
{
    public Texture2D menu_icon;
    [HideInInspector]
    public Eyebrow_data data;
    public Material makeup_material;
    public Material eyebrow_max;
    public Material eyebrow_gsmh;
    public SkinnedMeshRenderer Eyebrow_TL;

    /// <summary>
    /// Material from the latest Load; null after a failure, which blocks change_drawing and
    /// _AlphaLevel, and its identity lets callbacks drop results from replaced loads.
    /// </summary>
    private Material __material;
    /// <summary>
    /// Completed steps of the current load, reset to 0 by Load.
    /// </summary>
    private int finished_index;
    public List<ResourcesBody> Body = new List<ResourcesBody>();
    /// <summary>
    /// One step per load: the _MainTex download or the path that skips it.
    /// </summary>
    private int finished_value = 1;
    private bool load_finished;
    /// <summary>
    /// Zero-based drawing index; with data.Name it forms the AlphaLevel_arr key, e.g. "Arch_0".
    /// </summary>
    private int draw_index_value;
    private bool show;
    private bool hide;
    /// <summary>
    /// Strengths set through _AlphaLevel, keyed by Name and index; a stored value only overrides
    /// the others when it is above 0.
    /// </summary>
    private Dictionary<string, float> AlphaLevel_arr = new Dictionary<string, float>();

    private void Start()
    {
        // Hides the eyebrow until the first Load finishes.
        Revoke();
    }

    /// <summary>
    /// Coroutine: waits a frame, resets state, then loads the drawing at the one-based draw_index,
    /// clamped to 1 and falling back to the first drawing when past the end (e.g. 5 with 3 drawings
    /// uses index 0). Missing inputs at layer 1 retry once after 0.2 seconds with layer 0; at layer
    /// 0 they send create_material_failed_makeup if load_callback is set.
    /// </summary>
    public IEnumerator Load(int draw_index, bool load_callback, bool drawing_callback, byte layer = 1)
    {
        yield return 0;
        load_finished = false;
        show = false;
        hide = false;
        finished_index = 0;
        draw_index_value = 0;
        // Uses Unity's object truth test, so a destroyed renderer or material counts as missing.
        if (Eyebrow_TL && this.data != null && makeup_material && this.data.drawings != null && this.data.drawings.Count > 0)
        {
            Eyebrow_drawing drawings_value = null;
            if (draw_index < 1)
            {
                draw_index = 1;
            }
            if (draw_index <= this.data.drawings.Count)
            {
                draw_index_value = draw_index - 1;
                drawings_value = this.data.drawings[draw_index_value];
            }
            else
            {
                drawings_value = this.data.drawings[0];
            }
            __material = new Material(makeup_material.shader);
            __material.name = "Eyebrow";
            float alpha = 1f;
            // Strength order: a positive stored value, then the drawing's _alpha_level unless it
            // is -1, then data._Color.a; e.g. _alpha_level 0.8 with nothing stored gives 0.8.
            if (this.data.drawings[draw_index_value]._alpha_level != -1f)
            {
                alpha = this.data.drawings[draw_index_value]._alpha_level;
            }
            else
            {
                alpha = this.data._Color.a;
            }
            if (AlphaLevel_arr != null)
            {
                string key = this.data.Name + "_" + draw_index_value;
                // A stored 0 is skipped here, so the fallback applies.
                if (AlphaLevel_arr.ContainsKey(key) && (AlphaLevel_arr[key] > 0))
                {
                    alpha = AlphaLevel_arr[key];
                }
            }
            if (drawings_value != null)
            {
                __material.SetColor("_Color", new Color(this.data._Color.r, this.data._Color.g, this.data._Color.b, alpha));
                // Reported before the texture arrives, whatever the outcome.
                MainManager.Instance.Unity2Native.Makeup_alpha("Eyebrow", alpha);
                if (drawings_value._MainTex_material != null && drawings_value._MainTex_material.Trim() != string.Empty)
                {
                    // A later Load replaces __material, so the callback can tell its load is stale.
                    Material material = __material;
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawings_value._MainTex_material, this.data.isLocal,
                        (texture) =>
                        {
                            if (material != __material) return;
                            if (texture != null)
                            {
                                __material.SetTexture("_MainTex", texture);
                            }
                            else
                            {
                                // A null texture makes judge_load_finished take the failure path.
                                __material = null;
                            }
                            finished_index += 1;
                            // Runs when the image arrives, a frame or more after the call below,
                            // which found finished_index still 0 and did nothing.
                            judge_load_finished(draw_index, load_callback, drawing_callback, layer);
                            texture = null;
                        }, 0);
                }
                else
                {
                    // Without a texture location, the step counts as done but failed.
                    finished_index += 1;
                    __material = null;
                }
            }
            else
            {
                finished_index += 1;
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
            else if (load_callback)
            {
                MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
            }
        }
    }

    /// <summary>
    /// Acts only once finished_index reaches finished_value. Success installs __material, sends the
    /// success message and, with drawing_callback, a JSON report. Failure installs
    /// MakeupMaterial_hide and either restarts Load at layer 0 or reports failure. load_finished is
    /// set either way.
    /// </summary>
    private void judge_load_finished(int draw_index, bool load_callback, bool drawing_callback, byte layer = 0)
    {
        if (this.finished_value <= this.finished_index)
        {
            if (__material != null)
            {
                Eyebrow_TL.materials = new Material[] { __material };
                Eyebrow_TL.materials[0].name = "Eyebrow";
                show = true;
                if (load_callback)
                {
                    MainManager.Instance.Unity2Native.Load_message("create_material_successful_makeup");
                }
                if (drawing_callback && this.data != null && this.data.drawings != null && this.data.drawings.Count > 0)
                {
                    string drawings_string = string.Empty;
                    // Builds one object per drawing in list order, with commas between them and
                    // none after the last; e.g. two drawings give
                    // {"target":"Eyebrow","drawings":[{"index":0,…},{"index":1,…}]}, each texture
                    // being a fixed base address followed by _MainTex_texture.
                    for (short i = 0; i < this.data.drawings.Count; i++)
                    {
                        string _MainTex_texture = this.data.drawings[i]._MainTex_texture;
                        // Null or blank values are sent as empty strings.
                        if (_MainTex_texture == null || _MainTex_texture.Trim() == string.Empty)
                        {
                            _MainTex_texture = string.Empty;
                        }
                        
                        string _MainTex_id = this.data.drawings[i]._MainTex_id;
                        if (_MainTex_id == null || _MainTex_id.Trim() == string.Empty)
                        {
                            _MainTex_id = string.Empty;
                        }
                        
                        if (i == this.data.drawings.Count - 1)
                        {
                            drawings_string += "{" + string.Format("\"index\":{0},\"id\":\"{1}\",\"texture\":\"https://assets.example/v1/makeup/{2}\"", i, _MainTex_id, _MainTex_texture) + "}";

                        }
                        else
                        {
                            drawings_string += "{" + string.Format("\"index\":{0},\"id\":\"{1}\",\"texture\":\"https://assets.example/v1/makeup/{2}\"", i, _MainTex_id, _MainTex_texture) + "},";
                        }
                    }
                    MainManager.Instance.Unity2Native.Makeup_drawings("{\"target\":\"Eyebrow\",\"drawings\":[" + drawings_string + "]}");
                    drawings_string = null;
                }
            }
            else
            {
                Eyebrow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                Eyebrow_TL.materials[0].name = "MakeupMaterial_hide";
                show = false;
                // Only a first attempt restarts; the restart runs at layer 0 and so cannot restart
                // again.
                if (layer == 1)
                {
                    StartCoroutine(Load(draw_index, load_callback, drawing_callback, 0));
                }
                else if (load_callback)
                {
                    MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
                }
            }
            load_finished = true;
        }
    }

    /// <summary>
    /// Switches to the drawing at zero-based __index after a successful Load, reusing __material.
    /// It sends change_material_failed_makeup at once when no material is loaded, the index is at
    /// or past the count, or the drawing has no texture location; otherwise the result is reported
    /// when the download ends.
    /// </summary>
    public void change_drawing(int __index)
    {
        if (Eyebrow_TL && this.data != null && __material != null)
        {
            Eyebrow_drawing drawings_value = null;
            if (this.data.drawings != null && this.data.drawings.Count > 0 && __index < this.data.drawings.Count)
            {
                drawings_value = this.data.drawings[__index];
                // Set before the download so _AlphaLevel and the stale check see the new index.
                draw_index_value = __index;
            }
            if (drawings_value != null)
            {
                if (drawings_value._MainTex_material != null && drawings_value._MainTex_material.Trim() != string.Empty)
                {
                    // A later Load or change_drawing, or clearDataToReturn, makes this download stale.
                    Material material = __material;
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawings_value._MainTex_material, this.data.isLocal,
                        (texture) =>
                        {
                            if (material != __material || this.data == null || __index != draw_index_value) return;
                            if (texture != null)
                            {
                                float alpha = 1f;
                                // Same strength order as Load, recomputed for the new drawing.
                                if (this.data.drawings[draw_index_value]._alpha_level != -1f)
                                {
                                    alpha = this.data.drawings[draw_index_value]._alpha_level;
                                }
                                else
                                {
                                    alpha = this.data._Color.a;
                                }
                                if (AlphaLevel_arr != null)
                                {
                                    string key = this.data.Name + "_" + draw_index_value;
                                    if (AlphaLevel_arr.ContainsKey(key) && (AlphaLevel_arr[key] > 0))
                                    {
                                        alpha = AlphaLevel_arr[key];
                                    }
                                }
                                __material.SetColor("_Color", new Color(this.data._Color.r, this.data._Color.g, this.data._Color.b, alpha));
                                MainManager.Instance.Unity2Native.Makeup_alpha("Eyebrow", alpha);
                                Texture _Tex = __material.GetTexture("_MainTex");
                                if (_Tex != null)
                                {
                                    // Destroys the old texture, allowing asset destruction, before
                                    // the new one is set.
                                    DestroyImmediate(_Tex, true);
                                }
                                _Tex = null;
                                __material.SetTexture("_MainTex", texture);
                                Eyebrow_TL.materials = new Material[] { __material };
                                Eyebrow_TL.materials[0].name = "Eyebrow";
                                MainManager.Instance.Unity2Native.Load_message("change_material_successful_makeup");
                            }
                            else
                            {
                                // A failed download keeps the previous texture in place.
                                MainManager.Instance.Unity2Native.Load_message("change_material_failed_makeup");
                            }
                            texture = null;
                        }, 0);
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
    /// 值为0-1
    /// </summary>
    public void _AlphaLevel(float value)
    {
        // Stores the value clamped to 0 to 1 (e.g. 1.3 becomes 1, -0.5 becomes 0) under Name and
        // index for later Loads, then applies it to _Color. Does nothing before a successful Load.
        if (Eyebrow_TL && this.data != null && __material != null)
        {
            if (value > 1f)
            {
                value = 1f;
            }
            else if (value < 0f)
            {
                value = 0f;
            }
            if (AlphaLevel_arr == null)
            {
                AlphaLevel_arr = new Dictionary<string, float>();
            }
            string key = this.data.Name + "_" + draw_index_value;
            // Replaces any earlier value for this drawing; 0 is stored, but later loads skip it.
            if (AlphaLevel_arr.ContainsKey(key))
            {
                AlphaLevel_arr[key] = value;
            }
            else
            {
                AlphaLevel_arr.Add(key, value);
            }
            __material.SetColor("_Color", new Color(this.data._Color.r, this.data._Color.g, this.data._Color.b, value));
            // While hidden the new strength waits for Show, which puts __material back.
            if (hide) return;
            Eyebrow_TL.materials = new Material[] { __material };
            Eyebrow_TL.materials[0].name = "Eyebrow";
        }
    }

    /// <summary>
    /// Resets the flags and shows MakeupMaterial_hide; __material and data are left untouched.
    /// </summary>
    public void Revoke()
    {
        load_finished = false;
        show = false;
        hide = false;
        if (Eyebrow_TL)
        {
            Eyebrow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
            Eyebrow_TL.materials[0].name = "MakeupMaterial_hide";
        }
    }

    /// <summary>
    /// No-op before a load finishes or while already shown; otherwise it restores __material, or
    /// the hide material after a failed load.
    /// </summary>
    public void Show()
    {
        if (!load_finished || show)
        {
            return;
        }
        show = true;
        hide = false;
        if (Eyebrow_TL)
        {
            if (__material != null)
            {
                Eyebrow_TL.materials = new Material[] { __material };
                Eyebrow_TL.materials[0].name = "Eyebrow";
            }
            else
            {
                Eyebrow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                Eyebrow_TL.materials[0].name = "MakeupMaterial_hide";
            }
        }
    }

    /// <summary>
    /// No-op before a load finishes or while already hidden; __material keeps its settings for
    /// Show.
    /// </summary>
    public void Hide()
    {
        if (!load_finished || hide)
        {
            return;
        }
        show = false;
        hide = true;
        if (Eyebrow_TL)
        {
            Eyebrow_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
            Eyebrow_TL.materials[0].name = "MakeupMaterial_hide";
        }
    }

    /// <summary>
    /// Resets for reuse; with data null, change_drawing and _AlphaLevel do nothing until data is
    /// set again, and Show and Hide wait for the next Load.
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
            // Strengths set for earlier products are forgotten.
            AlphaLevel_arr.Clear();
        }
    }
}
