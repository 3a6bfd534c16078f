/*
 * Feeds tracked face positions into two materials shown on UI Images, one for the eye and one for
 * the face. Awake can optionally clone the assigned materials so that per-frame writes do not
 * change the shared assets, and OnDestroy destroys those clones. Start takes the tracker's video
 * camera and the MakeupController through MainManager.Instance, which relies on MainManager's
 * Awake having already run. Each Update projects the controller's 2D points to the screen, scales
 * them to 0–1 by pixel size, packs point pairs into Vector4 values, and writes them together with
 * an aspect ratio and a depth-based radius.
 */
using UnityEngine;
using UnityEngine.UI;

public class MakeupBigEyeOrFace : MonoBehaviour {

	public Material MakeupBigEye;
	public Material MakeupBigFace;

	[Space(8)]
	public Image imageEye;
	public bool new_Eye_material = false;
	public float Eye_scaleRatio = 0.0F;

	[Space(8)]
	public Image imageFace;
	public bool new_Face_material = false;
	public float Face_deltaArray1 = 0.0F;
	public float Face_deltaArray2 = 0.0F;
	public float Face_deltaArray3 = 0.0F;

	private Camera camera;
	private MakeupController makeupController;

	private float eyeRadius;
	private float faceRadius;

	private Vector4 eyePoin = Vector4.zero;		// 眼睛坐标
	private Vector4 imageFace1 = Vector4.zero;	// 脸部坐标
	private Vector4 imageFace2 = Vector4.zero;	// 脸部坐标

	void Awake()
	{
		// Without a clone, the Update writes go into whatever material the Image already uses.
		if (new_Eye_material == true && MakeupBigEye != null) {
			Material material = Object.Instantiate (MakeupBigEye);
			material.SetVector ("_position", MakeupBigEye.GetVector ("_position"));
			material.SetFloat ("_radius", MakeupBigEye.GetFloat ("_radius"));
			// Only _scaleRatio takes an inspector value here. The other properties are carried
			// over from the source material.
			material.SetFloat ("_scaleRatio", Eye_scaleRatio);
			material.SetFloat ("_aspectRatio", MakeupBigEye.GetFloat ("_aspectRatio"));
			imageEye.material = material;
		}
		if (new_Face_material == true && MakeupBigFace != null) {
			Material material = Object.Instantiate (MakeupBigFace);
			material.SetVector ("_ContourPoint1", MakeupBigFace.GetVector ("_ContourPoint1"));
			// The delta values are set only here and are never changed by Update.
			material.SetFloat ("_deltaArray1", Face_deltaArray1);
			material.SetVector ("_ContourPoint2", MakeupBigFace.GetVector ("_ContourPoint2"));
			material.SetFloat ("_deltaArray2", Face_deltaArray2);
			material.SetVector ("_ContourPoint3", MakeupBigFace.GetVector ("_ContourPoint3"));
			material.SetFloat ("_deltaArray3", Face_deltaArray3);
			material.SetFloat ("_radius", MakeupBigFace.GetFloat ("_radius"));
			material.SetFloat ("_aspectRatio", MakeupBigFace.GetFloat ("_aspectRatio"));
			material.SetFloat ("_camera", MakeupBigFace.GetFloat ("_camera"));
			imageFace.material = material;
		}
	}

	void Start () {
		// This is done in Start rather than Awake because MainManager.Instance is assigned in
		// MainManager's Awake.
		camera = MainManager.Instance.trackerBridge.DalraVexTracker.VideoCamera;
		makeupController = MainManager.Instance.gameObject.GetComponent<MakeupController>();
	}

	void Update () {
		// big eye
		if (imageEye != null) {
			// For a 1920×1080 camera, aspect is about 1.78, so the shader receives 0.5625.
			imageEye.material.SetFloat("_aspectRatio", 1.0f / camera.aspect);
			// WorldToScreenPoint returns pixel coordinates, and dividing by the pixel size gives
			// fractions. For example, x = 960 on a 1920-wide camera gives 0.5. Eye point 0 fills
			// xy and eye point 1 fills zw.
			eyePoin = new Vector4(camera.WorldToScreenPoint (makeupController.eyeSphere2D[0]).x / camera.pixelWidth,
								camera.WorldToScreenPoint (makeupController.eyeSphere2D[0]).y / camera.pixelHeight,
								camera.WorldToScreenPoint (makeupController.eyeSphere2D[1]).x / camera.pixelWidth,
								camera.WorldToScreenPoint (makeupController.eyeSphere2D[1]).y / camera.pixelHeight);
			imageEye.material.SetVector("_position", eyePoin);

			// The radius falls as depth grows. At z = 2 it is 0.2 / 3 ≈ 0.067, and a zero depth
			// sets it to 0 instead of dividing by zero.
			if (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z != 0) {
				eyeRadius = 0.2F / (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z * 1.5F);
			}else{
				eyeRadius = 0F;
			}
			imageEye.material.SetFloat("_radius", eyeRadius);
		}

		// face
		if (imageFace != null) {
			imageFace.material.SetFloat("_aspectRatio",  1.0f / camera.aspect);
			// The four face points are packed two per vector. _ContourPoint3 is never updated, so
			// it keeps its Awake value.
			imageFace1 = new Vector4(camera.WorldToScreenPoint (makeupController.facePoin2D[0]).x / camera.pixelWidth,
										camera.WorldToScreenPoint (makeupController.facePoin2D[0]).y / camera.pixelHeight,
										camera.WorldToScreenPoint (makeupController.facePoin2D[1]).x / camera.pixelWidth,
										camera.WorldToScreenPoint (makeupController.facePoin2D[1]).y / camera.pixelHeight);
			imageFace2 = new Vector4(camera.WorldToScreenPoint (makeupController.facePoin2D[2]).x / camera.pixelWidth,
										camera.WorldToScreenPoint (makeupController.facePoin2D[2]).y / camera.pixelHeight,
										camera.WorldToScreenPoint (makeupController.facePoin2D[3]).x / camera.pixelWidth,
										camera.WorldToScreenPoint (makeupController.facePoin2D[3]).y / camera.pixelHeight);
			imageFace.material.SetVector ("_ContourPoint1", imageFace1);
			imageFace.material.SetVector ("_ContourPoint2", imageFace2);
			// Unlike the eye radius, this value grows with depth: z = 2 gives 3, and a zero depth
			// falls back to 1.
			if (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z != 0) {
				faceRadius = MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z * 1.5f;
			}else{
				faceRadius = 1F;
			}
			imageFace.material.SetFloat("_camera", faceRadius);
		}
	}

	void OnDestroy () {
		// Releases the per-instance materials made in Awake.
		if (new_Eye_material == true && MakeupBigEye != null) {
			// The destroyed object is whatever imageEye.material holds at this point, which is the
			// Awake clone unless something reassigned it.
			Destroy (imageEye.material);
		}
		if (new_Face_material == true && MakeupBigFace != null) {
			Destroy (imageFace.material);
		}
	}
}
