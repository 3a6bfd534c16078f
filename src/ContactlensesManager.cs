/*
 * Shows a contact-lens material on a skinned mesh renderer with one slot and reports outcomes
 * through MainManager.Instance.Unity2Native. Load builds a material from makeup_material's shader,
 * sets its _V float and _Eye mask, downloads its _MainTex, and hands control to
 * judge_load_finished. That method installs the material or resourceManager's OccluderMask, and
 * retries once before it reports failure. Show, Hide and Revoke then swap that single slot. There
 * are no drawings, strengths or drawings report here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySDKs;

/// <summary>
/// 隐形眼镜数据类
/// </summary>
[System.Serializable]
public class Contactlenses_data
{
    /// <summary>
    /// 货架品名（用于标记更换的regular）
    /// </summary>
    public string Name = string.Empty;
    /// <summary>
    /// 是否本地资源
    /// </summary>
    public bool isLocal = false;
    /// <summary>
    /// 主纹理贴图URL，可为空
    /// </summary>
    public string _MainTex;
    /// <summary>
    /// 光泽度
    /// </summary>
    public float _V;
}

/// <summary>
/// Component that owns the lens material; the renderer always gets a one-element array holding
/// either the lens material or OccluderMask.
/// </summary>
public class ContactlensesManager : MonoBehaviour
{
    public Texture2D menu_icon;
    public Material makeup_material;                //ContactLens
    /// <summary>
    /// Set on every new material as its _Eye texture.
    /// </summary>
    public Texture2D ContactlensesMask;
    public List<ResourcesBody> Body = new List<ResourcesBody>();                //部位
    public SkinnedMeshRenderer Contactlenses_TL;

    /// <summary>
    /// 隐形眼镜数据
    /// </summary>
    [HideInInspector]
    public Contactlenses_data data;

    /// <summary>
    /// Null after a failed load; a download callback compares against it to ignore a load that a
    /// newer Load has replaced.
    /// </summary>
    Material __material;
    /// <summary>
    /// Steps a load needs, reset to 1 by each Load that has its inputs; only the _MainTex download
    /// or the path that skips it counts.
    /// </summary>
    int finished_value = 1;
    int finished_index = 0;

    bool load_finished = false;
    bool show = false;
    bool hide = false;

    void Start()
    {
        Revoke();
    }

    /// <summary>
    /// Coroutine with the same retry rule as the blush Load. Missing inputs at layer 1 wait 0.2
    /// seconds and start one more Load at layer 0, and a failed texture at layer 1 restarts at once
    /// from judge_load_finished. At layer 0, a failure sends create_material_failed_makeup if
    /// load_callback is set. draw_index and drawing_callback are only passed on.
    /// </summary>
    public IEnumerator Load(int draw_index, bool load_callback, bool drawing_callback, byte layer = 1)
    {
        yield return 0;

        load_finished = false;
        show = false;
        hide = false;

        finished_index = 0;

        if (Contactlenses_TL != null && data != null && makeup_material != null)
        {
            finished_value = 1;

            //初始化Material
            __material = new Material(makeup_material.shader);
            __material.name = "Contactlenses";

            //载入光泽度
            __material.SetFloat("_V", data._V);

            //载入默认视图
            __material.SetTexture("_Eye", ContactlensesMask);

            //加载Material贴图
            if (data._MainTex != null && data._MainTex.Trim() != string.Empty)
            {
                // A later Load replaces __material, so the callback can tell its load is stale.
                Material material = __material;
                UnitySDK_WWW.LoadImageFromCacheOrDownload(this, data._MainTex,
                    data.isLocal, (Texture2D texture) =>
                    {
                        if (material != __material) return;
                        //加载成功
                        if (texture != null)
                        {
                            __material.SetTexture("_MainTex", texture);
                        }
                        else
                        {
                            __material = null;
                        }
                        finished_index++;
                        //统一判断是否加载完成
                        judge_load_finished(draw_index, load_callback, drawing_callback, layer);
                    });
            }
            else
            {
                // No texture location counts as a finished step but a failed one.
                finished_index++;
                __material = null;
            }
            //统一判断是否加载完成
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
                    MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
            }
        }
    }

    /// <summary>
    /// Acts only once finished_index reaches finished_value, so the call Load makes while a
    /// download is pending does nothing. It sets load_finished on both outcomes.
    /// </summary>
    void judge_load_finished(int draw_index, bool load_callback, bool drawing_callback, byte layer = 0)
    {
        if (finished_value <= finished_index)
        {
            if (__material != null)
            {
                Contactlenses_TL.materials = new Material[]
                {
                  __material
                };
                Contactlenses_TL.materials[0].name = "Contactlenses";
                show = true;
                if (load_callback)
                    MainManager.Instance.Unity2Native.Load_message("create_material_successful_makeup");
            }
            else
            {
                // Failure leaves OccluderMask on the mesh rather than a half-built material.
                Contactlenses_TL.materials = new Material[]
                {
                    MainManager.Instance.resourceManager.OccluderMask
                };
                Contactlenses_TL.materials[0].name = "OccluderMask";
                show = false;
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
            load_finished = true;
        }
    }

    /// <summary>
    /// Resets the flags and shows OccluderMask; called from Start so nothing shows before the first
    /// Load.
    /// </summary>
    public void Revoke()
    {
        load_finished = false;
        show = false;
        hide = false;

        if (Contactlenses_TL != null)
        {
            Contactlenses_TL.materials = new Material[]
            {
                    MainManager.Instance.resourceManager.OccluderMask
            };
            Contactlenses_TL.materials[0].name = "OccluderMask";
        }
    }

    /// <summary>
    /// No-op before a load has finished or while already shown; otherwise it restores the lens
    /// material, or OccluderMask if the last load failed.
    /// </summary>
    public void Show()
    {
        if (!load_finished || show)
        {
            return;
        }
        show = true;
        hide = false;
        if (Contactlenses_TL != null)
        {
            if (__material != null)
            {
                Contactlenses_TL.materials = new Material[]
                {
                  __material
                };
                Contactlenses_TL.materials[0].name = "Contactlenses";
            }
            else
            {
                Contactlenses_TL.materials = new Material[]
                {
                    MainManager.Instance.resourceManager.OccluderMask
                };
                Contactlenses_TL.materials[0].name = "OccluderMask";
            }
        }
    }

    /// <summary>
    /// No-op before a load has finished or while already hidden; __material is kept for the next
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

        if (Contactlenses_TL != null)
        {
            Contactlenses_TL.materials = new Material[]
            {
                    MainManager.Instance.resourceManager.OccluderMask
            };
            Contactlenses_TL.materials[0].name = "OccluderMask";
        }
    }

    /// <summary>
    /// Resets state for reuse; __material stays, but Show and Hide are ignored until the next Load.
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
