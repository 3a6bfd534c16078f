/*
 * Post-processes the camera image through RenderMaterial, passing 2/width and 2/height, one
 * pixel's span across a -1..1 range; without a material the image is copied unchanged.
 */
using UnityEngine;

public class NormalFilterBehaviour : MonoBehaviour {
    public Material RenderMaterial;
    
	// Use this for initialization
	void Start () {
	    if (RenderMaterial != null)
	    {
            RenderMaterial.SetFloat("_ControlAlpha", 0.32f);
	    }
	}

    void OnRenderImage(RenderTexture s, RenderTexture d)
    {
        if (RenderMaterial != null)
        {
            RenderMaterial.SetFloat("_ScreenWidth", 2f / Screen.width);

            RenderMaterial.SetFloat("_ScreenHeight", 2f / Screen.height);

            Graphics.Blit(s, d, RenderMaterial);
        }
        else {
            Graphics.Blit(s, d);
        }
    }

}
