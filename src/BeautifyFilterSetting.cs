using UnityEngine;

/// <summary>
/// Sets the beauty filter's strength and brightness on the material that the NormalFilterBehaviour
/// beside it renders the camera image with.
/// </summary>
[RequireComponent(typeof(NormalFilterBehaviour))]
public class BeautifyFilterSetting : MonoBehaviour
{
	public void SetControlAlpha (float value)
	{
		Material material = GetComponent<NormalFilterBehaviour> ().RenderMaterial;
		if (material != null) {
			material.SetFloat ("_ControlAlpha", value);
		}
	}

	public void SetBrightnessValue (float value)
	{
		Material material = GetComponent<NormalFilterBehaviour> ().RenderMaterial;
		if (material != null) {
			material.SetFloat ("_Brightness", value);
		}
	}
}
