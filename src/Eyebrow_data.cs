using System.Collections.Generic;
using UnityEngine;
using UnitySDKs;

/// <summary>
/// 眉毛貼圖數據類
/// </summary>
[System.Serializable]
public class Eyebrow_drawing
{
    /// <summary>
    /// 主紋理唯一標示符
    /// </summary>
    public string _MainTex_id;
    /// <summary>
    /// 主紋理貼圖URL，可為空
    /// </summary>
    public string _MainTex_texture;
    /// <summary>
    /// Material渲染貼圖對象URL，可為空
    /// </summary>
    public string _MainTex_material;
    //临时記錄Alpha Level值
    public float _alpha_level = -1f;
}

/// <summary>
/// 眉毛信息類（默認取第一個，一次加載一種）
/// </summary>
[System.Serializable]
public class Eyebrow_data
{
    /// <summary>
    /// 货架品名（用于标记更换的regular）
    /// </summary>
    public string Name = string.Empty;

	/// <summary>
	/// 是否本地资源（用于绘制）
	/// </summary>
	public bool isLocal = false;
    
    /// <summary>
    /// 貼圖信息集列表（默認取第一個，一次加載一種）
    /// </summary>
    public List<Eyebrow_drawing> drawings = new List<Eyebrow_drawing>();

    /// <summary>
    /// 顏色值（例子：#8A3E09）
    /// </summary>
    public Color _Color;
}
