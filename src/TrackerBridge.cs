/*
 * Configures the Tracker on the same object in Awake from a key=value settings file read
 * synchronously. It shows a background image until the tracker raises OnStart, then notifies
 * MainManager's native bridge and hides the image 0.24 seconds later. Public methods switch the
 * device, start and stop tracking, and read chosen feature points into freshly allocated buffers.
 * Each physics step it copies the main camera's field of view to every camera in cameraArr.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using LitJson;
using System.Timers;

[RequireComponent(typeof(Tracker))]
public class TrackerBridge : MonoBehaviour
{
	[HideInInspector]
	public Tracker DalraVexTracker;
	public Camera[] cameraArr;
	public GameObject BGImage;
	void Awake ()
	{
		// RequireComponent guarantees a Tracker on this object, so this lookup finds one.
		DalraVexTracker = GetComponent<Tracker> ();
		// The settings file is read before the tracker starts the camera in its Start.
		DalraVexTracker_Configure ();
		// The background image shows until hide_BGImage, shortly after the tracker starts.
		if (BGImage != null) {
			BGImage.SetActive (true);
		}
		DalraVexTracker.OnStart += OnStart;
	}
	void DalraVexTracker_Configure ()
	{
		string path = "file://" + Application.streamingAssetsPath + "/DalraVexTracker";
		// This jar: URL, a file under assets inside the packaged application, is the path the
		// request actually reads.
		path = "jar:file://" + Application.dataPath + "!/assets/DalraVexTracker";
		WWW www = new WWW (path);
		// Spins until the read completes, blocking Awake so the tracker fields hold the settings
		// before Awake returns.
		while (!www.isDone)
			;
		if (www.error == null) {
			string[] enumArray = www.text.Split (new string[] {"\n"}, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < enumArray.Length; i++) {
				if( enumArray[i]==null || enumArray[i].Trim()==string.Empty || enumArray[i].Trim().Length<=0)
					continue;
				analysis(enumArray[i].Trim());
			}
			enumArray = null;
		}
		path = null;
		www.Dispose ();
		www = null;
	}
	private void analysis(string str)
	{
		string[] tmpArr = str.Split(new char[]{'='});
		// Only lines with exactly one '=' count. "Orientation=1" sets Orientation to 1, while
		// "Orientation=1=2" and unknown keys are ignored. A value that fails to parse writes 0
		// through TryParse.
		if (tmpArr.Length == 2) {
			switch(tmpArr[0])
			{
			case "Orientation":
				int.TryParse(tmpArr[1],out DalraVexTracker.Orientation);
				break;
			case "IsMirrored":
				int.TryParse(tmpArr[1],out DalraVexTracker.isMirrored);
				break;
			case "Device":
				int.TryParse(tmpArr[1],out DalraVexTracker.currentDevice);
				break;
			case "DefaultCameraWidth":
				int.TryParse(tmpArr[1],out DalraVexTracker.defaultCameraWidth);
				break;
			case "DefaultCameraHeight":
				int.TryParse(tmpArr[1],out DalraVexTracker.defaultCameraHeight);
				break;
			default:break;
			}
		}
		tmpArr = null;
	}
	void Start ()
	{
	}
	void OnStart ()
	{
		MainManager.Instance.Unity2Native.OnStart ();
		// Unsubscribes so that this runs only for the first start.
		DalraVexTracker.OnStart -= OnStart;
		Invoke ("hide_BGImage", 0.24f);

	}
	private void hide_BGImage()
	{
		if (BGImage != null) {
			BGImage.SetActive (false);
			Destroy(BGImage);
			BGImage = null;
		}
	}
	void FixedUpdate ()
	{
		if (cameraArr != null && cameraArr.Length != 0) {
			for (byte i =0; i< cameraArr.Length; i++) {
				cameraArr [i].fieldOfView = Camera.main.fieldOfView;
			}
		}
	}
	public void OpenCamera (int __device)
	{
		// Negative device numbers are ignored and leave the current device in place.
		if (__device < 0) {
			return;
		}
		DalraVexTracker.currentDevice = __device;
	}
	public void StartTracker ()
	{
		if (!DalraVexTracker.isTracking) {
			DalraVexTracker.isTracking = true;
		}
	}
	public void StopTracker ()
	{
		if (DalraVexTracker.isTracking) {
			DalraVexTracker.isTracking = false;
		}
	}
	//get trackedfacepoints in 2d
    public float[] GetFeaturePoints2D (int[] points)
    {
        // Points arrive as group and index pairs: {2,1,3,5} gives groups {2,3} and indices {1,5},
        // and an odd last element is dropped. The result holds two floats per point.
        var n = points.Length / 2;
		var groups = new int[n];
		var indices = new int[n];
        for (int i = 0; i < n; i++) {
			groups [i] = points [i * 2];
			indices [i] = points [i * 2 + 1];
		}
        var fps = new float[n * 2];
        DalraVexTrackerNative._getFeaturePoints2D (n, groups, indices, fps);
		return fps;
	}
	//get trackedfacepoints in 3d relative
    public float[] GetFeaturePoints3DRelative (int[] points)
	{
        var n = points.Length / 2;
		var groups = new int[n];
		var indices = new int[n];
        for (int i = 0; i < n; i++) {
			groups [i] = points [i * 2];
			indices [i] = points [i * 2 + 1];
		}
        // Three floats per requested point here, where the 2D version has two.
        var fps = new float[n * 3];
        DalraVexTrackerNative._getFeaturePoints3DRel (n, groups, indices, fps);
		return fps;
	}
	//get trackedfacepoints in 3d
    public float[] GetFeaturePoints3D (int[] points)
	{
        var n = points.Length / 2;
		var groups = new int[n];
		var indices = new int[n];
        for (int i = 0; i < n; i++) {
			groups [i] = points [i * 2];
			indices [i] = points [i * 2 + 1];
		}
        var fps = new float[n * 3];
        DalraVexTrackerNative._getFeaturePoints3D (n, groups, indices, fps);
		return fps;
	}
}
