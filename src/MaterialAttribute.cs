/*
 * Carries one material's settings as serializable data: shader name, rendering mode, texture and
 * colour entries kept as strings, and numeric parameters kept as doubles. Every value lives in a
 * private field behind a public property that only reads or writes it, with no checks or
 * conversions. Until set, string values are null and numeric values are 0.
 */
using UnityEngine;
[System.Serializable]
public class MaterialAttribute
{
	/// <summary>
	/// Each private field is reached only through its matching Get-prefixed property below, so
	/// renaming a field leaves the public surface unchanged.
	/// </summary>
	private string Shader;
	private string RenderingMode;
	private string _MainTex;
	private string _Color;
	private string _MetallicGlossMap;
	private string _SpecGlossMap;
	private double _Metallic;
	private double _Glossiness;
	private string _SpecColor;
	private string _BumpMap;
	private double _BumpScale;
	private string _ParallaxMap;
	private double _Parallax;
	private string _OcclusionMap;
	private double _OcclusionStrength;
	private string _EmissionMap;
	private string _EmissionColor;
	private string _DetailMask;
	private string _DetailAlbedoMap;
	private string _DetailNormalMap;
	private double _DetailNormalMapScale;
	private double _UVSec;
	private string _Albedo_Color;
	private double _Opacty;
	//新眼镜增加属性
	private string _Cube;
	/// <summary>
	/// The fields from here to _Depth follow the same split as above: text values as strings,
	/// numeric ones as doubles.
	/// </summary>
	private double _Gloss;
	private double _Cutoff;
	private string _Color_b;
	private string _MainTex_b;
	private double _Depth;
	/// <summary>
	/// Despite the Get prefix, each property also has a public setter, so the same name serves for
	/// both reading and writing the value.
	/// </summary>
	public string GetShader {
		get{ return Shader; }
		set{ Shader = value; }
	}
	public string GetRenderingMode {
		get{ return RenderingMode; }
		set{ RenderingMode = value; }
	}
	public string GetMainTex {
		get{ return _MainTex; }
		set{ _MainTex = value; }
	}
	/// <summary>
	/// Colour values such as this one are held as strings, not Color values, so any conversion is
	/// left to the code that reads them.
	/// </summary>
	public string GetColor {
		get{ return _Color; }
		set{ _Color = value; }
	}

	public string GetMetallicGlossMap {
		get{ return _MetallicGlossMap; }
		set{ _MetallicGlossMap = value; }
	}
	public string GetSpecGlossMap {
		get{ return _SpecGlossMap; }
		set{ _SpecGlossMap = value; }
	}
	
	/// <summary>
	/// Numeric settings are doubles here, so a consumer that passes them to a float parameter needs
	/// an explicit narrowing cast.
	/// </summary>
	public double GetMetallic {
		get{ return _Metallic; }
		set{ _Metallic = value; }
	}
	public double GetGlossiness {
		get{ return _Glossiness; }
		set{ _Glossiness = value; }
	}
	public string GetSpecColor {
		get{ return _SpecColor; }
		set{ _SpecColor = value; }
	}
	
	public string GetBumpMap {
		get{ return _BumpMap; }
		set{ _BumpMap = value; }
	}
	public double GetBumpScale {
		get{ return _BumpScale; }
		set{ _BumpScale = value; }
	}
	public string GetParallaxMap {
		get{ return _ParallaxMap; }
		set{ _ParallaxMap = value; }
	}
	public double GetParallax {
		get{ return _Parallax; }
		set{ _Parallax = value; }
	}
	
	public string GetOcclusionMap {
		get{ return _OcclusionMap; }
		set{ _OcclusionMap = value; }
	}
	public double GetOcclusionStrength {
		get{ return _OcclusionStrength; }
		set{ _OcclusionStrength = value; }
	}
	
	public string GetEmissionMap {
		get{ return _EmissionMap; }
		set{ _EmissionMap = value; }
	}
	public string GetEmissionColor {
		get{ return _EmissionColor; }
		set{ _EmissionColor = value; }
	}
	
	public string GetDetailMask {
		get{ return _DetailMask; }
		set{ _DetailMask = value; }
	}
	public string GetDetailAlbedoMap {
		get{ return _DetailAlbedoMap; }
		set{ _DetailAlbedoMap = value; }
	}
	public string GetDetailNormalMap {
		get{ return _DetailNormalMap; }
		set{ _DetailNormalMap = value; }
	}
	public double GetDetailNormalMapScale {
		get{ return _DetailNormalMapScale; }
		set{ _DetailNormalMapScale = value; }
	}
	public double GetUVSec {
		get{ return _UVSec; }
		set{ _UVSec = value; }
	}
	public string GetAlbedo_Color {
		get{ return _Albedo_Color; }
		set{ _Albedo_Color = value; }
	}
	public double Get_Opacty {
		get{ return _Opacty; }
		set{ _Opacty = value; }
	}
	//新眼镜增加属性
	public string Get_Cube {
		get{ return _Cube; }
		set{ _Cube = value; }
	}
	
	public double Get_Gloss {
		get{ return _Gloss; }
		set{ _Gloss = value; }
	}
	
	public double Get_Cutoff {
		get{ return _Cutoff; }
		set{ _Cutoff = value; }
	}
	public string GetColor_b {
		get{ return _Color_b; }
		set{ _Color_b = value; }
	}
	public string GetMainTex_b {
		get{ return _MainTex_b; }
		set{ _MainTex_b = value; }
	}
	public double GetDepth {
		get{ return _Depth; }
		set{ _Depth = value; }
	}
}
