using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Runs the native face tracker: starts it, grabs and tracks a camera frame each frame while
/// isTracking, and hands the head pose and the face mesh on to the scene.
/// </summary>
public class Tracker : MonoBehaviour
{
	// Sizes of the buffers _getFaceModel fills; the native side writes at most this many.
	private const int MaxVertices = 1024;
	private const int MaxTriangles = 2048;

	public Camera VideoCamera;
	public Material CameraViewMaterial;
	/// <summary>
	/// Advertising shown over the view until the host cancels it.
	/// </summary>
	public GameObject ADs;

	[HideInInspector]
	public bool isTracking = true;
	[HideInInspector]
	public TrackStatus TrackerStatus = TrackStatus.Off;

	// Camera settings; TrackerBridge fills them from the DalraVexTracker file.
	public int Orientation = 0;
	public int isMirrored = 1;
	public int currentDevice = 1;
	public int defaultCameraWidth = 640;
	public int defaultCameraHeight = 480;

	[HideInInspector]
	public int ImageWidth, ImageHeight, TexWidth, TexHeight;
	[HideInInspector]
	public float Focus;
	[HideInInspector]
	public Vector3 Translation = Vector3.zero;
	[HideInInspector]
	public Vector3 Rotation = Vector3.zero;

	[HideInInspector]
	public Vector3[] Vertices = new Vector3[0];
	[HideInInspector]
	public int[] Triangles = new int[0];
	[HideInInspector]
	public Vector2[] TexCoords1 = new Vector2[0];
	[HideInInspector]
	public Vector2[] TexCoords2 = new Vector2[0];

	public Action OnStart;
	public Action OnUpdate;
	public Action<Vector3[], int[], Vector2[], Vector2[]> OnMeshUpdate;

	private float controlAlpha = 0.32f;
	private float bate = 2.0f;
	private Texture2D frameTexture;
	private float[] vertexBuffer = new float[MaxVertices * 3];
	private int[] triangleBuffer = new int[MaxTriangles * 3];
	private float[] texCoordBuffer = new float[MaxVertices * 2];
	private int openedDevice = -1;

	/// <summary>
	/// Opens the tracker's camera with the settings above; _getCameraInfo then reports its image.
	/// </summary>
	[DllImport ("VisageTrackerUnityPlugin", EntryPoint = "_openCamera")]
	private static extern void _openCamera (int orientation, int device, int width, int height, int isMirrored);

	/// <summary>
	/// Beauty strength of the camera view; it goes onto CameraViewMaterial at once.
	/// </summary>
	public float _ControlAlpha {
		get { return controlAlpha; }
		set {
			controlAlpha = value;
			if (CameraViewMaterial != null) {
				CameraViewMaterial.SetFloat ("_ControlAlpha", value);
			}
		}
	}

	/// <summary>
	/// Whitening of the camera view; it goes onto CameraViewMaterial at once.
	/// </summary>
	public float _Bate {
		get { return bate; }
		set {
			bate = value;
			if (CameraViewMaterial != null) {
				CameraViewMaterial.SetFloat ("_Bate", value);
			}
		}
	}

	void Start ()
	{
		DalraVexTrackerNative._loadVisageVision ();
		// The licence file is the one the tracker's vendor issues; none ships with this project.
		DalraVexTrackerNative._initTracker (Application.streamingAssetsPath + "/Facial Features Tracker.cfg", Application.streamingAssetsPath + "/license.vlc");

		OpenCamera ();
		_ControlAlpha = controlAlpha;
		_Bate = bate;

		if (OnStart != null) {
			OnStart ();
		}
	}

	/// <summary>
	/// Opens currentDevice and sizes the video texture to its image.
	/// </summary>
	void OpenCamera ()
	{
		openedDevice = currentDevice;
		_openCamera (Orientation, currentDevice, defaultCameraWidth, defaultCameraHeight, isMirrored);
		DalraVexTrackerNative._getCameraInfo (out Focus, out ImageWidth, out ImageHeight);
		// The video texture is the smallest power of two that holds the camera image.
		TexWidth = Mathf.NextPowerOfTwo (ImageWidth);
		TexHeight = Mathf.NextPowerOfTwo (ImageHeight);
		frameTexture = new Texture2D (TexWidth, TexHeight, TextureFormat.RGBA32, false);
		DalraVexTrackerNative._bindTexture (frameTexture.GetInstanceID ());
		if (CameraViewMaterial != null) {
			CameraViewMaterial.SetTexture ("_MainTex", frameTexture);
		}
	}

	void Update ()
	{
		// SwitchCamera sets currentDevice; the camera follows it here.
		if (currentDevice != openedDevice) {
			OpenCamera ();
		}
		if (!isTracking) {
			return;
		}
		DalraVexTrackerNative._grabFrame ();
		TrackStatus status = (TrackStatus)DalraVexTrackerNative._track ();
		if (status != TrackerStatus) {
			TrackerStatus = status;
			MainManager.Instance.Unity2Native.onTrackState ((int)status);
		}
		if (status != TrackStatus.Ok) {
			return;
		}

		float tx, ty, tz, rx, ry, rz;
		DalraVexTrackerNative._get3DData (out tx, out ty, out tz, out rx, out ry, out rz);
		// The tracker's camera space is the view's: x toward the image's right (where the 2D
		// points land on the video plane), y up, z forward. A face looking into the camera has a
		// yaw of 180 degrees, which turns the sign of pitch and roll and of the model's x.
		Translation = new Vector3 (tx, ty, tz);
		Rotation = new Vector3 (-rx, ry, -rz) * (180f / Mathf.PI) + new Vector3 (0f, 180f, 0f);
		transform.position = Translation;
		transform.rotation = Quaternion.Euler (Rotation);

		int vertexNumber, triangleNumber;
		if (DalraVexTrackerNative._getFaceModel (out vertexNumber, vertexBuffer, out triangleNumber, triangleBuffer, texCoordBuffer)) {
			Vertices = new Vector3[vertexNumber];
			TexCoords1 = new Vector2[vertexNumber];
			TexCoords2 = new Vector2[vertexNumber];
			for (int i = 0; i < vertexNumber; i++) {
				Vertices [i] = new Vector3 (-vertexBuffer [i * 3], vertexBuffer [i * 3 + 1], vertexBuffer [i * 3 + 2]);
				// TexCoords2 are the image's own coordinates; TexCoords1 scale them onto the part
				// of the video texture that the image fills.
				TexCoords2 [i] = new Vector2 (texCoordBuffer [i * 2], texCoordBuffer [i * 2 + 1]);
				TexCoords1 [i] = new Vector2 (TexCoords2 [i].x * ImageWidth / TexWidth, TexCoords2 [i].y * ImageHeight / TexHeight);
			}
			Triangles = new int[triangleNumber * 3];
			Array.Copy (triangleBuffer, Triangles, triangleNumber * 3);
			if (OnMeshUpdate != null) {
				OnMeshUpdate (Vertices, Triangles, TexCoords1, TexCoords2);
			}
		}

		if (OnUpdate != null) {
			OnUpdate ();
		}
	}

	/// <summary>
	/// Sets the field of view of the video camera and of the main camera.
	/// </summary>
	public void setFieldOfView (float value)
	{
		if (VideoCamera != null) {
			VideoCamera.fieldOfView = value;
		}
		if (Camera.main != null) {
			Camera.main.fieldOfView = value;
		}
	}

	/// <summary>
	/// Removes the advertising from the view.
	/// </summary>
	public void cancelADs ()
	{
		if (ADs != null) {
			ADs.SetActive (false);
		}
	}
}
