/*
 * Builds the mouth makeup material for the Mouth_TL mesh from a Mouth_data record and shows it.
 * Load runs as a coroutine: it makes a material from one of two template shaders, sets colour and
 * alpha from the record and any stored strength, and starts image loads for _TEX and _Glo. Each
 * loaded or skipped image bumps a counter, and judge_load_finished puts the material on the mesh
 * once both are counted, or the shared hide material if the material was dropped. _AlphaLevel,
 * Show, Hide and Revoke then change what is visible, and Start calls Revoke so the mesh begins
 * hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class Mouth_data
{
	public string Name = string.Empty;
	public MouthType mouth_type;
	public bool isLocal = false;
	
	public string _TEX;
	public float _NoTex;
	/// <summary>
	/// In SpecialLipMakeup mode its alpha is multiplied by the stored strength; in other modes a
	/// stored strength replaces it.
	/// </summary>
	public Color _Color;
	public float _GloLight = 1f;
	
	public  string _Glo_id;
	public string _Glo_texture;
	public string _Glo_material;
	
	//special lip
	public Color _Color2;
	
	
}

public class MouthManager : MonoBehaviour
{
	public Texture2D menu_icon;
	public Material makeup_material;
	public Material makeup_material_speciallipmakeup;
	public List<ResourcesBody> Body = new List<ResourcesBody>();
	
	public Texture2D MouthUV3_Alpha;
	
	[HideInInspector]
	public Mouth_data data;
	public SkinnedMeshRenderer Mouth_TL;
	
	private Material __material;
	
	/// <summary>
	/// Counts the steps of the current Load so far, one for _TEX and one for _Glo, whether each was
	/// loaded or skipped; judge_load_finished waits until it reaches finished_value.
	/// </summary>
	private int finished_index = 0;
	private int finished_value = 2;
	/// <summary>
	/// Counts the Loads, so a download callback can tell that a later Load made it stale.
	/// </summary>
	private int load_count = 0;
	/// <summary>
	/// Set by judge_load_finished; Show and Hide do nothing until it is true.
	/// </summary>
	private bool load_finished = false;
	
	/// <summary>
	/// Repeated Show or Hide calls do nothing because of these flags, and _AlphaLevel leaves the
	/// mesh alone while hide is set.
	/// </summary>
	private bool show = false;
	private bool hide = false;
	
	/// <summary>
	/// Holds a strength for each Mouth_data.Name, written by _AlphaLevel and read by every later
	/// Load of the same Name until clearDataToReturn.
	/// </summary>
	private	Dictionary<string,float> AlphaLevel_arr = new Dictionary<string, float>();
	void Start()
	{
		Revoke();
	}
	/// <summary>
	/// With layer 1 one retry is allowed: a missing mesh, record or template, or a dropped
	/// material, restarts Load with layer 0, and a second failure reports failure only when
	/// load_callback is set.
	/// </summary>
	public System.Collections.IEnumerator Load (int draw_index,bool load_callback,bool drawing_callback,byte layer=1)
	{
		// Waits one frame before touching any state.
		yield return 0;
		
		load_finished = false;
		show = false;
		hide = false;
		
		finished_index = 0;
		// Each download callback compares this number with load_count and returns early once a
		// newer Load has started.
		int load_number = ++load_count;
		
		if(Mouth_TL!=null&&data!=null && makeup_material!=null)
		{
			if(data.mouth_type == MouthType.SpecialLipMakeup){
				__material = new Material(makeup_material_speciallipmakeup.shader);
			}else{
				__material = new Material(makeup_material.shader);
			}
			
			__material.name="Mouth";
			
			__material.SetFloat("_GloLight",data._GloLight);
			
			if(data.mouth_type == MouthType.SpecialLipMakeup){
				if(data._TEX!=null && data._TEX.Trim() != string.Empty)
				{
					UnitySDKs.UnitySDK_WWW.LoadImageFromCacheOrDownload(this,data._TEX,data.isLocal,
					                                                    (Texture2D texture)=>{
						if(load_number != load_count) return;
						if(texture != null)
						{
							if(__material != null)__material.SetTexture("_TEX", texture);
						}
						finished_index ++;
						judge_load_finished(draw_index,load_callback,drawing_callback,layer);
						
						texture = null;
						
					},0);
				}else{
					// A special lip without _TEX counts the step but drops the material, so it
					// ends on the hide material.
					finished_index +=1;
					__material = null;
				}
				
			}else{
				if(data._TEX!=null && data._TEX.Trim() != string.Empty)
				{
					UnitySDKs.UnitySDK_WWW.LoadImageFromCacheOrDownload(this,data._TEX,data.isLocal,
					                                                    (Texture2D texture)=>{
						if(load_number != load_count) return;
						if(texture != null)
						{
							if(__material != null)__material.SetTexture("_TEX", texture);
						}
						finished_index ++;
						judge_load_finished(draw_index,load_callback,drawing_callback,layer);
						texture = null;
					},0);
				}else{
					finished_index +=1;
				}
				__material.SetFloat("_NoTex",data._NoTex);
			}
			
			
			
			
			float _alpha_level_tmp = 1;
			if(data.mouth_type == MouthType.SpecialLipMakeup){
			 _alpha_level_tmp = 1;
				if(AlphaLevel_arr!=null&&AlphaLevel_arr.ContainsKey(data.Name))
				{
					_alpha_level_tmp = AlphaLevel_arr[data.Name];
				}
				// Both colours keep their own alpha scaled by the strength: _Color.a of 0.8 with
				// strength 0.5 gives 0.4.
				if(__material != null)__material.SetColor("_Color", new Color(data._Color.r,data._Color.g,data._Color.b ,data._Color.a*_alpha_level_tmp));
				if(__material != null)__material.SetColor("_Color2", new Color(data._Color2.r,data._Color2.g,data._Color2.b ,data._Color2.a*_alpha_level_tmp));
			}else{
			 // Here a stored strength replaces the alpha outright: strength 0.5 gives 0.5 whatever
			 // _Color.a is.
			 _alpha_level_tmp = data._Color.a;
				if(AlphaLevel_arr!=null&&AlphaLevel_arr.ContainsKey(data.Name))
				{
					_alpha_level_tmp = AlphaLevel_arr[data.Name];
				}
				if(__material != null) __material.SetColor("_Color", new Color(data._Color.r,data._Color.g,data._Color.b ,_alpha_level_tmp));
			}
			MainManager.Instance.Unity2Native.Makeup_alpha("Mouth",_alpha_level_tmp);
			
			
			// Without MouthUV3_Alpha, the _Alpha mask comes from the template material's own mask.
			if(MouthUV3_Alpha!=null)
			{
				if(__material != null)__material.SetTexture("_Alpha", MouthUV3_Alpha);
			}else{
				if(__material != null)__material.SetTexture("_Alpha", makeup_material.GetTexture("_Alpha"));
			}
			
			
			// The _Glo image is required: with no _Glo_material, or a null image in the callback,
			// __material is dropped and the mesh gets the hide material.
			if(__material!=null && data._Glo_material!= null && data._Glo_material.Trim() != string.Empty)
			{
				
				UnitySDKs.UnitySDK_WWW.LoadImageFromCacheOrDownload(this,data._Glo_material,data.isLocal,
				                                                    (Texture2D texture)=>{
					if(load_number != load_count) return;
					if(texture != null)
					{
						if(__material != null)__material.SetTexture("_Glo",texture);
						
					}else{
						__material = null;
					}
					finished_index ++;
					judge_load_finished(draw_index,load_callback,drawing_callback,layer);
					
					texture = null;
					
				},0);
			}else{
				finished_index +=1;
				__material = null;
			}
			
			//---主线程判断:
			judge_load_finished(draw_index,load_callback,drawing_callback,layer);
			
		}else if(layer == 1)
		{
			//重加载：
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(Load(draw_index,load_callback,drawing_callback,0));
		}else if(load_callback){
			MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
		}
	}
	
	/// <summary>
	/// Runs after each counted step and again at the end of Load, so it fires whether the steps end
	/// at once or later in download callbacks; below a count of 2 it does nothing.
	/// </summary>
	private void judge_load_finished(int draw_index,bool load_callback,bool drawing_callback,byte layer=0)
	{
		if(finished_value <= finished_index)
		{
			if(__material!=null)
			{
				Mouth_TL.materials = new Material[]{
					__material
				};
				Mouth_TL.materials[0].name="Mouth";
				
				show =true;
				
				if(load_callback){
					MainManager.Instance.Unity2Native.Load_message("create_material_successful_makeup");
				}
			}else{
				Mouth_TL.materials = new Material[]{
					MainManager.Instance.MakeupMaterial_hide
				};
				Mouth_TL.materials[0].name="MakeupMaterial_hide";
				
				show =false;
				// layer comes from Load, so only a first attempt retries.
				if(layer==1)
				{
					//重加载：
					StartCoroutine(Load(draw_index,load_callback,drawing_callback,0));
				}else if(load_callback){
					MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
				}
				
			}
			
			load_finished = true;
		}
	}
	
	
	/// <summary>
	/// Clamps value to 0..1, so 1.3 becomes 1, stores it for data.Name and recolours the material
	/// the way Load does; it does nothing before a material exists.
	/// </summary>
	public void _AlphaLevel(float value)
	{
		if(Mouth_TL!=null && data!=null&&__material!=null)
		{
			
			if(value>1){
				value=1;
			}else if(value<0){
				value=0;
			}else{
				
			}
			
			if(AlphaLevel_arr==null) AlphaLevel_arr = new Dictionary<string, float>();
			
			
			if(AlphaLevel_arr.ContainsKey(data.Name))
			{
				AlphaLevel_arr[data.Name] = value;
			}else{
				AlphaLevel_arr.Add(data.Name, value);
			}
			
			
			if(data.mouth_type == MouthType.SpecialLipMakeup){
				__material.SetColor("_Color", new Color(data._Color.r,data._Color.g,data._Color.b ,data._Color.a*value));
				__material.SetColor("_Color2", new Color(data._Color2.r,data._Color2.g,data._Color2.b ,data._Color2.a*value));
			}else{
				__material.SetColor("_Color", new Color(data._Color.r,data._Color.g,data._Color.b ,value));
			}
			
			
			// While hidden the new strength waits for Show, which puts __material back.
			if(hide) return;
			Mouth_TL.materials = new Material[]{
				__material
			};
			Mouth_TL.materials[0].name="Mouth";
		}
	}
	
	/// <summary>
	/// Resets the flags without setting load_finished, so Show and Hide stay inert until the next
	/// Load finishes.
	/// </summary>
	public void Revoke()
	{
		load_finished = false;
		
		show =false;
		hide = false;
		
		if(Mouth_TL!=null)
		{
			Mouth_TL.materials = new Material[]{
				MainManager.Instance.MakeupMaterial_hide
			};
			Mouth_TL.materials[0].name="MakeupMaterial_hide";
		}
	}
	
	public void Show()
	{
		if(!load_finished || show) return ;
		
		show = true;
		hide = false;
		
		if(Mouth_TL!=null)
		{
			
			// Testing __material as a bool also rejects a destroyed Unity object, not only null.
			if(__material!=null&&__material)
			{
				Mouth_TL.materials = new Material[]{
					__material
				};
				Mouth_TL.materials[0].name="Mouth";
			}else{
				
				Mouth_TL.materials = new Material[]{
					MainManager.Instance.MakeupMaterial_hide
				};
				Mouth_TL.materials[0].name="MakeupMaterial_hide";
			}
		}
	}
	
	public void Hide()
	{
		if(!load_finished || hide) return ;
		
		show = false;
		hide = true;
		
		if(Mouth_TL!=null)
		{
			Mouth_TL.materials = new Material[]{
				MainManager.Instance.MakeupMaterial_hide
			};
			Mouth_TL.materials[0].name="MakeupMaterial_hide";
		}
	}
	
	/// <summary>
	/// Drops the record, the icon, the Body list and the stored strengths, but leaves the mesh's
	/// current materials as they are.
	/// </summary>
	public void clearDataToReturn(){
		if(menu_icon!=null){
			menu_icon = null;
		}
		if(Body!=null){
			Body.Clear();
		}
		
		data = null;
		
		load_finished = false;
		
		show =false;
		hide = false;
		
		if(AlphaLevel_arr != null){
			AlphaLevel_arr.Clear();
		}
	}
}
