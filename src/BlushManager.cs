/*
 * Shows a blush material on slot 1 of a two-slot mesh renderer and reports each outcome through
 * MainManager.Instance.Unity2Native. Load builds a material from makeup_material's shader, tints
 * it with the chosen drawing's colour and strength, and downloads its texture. judge_load_finished
 * then installs that material or MakeupMaterial_hide, retrying once before it reports failure.
 * After a finished load, change_drawing swaps the texture, _AlphaLevel sets the strength, and
 * Show, Hide and Revoke swap slot 1 between the blush and the hide material. Strengths set by the
 * user are kept per Name and drawing index until clearDataToReturn empties them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySDKs;

/// <summary>
/// One selectable blush pattern; its three strings are read by Load, by change_drawing and by the
/// drawings report in judge_load_finished.
/// </summary>
[System.Serializable]
public class Blush_drawing
{
    /// <summary>
    /// Sent as the "id" of this entry in the drawings report; null or blank is sent as an empty
    /// string.
    /// </summary>
    public string _MainTex_id;
    /// <summary>
    /// Appended to a fixed base address to form the "texture" of this entry in the drawings report;
    /// null or blank leaves only the base address.
    /// </summary>
    public string _MainTex_texture;
    /// <summary>
    /// Location handed to the image loader for the material's _MainTex; null or blank makes Load
    /// leave __material null and makes change_drawing report change_material_failed_makeup.
    /// </summary>
    public string _MainTex_material;
    /// <summary>
    /// -1 means no own strength; the alpha of Blush_data._Color is used.
    /// </summary>
    public float _alpha_level = -1f;
}
/// <summary>
/// Input for one blush product: a shared colour plus a list of drawings chosen by index.
/// </summary>
[System.Serializable]
public class Blush_data
{
    /// <summary>
    /// Passed to the image loader with every texture request.
    /// </summary>
    public bool isLocal;
    /// <summary>
    /// Prefix of the keys in AlphaLevel_arr, so the same index under two names keeps two separate
    /// strengths.
    /// </summary>
    public string Name = string.Empty;
    /// <summary>
    /// Its r, g and b are always used for _Color; its alpha is only the last fallback for strength.
    /// </summary>
    public Color _Color;
    /// <summary>
    /// Load takes a one-based index into this list and change_drawing a zero-based one; an empty
    /// list makes Load retry and then fail.
    /// </summary>
    public List<Blush_drawing> drawings = new List<Blush_drawing>();
}
/// <summary>
/// Component that owns the blush material; its methods treat Blush_TL as two slots, keeping slot 0
/// when two exist and putting the blush or MakeupMaterial_hide in slot 1.
/// </summary>
public class BlushManager : MonoBehaviour
{
    /// <summary>
    /// Only released by clearDataToReturn; nothing else here reads it.
    /// </summary>
    public Texture2D menu_icon;
    /// <summary>
    /// Only its shader is used: each Load builds a new Material from it, so other settings on this
    /// asset do not carry over.
    /// </summary>
    public Material makeup_material;                //Brush
    /// <summary>
    /// Only cleared by clearDataToReturn.
    /// </summary>
    public List<ResourcesBody> Body = new List<ResourcesBody>();                //部位
    /// <summary>
    /// If it does not hold exactly two materials, every assignment here rebuilds it with
    /// MakeupMaterial_hide in slot 0.
    /// </summary>
    public MeshRenderer Blush_TL;					//Blush

	/// <summary>
	/// Filled from outside before Load; clearDataToReturn sets it back to null.
	/// </summary>
	[HideInInspector]
	public Blush_data data;							//數據

    /// <summary>
    /// Material built by the latest Load; a failed load leaves it null, which blocks change_drawing
    /// and _AlphaLevel until a later Load succeeds. Download callbacks compare against it to drop
    /// their result once a newer load has replaced it.
    /// </summary>
    Material __material;
    /// <summary>
    /// Number of completed steps a load needs; one, since only the _MainTex download or the path
    /// that skips it is counted.
    /// </summary>
    int finished_value = 1;
    /// <summary>
    /// Steps completed by the current Load; reset to 0 at its start and raised once, by the
    /// download callback or by a path that skips the download.
    /// </summary>
    int finished_index = 0;

    /// <summary>
    /// Set once judge_load_finished has decided a load, on success or failure; Show and Hide do
    /// nothing while it is false.
    /// </summary>
    bool load_finished = false;

    /// <summary>
    /// Zero-based index of the drawing in use; with data.Name it forms the AlphaLevel_arr key, e.g.
    /// Name "Rose" and index 2 give "Rose_2".
    /// </summary>
    int draw_index_value = 0;

    /// <summary>
    /// 临时记录alpha值
    /// </summary>
    Dictionary<string, float> AlphaLevel_arr = new Dictionary<string, float>();

    /// <summary>
    /// True while slot 1 holds the blush; Show returns early when it is set.
    /// </summary>
    bool show = false;

	/// <summary>
	/// True after Hide; while set, _AlphaLevel updates the material without putting it back on the
	/// mesh.
	/// </summary>
	bool hide = false;

	/// <summary>
	/// Starts with the blush hidden so nothing shows before the first Load.
	/// </summary>
	void Start () 
	{
        Revoke();
    }

    /// <summary>
    /// Coroutine that loads the drawing at the one-based draw_index. layer 1 marks a first attempt:
    /// a failure there starts one more Load with layer 0, and a failure at layer 0 sends
    /// create_material_failed_makeup if load_callback is set. drawing_callback asks
    /// judge_load_finished to send the drawings report on success.
    /// </summary>
    public IEnumerator Load(int draw_index, bool load_callback, bool drawing_callback, byte layer = 1)
    {
        // Waits one frame before touching any state.
        yield return 0;

        load_finished = false;
        show = false;
        hide = false;

        // Resets the step count so an earlier load's count cannot complete this one.
        finished_index = 0;
        draw_index_value = 0;
        // A missing renderer, data, base material or drawing list sends control to the retry
        // branch below instead of throwing.
        if (Blush_TL != null && data != null && makeup_material != null && data.drawings != null 
            && data.drawings.Count > 0)
        {
            Blush_drawing drawing = null;
            // Clamps to the first drawing, e.g. 0 or -3 becomes 1.
            if (draw_index < 1)
            {
                draw_index = 1;
            }
            // e.g. draw_index 2 with 3 drawings selects index 1; an index past the end falls back
            // to the first drawing, with draw_index_value left at 0.
            if (draw_index <= data.drawings.Count)
            {
                draw_index_value = draw_index - 1;
                drawing = data.drawings[draw_index_value];
            }
            else
            {
                drawing = data.drawings[0];
            }
            //初始化Material
            __material = new Material(makeup_material.shader);
            __material.name = "Blush";

            //获取透明度值
            float alpha_value = 1f;
            // Strength order: a positive stored value in AlphaLevel_arr wins, then the drawing's
            // own _alpha_level unless it is -1, then data._Color.a. Example: _alpha_level -1,
            // _Color.a 0.6 and nothing stored give 0.6; a stored 0.3 gives 0.3.
            if (data.drawings[draw_index_value]._alpha_level != -1f)
            {
                alpha_value = data.drawings[draw_index_value]._alpha_level;
            }
            else
            {
                alpha_value = data._Color.a;
            }
            if(AlphaLevel_arr != null)
            {
                // A stored 0 fails the check below and is passed over, so the fallback value is
                // used instead.
                string AlphaLevel_key = data.Name + "_" + draw_index_value;
                if (AlphaLevel_arr.ContainsKey(AlphaLevel_key) && AlphaLevel_arr[AlphaLevel_key] > 0)
                {
                    alpha_value = AlphaLevel_arr[AlphaLevel_key];
                }
            }

            if (drawing != null)
            {
                //载入颜色
                __material.SetColor("_Color", new Color(data._Color.r, data._Color.g, data._Color.b, alpha_value));
                // Reports the chosen strength before the texture is loaded, whether or not the
                // load later succeeds.
                MainManager.Instance.Unity2Native.Makeup_alpha("Blush", alpha_value);
                //加载Material贴图
                if (drawing._MainTex_material != null && drawing._MainTex_material.Trim() != string.Empty)
                {
                    // A later Load replaces __material, so the callback can tell its load is stale.
                    Material material = __material;
                    // The callback raises finished_index and calls judge_load_finished itself; a
                    // null texture marks the load failed by clearing __material.
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawing._MainTex_material,
                        data.isLocal, (Texture2D texture) =>
                        {
                            if (material != __material) return;
                            //加载MainTex成功
                            if (texture != null)
                            {
                                __material.SetTexture("_MainTex", texture);
                            }
                            else
                            {
                                // Failed download: judge_load_finished will see null and take the
                                // failure path.
                                __material = null;
                            }
                            finished_index++;
                            judge_load_finished(draw_index, load_callback, drawing_callback, layer);
                        });
                }
                else
                {
                    // No texture location counts as a finished step but a failed one, so
                    // judge_load_finished retries or reports failure.
                    finished_index++;
                    __material = null;
                }
            }
            else
            {
                finished_index++;
                __material = null;
            }

            // Decides the paths that skipped the download; while a download is still pending
            // finished_index is 0, so this call does nothing and the callback makes the decision.
            judge_load_finished(draw_index, load_callback, drawing_callback, layer);
        }
        else
        {
            // Retries once after 0.2 seconds, e.g. when data is assigned just after Load was
            // started.
            if (layer == 1)
            {
                yield return new WaitForSeconds(0.2f);
                // The new coroutine runs with layer 0, so it cannot retry again.
                StartCoroutine(Load(draw_index, load_callback, drawing_callback, 0));
            }
            else
            {
                if (load_callback)
                    MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
            }
        }
    }

    /// <summary>
    /// Acts only when finished_index has reached finished_value; earlier calls return without
    /// effect. On success it installs __material in slot 1 and sends the success and drawings
    /// messages; on failure it installs the hide material and either restarts Load once or reports
    /// failure. Either way it ends by setting load_finished.
    /// </summary>
    void judge_load_finished(int draw_index, bool load_callback, bool drawing_callback, byte layer = 0)
    {
        if (finished_value <= finished_index)
        {
            if (__material != null)
            {
                if (Blush_TL.materials != null)
                {
                    // Keeps whatever slot 0 already holds; any other slot count is rebuilt with
                    // the hide material first.
                    if (Blush_TL.materials.Length == 2)
                    {
                        Blush_TL.materials = new Material[]
                        {
                            Blush_TL.materials[0], __material
                        };
                    }
                    else
                    {
                        Blush_TL.materials = new Material[]
                        {
                            MainManager.Instance.MakeupMaterial_hide, __material
                        };
                        Blush_TL.materials[0].name = "MakeupMaterial_hide";
                    }
                }
                else
                {
                    Blush_TL.materials = new Material[]
                    {
                        MainManager.Instance.MakeupMaterial_hide, __material
                    };
                    Blush_TL.materials[0].name = "MakeupMaterial_hide";
                }
                // Names slot 1 so the material can be found by name.
                Blush_TL.materials[1].name = "Blush";
                show = true;
                if (load_callback)
                    MainManager.Instance.Unity2Native.Load_message("create_material_successful_makeup");

                // Builds a JSON array with one object per drawing in list order, e.g. two drawings
                // give
                // {"target":"Blush","drawings":[{"index":0,"id":"a","texture":"…"},{"index":1,…}]},
                // where each texture is the fixed base address followed by _MainTex_texture.
                if (drawing_callback && data != null && data.drawings != null && data.drawings.Count > 0)
                {
                    string attrs = string.Empty;
                    for (int i = 0; i < data.drawings.Count; i++)
                    {
                        string texture = data.drawings[i]._MainTex_texture;
                        if (texture == null || texture.Trim() == string.Empty)
                        {
                            texture = string.Empty;
                        }
                        string id = data.drawings[i]._MainTex_id;
                        if (id == null || id.Trim() == string.Empty)
                        {
                            id = string.Empty;
                        }
                        // The last entry gets no trailing comma, keeping the array valid JSON.
                        if (i == data.drawings.Count - 1)
                        {
                            attrs += "{" + "\"index\":" + i + "," + "\"id\":\"" + id + "\"," 
                                + "\"texture\":\"https://storage.example/v1/makeup-assets/" + texture + "\"" + "}";
                        }
                        else
                        {
                            attrs += "{" + "\"index\":" + i + "," + "\"id\":\"" + id + "\"," 
                                + "\"texture\":\"https://storage.example/v1/makeup-assets/" + texture + "\"" + "}" + ",";
                        }
                    }
                    MainManager.Instance.Unity2Native.Makeup_drawings("{" + "\"target\":\"Blush" + "\"," 
                        + "\"drawings\":[" + attrs + "]" + "}");
                    attrs = null;
                }
            }
            else
            {
                // Failure: slot 1 gets the hide material so no half-built blush stays visible.
                if (Blush_TL.materials != null)
                {
                    if (Blush_TL.materials.Length == 2)
                    {
                        Blush_TL.materials = new Material[]
                        {
                            Blush_TL.materials[0], MainManager.Instance.MakeupMaterial_hide
                        };
                    }
                    else
                    {
                        Blush_TL.materials = new Material[]
                        {
                            MainManager.Instance.MakeupMaterial_hide, MainManager.Instance.MakeupMaterial_hide
                        };
                        Blush_TL.materials[0].name = "MakeupMaterial_hide";
                    }
                }
                else
                {
                    Blush_TL.materials = new Material[]
                    {
                        MainManager.Instance.MakeupMaterial_hide, MainManager.Instance.MakeupMaterial_hide
                    };
                    Blush_TL.materials[0].name = "MakeupMaterial_hide";
                }
                Blush_TL.materials[1].name = "MakeupMaterial_hide";
                show = false;
                // A first attempt restarts Load with layer 0; only that second attempt may send
                // create_material_failed_makeup.
                if (layer == 1)
                {
                    StartCoroutine(Load(draw_index, load_callback, drawing_callback, 0));
                }
                else
                {
                    if (load_callback)
                        MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
                }
            }
            // Set on both success and failure so Show and Hide work afterwards.
            load_finished = true;
        }
    }

    /// <summary>
    /// 改变样式
    /// </summary>
    /// <param name="__index"></param>
    public void change_drawing(int __index)
    {
        // Needs a successful Load first, since __material is the material whose texture is
        // replaced; otherwise change_material_failed_makeup is sent at once.
        if (Blush_TL != null && data != null && __material != null)
        {
            Blush_drawing drawing = null;
            // __index is zero-based, e.g. 1 picks the second drawing; an index at or past Count
            // reports failure.
            if (data.drawings != null && data.drawings.Count > 0 && __index < data.drawings.Count)
            {
                drawing = data.drawings[__index];
                // Updated before the download so a second call, or _AlphaLevel, uses the new index
                // at once.
                draw_index_value = __index;
            }
            if (drawing != null)
            {
                if (drawing._MainTex_material != null && drawing._MainTex_material.Trim() != string.Empty)
                {
                    // A later Load or change_drawing, or clearDataToReturn, makes this download stale.
                    Material material = __material;
                    //加载Material贴图
                    UnitySDK_WWW.LoadImageFromCacheOrDownload(this, drawing._MainTex_material,
                        data.isLocal, (Texture2D texture) =>
                        {
                            if (material != __material || data == null || __index != draw_index_value) return;
                            //加载MainTex成功
                            if (texture != null)
                            {
                                //获取透明度值
                                float alpha_value = 1f;
                                // Same strength order as Load, recomputed for the new drawing so
                                // that drawing's own stored value applies.
                                if (data.drawings[draw_index_value]._alpha_level != -1f)
                                {
                                    alpha_value = data.drawings[draw_index_value]._alpha_level;
                                }
                                else
                                {
                                    alpha_value = data._Color.a;
                                }
                                if (AlphaLevel_arr != null)
                                {
                                    string AlphaLevel_key = data.Name + "_" + draw_index_value;
                                    if (AlphaLevel_arr.ContainsKey(AlphaLevel_key) && AlphaLevel_arr[AlphaLevel_key] > 0)
                                    {
                                        alpha_value = AlphaLevel_arr[AlphaLevel_key];
                                    }
                                }

                                //载入颜色
                                __material.SetColor("_Color", new Color(data._Color.r, data._Color.g, data._Color.b, alpha_value));
                                MainManager.Instance.Unity2Native.Makeup_alpha("Blush", alpha_value);
                                //释放贴图资源
                                Texture _texture = __material.GetTexture("_MainTex");
                                if (_texture != null)
                                {
                                    // Destroys the previous texture, allowing asset destruction,
                                    // so its memory is released before the new one is set just
                                    // below.
                                    DestroyImmediate(_texture, true);
                                }
                                _texture = null;
                                //载入新贴图
                                __material.SetTexture("_MainTex", texture);

                                // Puts the updated material back into slot 1 with the same slot
                                // rules as judge_load_finished.
                                if (Blush_TL.materials != null)
                                {
                                    if (Blush_TL.materials.Length == 2)
                                    {
                                        Blush_TL.materials = new Material[]
                                        {
                                            Blush_TL.materials[0], __material
                                        };
                                    }
                                    else
                                    {
                                        Blush_TL.materials = new Material[]
                                        {
                                            MainManager.Instance.MakeupMaterial_hide, __material
                                        };
                                        Blush_TL.materials[0].name = "MakeupMaterial_hide";
                                    }
                                }
                                else
                                {
                                    Blush_TL.materials = new Material[]
                                    {
                                        MainManager.Instance.MakeupMaterial_hide, __material
                                    };
                                    Blush_TL.materials[0].name = "MakeupMaterial_hide";
                                }
                                Blush_TL.materials[1].name = "Blush";
                                // Sent only after the new texture is in place; a null texture
                                // sends the failed message and keeps the old texture.
                                MainManager.Instance.Unity2Native.Load_message("change_material_successful_makeup");
                            }
                            else
                            {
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
    /// Sets the strength of the current drawing, clamped to 0 to 1 (e.g. 1.4 becomes 1, -0.2
    /// becomes 0). It is stored under Name and index so later Loads and change_drawing calls reuse
    /// it, then written to _Color. Does nothing before a successful Load.
    /// </summary>
    public void _AlphaLevel(float value)
    {
        if (Blush_TL != null && data != null && __material != null)
        {
            if (value > 1f)
            {
                value = 1f;
            }
            else if (value < 0f)
            {
                value = 0f;
            }

            // clearDataToReturn only empties the table; this recreates it if it is null.
            if(AlphaLevel_arr == null)
            {
                AlphaLevel_arr = new Dictionary<string, float>();
            }
            // Overwrites any earlier value for this drawing; a value of 0 is stored, but Load and
            // change_drawing treat it as unset.
            string AlphaLevel_key = data.Name + "_" + draw_index_value;
            if (AlphaLevel_arr.ContainsKey(AlphaLevel_key))
            {
                AlphaLevel_arr[AlphaLevel_key] = value;
            }
            else
            {
                AlphaLevel_arr.Add(AlphaLevel_key, value);
            }

            //载入颜色
            __material.SetColor("_Color", new Color(data._Color.r, data._Color.g, data._Color.b, value));
            // While hidden the new strength waits for Show, which puts __material back.
            if (hide) return;
            // Reassigns the materials so slot 1 holds __material again, using the usual slot
            // rules.
            if (Blush_TL.materials != null)
            {
                if (Blush_TL.materials.Length == 2)
                {
                    Blush_TL.materials = new Material[]
                    {
                        Blush_TL.materials[0], __material
                    };
                }
                else
                {
                    Blush_TL.materials = new Material[]
                    {
                        MainManager.Instance.MakeupMaterial_hide, __material
                    };
                    Blush_TL.materials[0].name = "MakeupMaterial_hide";
                }
            }
            else
            {
                Blush_TL.materials = new Material[]
                {
                    MainManager.Instance.MakeupMaterial_hide, __material
                };
                Blush_TL.materials[0].name = "MakeupMaterial_hide";
            }
            Blush_TL.materials[1].name = "Blush";
        }
    }

    /// <summary>
    /// Puts the hide material into slot 1 and resets all three flags, so Show and Hide are ignored
    /// until the next load finishes. It leaves __material and data as they are.
    /// </summary>
    public void Revoke()
    {
        load_finished = false;
        show = false;
		hide = false;

        if (Blush_TL != null)
        {
            if (Blush_TL.materials != null)
            {
                if (Blush_TL.materials.Length == 2)
                {
                    Blush_TL.materials = new Material[]
                    {
                        Blush_TL.materials[0], MainManager.Instance.MakeupMaterial_hide
                    };
                }
                else
                {
                    Blush_TL.materials = new Material[]
                    {
                        MainManager.Instance.MakeupMaterial_hide, MainManager.Instance.MakeupMaterial_hide
                    };
                    Blush_TL.materials[0].name = "MakeupMaterial_hide";
                }
            }
            else
            {
                Blush_TL.materials = new Material[]
                {
                    MainManager.Instance.MakeupMaterial_hide, MainManager.Instance.MakeupMaterial_hide
                };
                Blush_TL.materials[0].name = "MakeupMaterial_hide";
            }
            Blush_TL.materials[1].name = "MakeupMaterial_hide";
        }
    }

	/// <summary>
	/// Does nothing before a load has finished or while already shown. Otherwise slot 1 gets
	/// __material, or the hide material if the last load failed.
	/// </summary>
	public void Show()
    {
        if (!load_finished || show)
        {
            return;
        }
        show = true;
		hide = false;
        if (Blush_TL != null)
        {
            // Reads the current array once and builds the new one from it.
            Material[] materials = Blush_TL.materials;
            if (__material != null)
            {
                if (materials != null)
                {
                    if (materials.Length == 2)
                    {
                        Blush_TL.materials = new Material[]
                        {
                            materials[0], __material
                        };
                    }
                    else
                    {
                        Blush_TL.materials = new Material[]
                        {
                        MainManager.Instance.MakeupMaterial_hide, __material
                        };
                        Blush_TL.materials[0].name = "MakeupMaterial_hide";
                    }
                }
                else
                {
                    Blush_TL.materials = new Material[]
                    {
                        MainManager.Instance.MakeupMaterial_hide, __material
                    };
                    Blush_TL.materials[0].name = "MakeupMaterial_hide";
                }
                Blush_TL.materials[1].name = "Blush";
            }
            else if (materials != null)
            {
                if (materials.Length == 2)
                {
                    Blush_TL.materials = new Material[]
                    {
                        materials[0], MainManager.Instance.MakeupMaterial_hide
                    };
                    Blush_TL.materials[1].name = "MakeupMaterial_hide";
                }
                else
                {
                    Blush_TL.materials = new Material[]
                    {
                        MainManager.Instance.MakeupMaterial_hide, MainManager.Instance.MakeupMaterial_hide
                    };
                    Blush_TL.materials[0].name = "MakeupMaterial_hide";
                    Blush_TL.materials[1].name = "MakeupMaterial_hide";
                }
            }
            else
            {
                Blush_TL.materials = new Material[]
                {
                    MainManager.Instance.MakeupMaterial_hide, MainManager.Instance.MakeupMaterial_hide
                };
                Blush_TL.materials[0].name = "MakeupMaterial_hide";
                Blush_TL.materials[1].name = "MakeupMaterial_hide";
            }
        }
    }

    /// <summary>
    /// Does nothing before a load has finished or while already hidden; slot 1 then gets the hide
    /// material, and slot 0 is kept when two slots exist. __material keeps its texture and strength
    /// for the next Show.
    /// </summary>
    public void Hide()
    {
        if (!load_finished || hide)
        {
            return;
        }
        show = false;
        hide = true;
        if (Blush_TL != null)
        {
            Material[] materials = Blush_TL.materials;
            if (materials != null)
            {
                if (materials.Length == 2)
                {
                    Blush_TL.materials = new Material[]
                    {
                        materials[0], MainManager.Instance.MakeupMaterial_hide
                    };
                }
                else
                {
                    Blush_TL.materials = new Material[]
                    {
                        MainManager.Instance.MakeupMaterial_hide, MainManager.Instance.MakeupMaterial_hide
                    };
                    Blush_TL.materials[0].name = "MakeupMaterial_hide";
                }
            }
            else
            {
                Blush_TL.materials = new Material[]
                {
                    MainManager.Instance.MakeupMaterial_hide, MainManager.Instance.MakeupMaterial_hide
                };
                Blush_TL.materials[0].name = "MakeupMaterial_hide";
            }
            Blush_TL.materials[1].name = "MakeupMaterial_hide";
        }
    }

    /// <summary>
    /// Drops references and resets state for reuse. __material is kept, but with data null,
    /// change_drawing and _AlphaLevel do nothing, and Show and Hide stay ignored until the next
    /// Load.
    /// </summary>
    public void clearDataToReturn()
    {
        if(menu_icon != null)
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
