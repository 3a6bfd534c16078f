/*
 * Builds a single powder material for the Powdery_TL mesh from a Powdery_data record, with no
 * downloads, and swaps it in and out of the mesh's first material slot. Every assignment gives the
 * mesh two slots. Slot 1 keeps the renderer's existing second material when it has exactly two,
 * and otherwise gets the shared hide material. Load sets the material, and _AlphaLevel stores a
 * strength under a key and recolours. Show, Hide and Revoke put either the material or the hide
 * material in slot 0, and Start calls Revoke.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[System.Serializable]
public class Powdery_data
{
	public string Name = string.Empty;
	/// <summary>
	/// Defaults to opaque red; its alpha is the strength used when no strength is stored.
	/// </summary>
	public Color _Color = new Color(1,0,0);
	public bool isLocal = false;
}


public class PowderyManager : MonoBehaviour
{
	public Texture2D menu_icon;
	public Material makeup_material;
	public List<ResourcesBody> Body = new List<ResourcesBody>();
	
	public Texture2D Powdery_Alpha;
	
	[HideInInspector]
	public Powdery_data data;
	public MeshRenderer Powdery_TL;
	
	private Material __material;
	
	
	private bool load_finished = false;
	/// <summary>
	/// Part of the strength key; nothing in this class changes it from 0.
	/// </summary>
	private int  draw_index_value=0;
	
	/// <summary>
	/// Repeated Show or Hide calls do nothing because of these flags, and _AlphaLevel leaves the
	/// mesh alone while hide is set.
	/// </summary>
	private bool show = false;
	private bool hide = false;
	
	
	/// <summary>
	/// Holds strengths keyed by Name and draw_index_value, written by _AlphaLevel and read by Load;
	/// clearDataToReturn keeps them.
	/// </summary>
	private	Dictionary<string,float> AlphaLevel_arr = new Dictionary<string, float>();
	
	void Start()
	{
		Revoke();
	}
	/// <summary>
	/// Waits one frame, then builds and applies the material at once. With layer 1, a missing mesh,
	/// record or template waits 0.2 s and retries once with layer 0. load_finished is set on every
	/// path, including a first attempt that hands off to the retry.
	/// </summary>
	public System.Collections.IEnumerator Load (int draw_index,bool load_callback,bool drawing_callback,byte layer=1)
	{
		yield return 0;
		
		load_finished = false;
		show = false;
		hide = false;
		
		// Builds the layer's material like the sibling managers: the data colour at the stored
		// strength, Powdery_Alpha as its alpha mask, in slot 0 beside the kept slot 1.
		if(Powdery_TL!=null&&data!=null && makeup_material!=null)
		{
			__material = new Material(makeup_material.shader);
			__material.name = "Powdery";
			float alpha = data._Color.a;
			// A Name of "A" gives the key "A_0". A stored strength of 0 fails the > 0 test, so
			// Load falls back to _Color.a.
			string KEY = data.Name+"_"+draw_index_value;
			if(AlphaLevel_arr!=null && AlphaLevel_arr.ContainsKey(KEY) && AlphaLevel_arr[KEY]>0)
			{
				alpha = AlphaLevel_arr[KEY];
			}
			__material.SetColor("_Color", new Color(data._Color.r, data._Color.g, data._Color.b, alpha));
			__material.SetTexture("_Alpha", Powdery_Alpha);
			MainManager.Instance.Unity2Native.Makeup_alpha("Powdery", alpha);
			
			// The current slots are read first so that slot 1 survives when there are exactly two.
			Material[] ms=Powdery_TL.materials ;
			Powdery_TL.materials = new Material[]{
				__material,
				(ms!=null && ms.Length==2) ? ms[1] : MainManager.Instance.MakeupMaterial_hide
			};
			Powdery_TL.materials[0].name="Powdery";
			show = true;
			if(load_callback){
				MainManager.Instance.Unity2Native.Load_message("create_material_successful_makeup");
			}
		}else if(layer == 1)
		{
			//重加载：
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(Load(draw_index,load_callback,drawing_callback,0));
		}else if(load_callback){
			MainManager.Instance.Unity2Native.Load_message("create_material_failed_makeup");
		}
		
		//---主线程判断:
		load_finished = true;
	}
	

	

	
	/// <summary>
	/// Clamps value to 0..1, so -0.2 becomes 0, stores it under the key Load reads and makes it the
	/// colour's alpha; nothing happens before a material exists.
	/// </summary>
	public void _AlphaLevel(float value)
	{
		if(Powdery_TL!=null && data!= null&&__material!=null)
		{
			
			if(value>1){
				value=1;
			}else if(value<0){
				value=0;
			}else{
				
			}
			
			if(AlphaLevel_arr==null) AlphaLevel_arr = new Dictionary<string, float>();
			
			string KEY = data.Name+"_"+draw_index_value;
			
			if(AlphaLevel_arr.ContainsKey(KEY))
			{
				AlphaLevel_arr[KEY] = value;
			}else{
				AlphaLevel_arr.Add(KEY, value);
			}
				KEY=null;
			
            __material.SetColor("_Color", new Color(data._Color.r, data._Color.g, data._Color.b, value));
			// While hidden the new strength waits for Show, which puts __material back.
			if(hide) return;
			// Slot 1 is kept only when the mesh has exactly two materials; otherwise it is filled
			// with the hide material.
			Material[] ms=Powdery_TL.materials ;
			if(ms!=null)
			{
				if(ms.Length==2)
				{
					
					Powdery_TL.materials = new Material[]{
						__material,
						ms[1]
					};
					
				}else{
					
					Powdery_TL.materials = new Material[]{
						__material,
						MainManager.Instance.MakeupMaterial_hide
					};
					Powdery_TL.materials[1].name="MakeupMaterial_hide";
					
				}
				
			}else{
				
				Powdery_TL.materials = new Material[]{
					__material,
					MainManager.Instance.MakeupMaterial_hide
				};
				Powdery_TL.materials[1].name="MakeupMaterial_hide";
			}
			
			Powdery_TL.materials[0].name="Powdery";
			
		}
	}
	
	/// <summary>
	/// Puts the hide material in slot 0 and resets the flags without setting load_finished, so Show
	/// and Hide stay inert until Load completes.
	/// </summary>
	public void Revoke()
	{
		load_finished = false;
		
		show =false;
		hide = false;
		
		if(Powdery_TL!=null)
		{
			
			Material[] ms=Powdery_TL.materials ;
			if(ms!=null)
			{
				if(ms.Length==2)
				{
					
					Powdery_TL.materials = new Material[]{
						MainManager.Instance.MakeupMaterial_hide,
						ms[1]
					};
					
				}else{
					
					Powdery_TL.materials = new Material[]{
						MainManager.Instance.MakeupMaterial_hide,
						MainManager.Instance.MakeupMaterial_hide
					};
					Powdery_TL.materials[1].name="MakeupMaterial_hide";
					
				}
				
			}else{
				
				Powdery_TL.materials = new Material[]{
					MainManager.Instance.MakeupMaterial_hide,
					MainManager.Instance.MakeupMaterial_hide
				};
				Powdery_TL.materials[1].name="MakeupMaterial_hide";
			}
			
			Powdery_TL.materials[0].name="MakeupMaterial_hide";
			
		}
	}
	
	public void Show()
	{
		if(!load_finished || show) return ;
		
		show = true;
		hide = false;
		
		if(Powdery_TL!=null)
		{
			Material[] ms=Powdery_TL.materials ;
			// The bool test also rejects a destroyed material, not only null.
			if(__material!=null&&__material)
			{
				if(ms!=null)
				{
					if(ms.Length==2)
					{
						
						Powdery_TL.materials = new Material[]{
							__material,
							ms[1]
						};
						
					}else{
						
						Powdery_TL.materials = new Material[]{
							__material,
							MainManager.Instance.MakeupMaterial_hide
						};
						Powdery_TL.materials[1].name="MakeupMaterial_hide";
						
					}
					
				}else{
					
					Powdery_TL.materials = new Material[]{
						__material,
						MainManager.Instance.MakeupMaterial_hide
					};
					Powdery_TL.materials[1].name="MakeupMaterial_hide";
				}
				
				Powdery_TL.materials[0].name="Powdery";
			}else{
				
				
				// With no usable material, slot 0 gets the hide material, and slot 1 follows the
				// same two-slot rule.
				if(ms!=null)
				{
					if(ms.Length==2)
					{
						
						Powdery_TL.materials = new Material[]{
							MainManager.Instance.MakeupMaterial_hide,
							ms[1]
						};
						Powdery_TL.materials[0].name="MakeupMaterial_hide";
						
					}else{
						
						Powdery_TL.materials = new Material[]{
							MainManager.Instance.MakeupMaterial_hide,
							MainManager.Instance.MakeupMaterial_hide
						};
						Powdery_TL.materials[0].name="MakeupMaterial_hide";
						
						Powdery_TL.materials[1].name="MakeupMaterial_hide";
					}
					
				}else{
					
					Powdery_TL.materials = new Material[]{
						MainManager.Instance.MakeupMaterial_hide,
						MainManager.Instance.MakeupMaterial_hide
					};
					Powdery_TL.materials[0].name="MakeupMaterial_hide";
					
					Powdery_TL.materials[1].name="MakeupMaterial_hide";
					
				}
				
				
			}
		}
	}
	
	public void Hide()
	{
		if(!load_finished || hide) return ;
		
		show = false;
		hide = true;
		
		if(Powdery_TL!=null)
		{
			Material[] ms=Powdery_TL.materials ;
			if(ms!=null)
			{
				if(ms.Length==2)
				{
					
					Powdery_TL.materials = new Material[]{
						MainManager.Instance.MakeupMaterial_hide,
						ms[1]
					};
					
				}else{
					
					Powdery_TL.materials = new Material[]{
						MainManager.Instance.MakeupMaterial_hide,
						MainManager.Instance.MakeupMaterial_hide
					};
					Powdery_TL.materials[1].name="MakeupMaterial_hide";
					
				}
				
			}else{
				
				Powdery_TL.materials = new Material[]{
					MainManager.Instance.MakeupMaterial_hide,
					MainManager.Instance.MakeupMaterial_hide
				};
				Powdery_TL.materials[1].name="MakeupMaterial_hide";
			}
			
			Powdery_TL.materials[0].name="MakeupMaterial_hide";
		}
	}
	
	
	/// <summary>
	/// Stored strengths are kept, so a later Load with the same Name reuses them.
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
	}
}
