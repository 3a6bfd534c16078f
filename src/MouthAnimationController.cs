/*
 * Each frame sets the mouth shader's _G from the yaw of the "Tracker" object, but only for the two
 * named mouth shaders; without a Renderer the component disables itself.
 */
using UnityEngine;

public class MouthAnimationController : MonoBehaviour
{
	private Renderer m_Renderer;
	private Transform tracker;
	
	private float GValue;

	// Use this for initialization
	void Start ()
	{   
		tracker=GameObject.Find("Tracker").GetComponent<Transform>();
		
		m_Renderer = GetComponent<Renderer>();
		if (m_Renderer == null) {
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{   
		if(tracker!=null&&m_Renderer!=null&&m_Renderer.material!=null)
		{
			if(m_Renderer.material.shader.name.Equals("Sydania/Mouth")||m_Renderer.material.shader.name.Equals("Sydania/MouthBiteLips"))
			{
				// Yaw 160 gives 24 and yaw 198.4 gives 0; a smaller yaw clamps to 24 and a larger
				// one to 0.
				GValue=( 24f)-(tracker.transform.rotation.eulerAngles.y-160.0f)*0.625f  ;
				if(GValue>24f){
					GValue=24f;
					m_Renderer.material.SetFloat("_G", 24f);
				}else if(GValue<0f)
				{
					GValue=0f;
					m_Renderer.material.SetFloat("_G", 0f);
				}else{
					m_Renderer.material.SetFloat("_G", GValue);
				}
			}
		}
		  
		
		
	}
}
