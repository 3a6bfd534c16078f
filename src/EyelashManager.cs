/*
 * Applies eyelash makeup to a skinned mesh. Load picks one entry of Eyelash_data.drawings, builds
 * a new material from makeup_material's shader with a color and alpha, and downloads its texture;
 * judge_load_finished then puts that material on Eyelash_TL, or puts the shared hide material
 * there and retries once. Results go to the native side through MainManager.Instance.Unity2Native
 * messages. change_drawing and _AlphaLevel edit the loaded material in place, so they need a
 * successful Load first. Show and Hide act only after load_finished, and an alpha table keyed by
 * name and index outlasts each load so a chosen strength is applied again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySDKs;
using LitJson;

/// <summary>
/// One selectable drawing: _MainTex_material is the image loaded as the texture, while _MainTex_id
/// and _MainTex_texture are only copied into the drawings message sent to the native side.
/// </summary>
[System.Serializable]
public class Eyelash_drawing
{
    public string _MainTex_id;
    public string _MainTex_texture;
    public string _MainTex_material;
    /// <summary>
    /// -1 means no alpha of its own, so Load and change_drawing use the alpha of
    /// Eyelash_data._Color instead.
    /// </summary>
    public float _alpha_level = -1f;
}
[System.Serializable]
public class Eyelash_data
{
    /// <summary>
    /// Passed unchanged to the image loader for each download of these drawings.
    /// </summary>
    public bool isLocal;
    /// <summary>
    /// Name prefixes the AlphaLevel_arr keys, so drawings of different data sets keep separate
    /// alpha values.
    /// </summary>
    public string Name = string.Empty;
    public Color _Color;
    public List<Eyelash_drawing> drawings = new List<Eyelash_drawing>();
}
public class EyelashManager : MonoBehaviour
{
    public Texture2D menu_icon;
    [HideInInspector]
    public Eyelash_data data;
    public Material makeup_material;
    public SkinnedMeshRenderer Eyelash_TL;

    private Material __material;
    /// <summary>
    /// Counts the texture steps completed in the current Load; judge_load_finished acts only once
    /// this reaches finished_value, which is 1 because a Load has one texture.
    /// </summary>
    private int finished_index;
    public List<ResourcesBody> Body = new List<ResourcesBody>();
    private int finished_value = 1;
    /// <summary>
    /// Set by judge_load_finished whether the load worked or not; Show and Hide do nothing until
    /// then.
    /// </summary>
    private bool load_finished;
    /// <summary>
    /// Zero-based index of the drawing in use, also the suffix of the alpha key.
    /// </summary>
    private int draw_index_value;
    private bool show;
    private bool hide;
    /// <summary>
    /// Keys are Name + "_" + index, e.g. "Lash_2"; values are alphas set through _AlphaLevel.
    /// </summary>
    private Dictionary<string, float> AlphaLevel_arr = new Dictionary<string, float>();

    private void Start()
    {
        Revoke();
    }

    /// <summary>
    /// Coroutine where layer 1 is the first attempt and 0 the only retry. The retry starts after
    /// 0.2 s when inputs are missing, or from judge_load_finished when no material results.
    /// </summary>
    public IEnumerator Load(int draw_index, bool load_callback, bool drawing_callback, byte layer = 1)
    {
        // Waits one frame before reading any fields, so data assigned in the same frame as
        // StartCoroutine is seen.
        yield return 0;
        load_finished = false;
        show = false;
        hide = false;
        finished_index = 0;
        draw_index_value = 0;
        if (Eyelash_TL && this.data != null && makeup_material && this.data.drawings != null && this.data.drawings.Count > 0)
        {
            Eyelash_drawing drawings_value = null;
            // draw_index is one-based: 0 or less becomes 1, e.g. 3 with five drawings selects
            // index 2, and a value past Count uses the first drawing with draw_index_value left at
            // 0.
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
            __material.name = "Eyelash";
            float alpha = 1f;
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
                // Only a stored value above 0 overrides, e.g. "Lash_2" holding 0.5 gives alpha
                // 0.5, while a stored 0 keeps the alpha chosen above.
                if (AlphaLevel_arr.ContainsKey(key) && (AlphaLevel_arr[key] > 0))
                {
                    alpha = AlphaLevel_arr[key];
                }
            }
            if (drawings_value != null)
            {
                __material.SetColor("_Color", new Color(this.data._Color.r, this.data._Color.g, this.data._Color.b, alpha));
                MainManager.Instance.Unity2Native.Makeup_alpha("Eyelash", alpha);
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
                                // A failed download leaves no material, which judge_load_finished
                                // treats as failure.
                                __material = null;
                            }
                            finished_index += 1;
                            judge_load_finished(draw_index, load_callback, drawing_callback, layer);
                            texture = null;
                        }, 0);
                }
                else
                {
                    // Without a texture path the step still counts as done but leaves no material,
                    // so the load fails.
                    finished_index += 1;
                    __material = null;
                }
            }
            else
            {
                finished_index += 1;
                __material = null;
            }
            // Completes the load at once for the branches that already counted; with a download
            // pending the count is still 0, so this call does nothing and the callback's call
            // finishes it.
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
    /// Reached once per Load after its texture step; on success it applies __material and reports,
    /// on failure it shows the hide material and either restarts Load with layer 0 or reports
    /// failure.
    /// </summary>
    private void judge_load_finished(int draw_index, bool load_callback, bool drawing_callback, byte layer = 0)
    {
        if (this.finished_value <= this.finished_index)
        {
            if (__material != null)
            {
                Eyelash_TL.materials = new Material[] { __material };
                Eyelash_TL.materials[0].name = "Eyelash";
                show = true;
                if (load_callback)
                {
                    MainManager.Instance.Unity2Native.Load_message("create_material_successful_makeup");
                }
                if (drawing_callback && this.data != null && this.data.drawings != null && this.data.drawings.Count > 0)
                {
                    string drawings_string = string.Empty;
                    for (int i = 0; i < this.data.drawings.Count; i++)
                    {
                        string _MainTex_texture = this.data.drawings[i]._MainTex_texture;
                        if (_MainTex_texture == null || _MainTex_texture.Trim() == string.Empty)
                        {
                            _MainTex_texture = string.Empty;
                        }
                        
                        string _MainTex_id = this.data.drawings[i]._MainTex_id;
                        if (_MainTex_id == null || _MainTex_id.Trim() == string.Empty)
                        {
                            _MainTex_id = string.Empty;
                        }
                        
                        // Builds a JSON array by hand, one object per drawing with blank fields
                        // sent as empty strings and no comma after the last, e.g. two drawings
                        // give [{...},{...}].
                        if (i == this.data.drawings.Count - 1)
                        {
                            drawings_string += "{" + string.Format("\"index\":{0},\"id\":\"{1}\",\"texture\":\"https://assets.example/v1/makeup/{2}\"", i, _MainTex_id, _MainTex_texture) + "}";

                        }
                        else
                        {
                            drawings_string += "{" + string.Format("\"index\":{0},\"id\":\"{1}\",\"texture\":\"https://assets.example/v1/makeup/{2}\"", i, _MainTex_id, _MainTex_texture) + "},";
                        }
                    }
                    MainManager.Instance.Unity2Native.Makeup_drawings("{\"target\":\"Eyelash\",\"drawings\":[" + drawings_string + "]}");
                    drawings_string = null;
                }
            }
            else
            {
                Eyelash_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                Eyelash_TL.materials[0].name = "MakeupMaterial_hide";
                show = false;
                if (layer == 1)
                {
                    StartCoroutine(Load(draw_index, load_callback, drawing_callback, 0));
                }
                else if (load_callback)
                {
                    MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
                }
            }
            // Set on failure too, so Show and Hide still work and Show falls back to the hide
            // material.
            load_finished = true;
        }
    }

    /// <summary>
    /// __index is zero-based, unlike Load's draw_index, and needs a material from a successful
    /// Load. Each failure path reports change_material_failed_makeup, and the texture is swapped
    /// only when the download returns.
    /// </summary>
    public void change_drawing(int __index)
    {
        if (Eyelash_TL && this.data != null && __material != null)
        {
            Eyelash_drawing drawings_value = null;
            if (this.data.drawings != null && this.data.drawings.Count > 0 && __index < this.data.drawings.Count)
            {
                drawings_value = this.data.drawings[__index];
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
                            // Also drops the result if data was cleared or another drawing has
                            // been chosen since, so only the latest request applies.
                            if (material != __material || this.data == null || __index != draw_index_value) return;
                            if (texture != null)
                            {
                                // Alpha follows the same order as in Load: the drawing's own
                                // level, otherwise the color's alpha, then a stored value above 0.
                                float alpha = 1f;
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
                                MainManager.Instance.Unity2Native.Makeup_alpha("Eyelash", alpha);
                                // The old texture is destroyed, assets included since the flag is
                                // true, before the new one is set.
                                Texture _Tex = __material.GetTexture("_MainTex");
                                if (_Tex != null)
                                {
                                    DestroyImmediate(_Tex, true);
                                }
                                _Tex = null;
                                __material.SetTexture("_MainTex", texture);
                                // The material array is reassigned even while hidden, which makes
                                // the new drawing visible.
                                Eyelash_TL.materials = new Material[] { __material };
                                Eyelash_TL.materials[0].name = "Eyelash";
                                MainManager.Instance.Unity2Native.Load_message("change_material_successful_makeup");
                            }
                            else
                            {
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
        // Needs a loaded material. The value is clamped (1.4 becomes 1, -0.2 becomes 0) and stored
        // under the current drawing's key so a later Load can use it, though Load skips a stored
        // 0.
        if (Eyelash_TL && this.data != null && __material != null)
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
            Eyelash_TL.materials = new Material[] { __material };
            Eyelash_TL.materials[0].name = "Eyelash";
        }
    }

    /// <summary>
    /// Called from Start, so the mesh shows the hide material until a Load succeeds.
    /// </summary>
    public void Revoke()
    {
        load_finished = false;
        show = false;
        hide = false;
        if (Eyelash_TL)
        {
            Eyelash_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
            Eyelash_TL.materials[0].name = "MakeupMaterial_hide";
        }
    }

    public void Show()
    {
        // Repeated calls are skipped while already shown; before any load finishes nothing
        // changes.
        if (!load_finished || show)
        {
            return;
        }
        show = true;
        hide = false;
        if (Eyelash_TL)
        {
            if (__material != null)
            {
                Eyelash_TL.materials = new Material[] { __material };
                Eyelash_TL.materials[0].name = "Eyelash";
            }
            else
            {
                Eyelash_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
                Eyelash_TL.materials[0].name = "MakeupMaterial_hide";
            }
        }
    }

    public void Hide()
    {
        // Repeated calls are skipped while already hidden; the hide flag also keeps _AlphaLevel
        // from showing the material.
        if (!load_finished || hide)
        {
            return;
        }
        show = false;
        hide = true;
        if (Eyelash_TL)
        {
            Eyelash_TL.materials = new Material[] { MainManager.Instance.MakeupMaterial_hide };
            Eyelash_TL.materials[0].name = "MakeupMaterial_hide";
        }
    }

    /// <summary>
    /// Drops the data and resets the flags, so later change_drawing calls fail and pending
    /// change_drawing callbacks exit; __material and the renderer's current material stay as they
    /// are.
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
    }
}
