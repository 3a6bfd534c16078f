/*
 * A singleton hub on one GameObject that holds the per-feature makeup managers, the resource and
 * native bridges, the tracker bridge and the makeup settings they share. Awake publishes Instance,
 * restores saved tuning values from PlayerPrefs into MakeupController and the tracker, then
 * gathers the sibling manager components. Other scripts, such as MakeupBigEyeOrFace, read through
 * Instance in their Start, which runs after every Awake. Update calls Resources.UnloadUnusedAssets
 * on a fixed interval, and a flag can postpone the next call. One enable flag and one selection
 * index are kept for each makeup feature.
 */
using UnityEngine;
using System.Collections.Generic;
using UnitySDKs;

public class MainManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so the last MainManager to wake replaces any earlier one.
	/// </summary>
	public static MainManager Instance;

	//--------------------------
	[HideInInspector]
	public GlassesManager  glassesManager;			//眼镜
	[HideInInspector]
	public EyebrowManager  eyebrowManager;			//眉毛
	[HideInInspector]
	public EyelineManager  eyelineManager;			//眼线
	[HideInInspector]
	public EyeshadowManager  eyeshadowManager;		//眼影
	[HideInInspector]
	public EyelashManager  eyelashManager;			//睫毛
	[HideInInspector]
	public BlushManager  blushManager;				//腮红
	[HideInInspector]
	public MouthManager  mouthManager;				//唇彩
	[HideInInspector]
	public ContactlensesManager contactlensesManager;	//美瞳
	[HideInInspector]
	public PowderyManager  powderyManager;				//定妆

	[HideInInspector]
	public ResourceManager resourceManager;
	[HideInInspector]
	public Unity2NativeManager Unity2Native;
	public TrackerBridge trackerBridge;
	public MakeupController makeupController;

	public Material GlassesMaterial_hide;		//图片遮挡
	public Material MakeupMaterial_hide;

	[HideInInspector]
	public List<ResouresType> LoadingOrder;

	/// <summary>
	/// Seconds counted since the last unload, or since the last postponement.
	/// </summary>
	private float timer = 0.0F;
	/// <summary>
	/// When set, the next Update clears the flag and resets timer, so the following unload waits a
	/// full interval from that frame.
	/// </summary>
	[HideInInspector]public bool cancel_UnloadUnusedAssets;			// 取消清除使用清楚资源

	[HideInInspector]public string adaptation_path = string.Empty;
	public float eyeshadow_TransparencyValue = 0.3F;
	public float eyeshadow_Light = 3.5F;

	#region colse
	[HideInInspector]public bool m_Eyebrow_Enable = true;
	[HideInInspector]public int m_Eyebrow_selectIndex = -1;
	[HideInInspector]public bool m_Eyeline_Enable = true;
	[HideInInspector]public int m_Eyeline_selectIndex = -1;
	[HideInInspector]public bool m_Eyeshadow_Enable = true;
	[HideInInspector]public int m_Eyeshadow_selectIndex = -1;
	[HideInInspector]public bool m_Eyelash_Enable = true;
	[HideInInspector]public int m_Eyelash_selectIndex = -1;
	[HideInInspector]public bool m_Blush_Enable = true;
	[HideInInspector]public int m_Blush_selectIndex = -1;
	[HideInInspector]public bool m_Mouth_Enable = true;
	[HideInInspector]public int m_Mouth_selectIndex = -1;
	[HideInInspector]public bool m_Glasses_Enable = true;
	[HideInInspector]public int m_Glasses_selectIndex = -1;
	[HideInInspector]public bool m_Contactlenses_Enable = true;
	[HideInInspector]public int m_Contactlenses_selectIndex = -1;
	[HideInInspector]public bool m_Powdery_Enable = true;
	[HideInInspector]public int m_Powdery_selectIndex = -1;

	/// <summary>
	/// Used as a rate: the unload interval is 1 / fpsTimer, which is 5 seconds at 0.2.
	/// </summary>
	private float fpsTimer = 0.2F;
	#endregion

    void Awake(){
		Instance = this;
		// MakeupController has to be on this same GameObject and fetched first, because the
		// PlayerPrefs reads below write straight into it.
		makeupController = GetComponent<MakeupController> ();

		// The tracker reference must resolve before the PlayerPrefs block below writes into its
		// DalraVexTracker.
		if (trackerBridge == null) {
			trackerBridge = FindObjectOfType<TrackerBridge>();
		}

		// Each value falls back to the default given here when the key has never been saved.
		makeupController.lashYValue =  PlayerPrefs.GetFloat ("MakeupSetting_EyelashYValue", 0.00F);
		makeupController.lashScaleValue =  PlayerPrefs.GetFloat ("MakeupSetting_EyelashScale", 0.12F );
		makeupController.mouthScale =  PlayerPrefs.GetFloat ("MakeupSetting_MouthScale", 0.12F );
		makeupController.eyeSphereValue =  PlayerPrefs.GetFloat ("MakeupSetting_ContactlensesScale", 0.23F );
		eyeshadow_Light =  PlayerPrefs.GetFloat ("MakeupSetting_EyeshadowLight", 3.5F );
		makeupController.eyeBrowScale =  PlayerPrefs.GetFloat ("MakeupSetting_EyebrowScale", 0.25F );
		makeupController.eyeBrowValue =  PlayerPrefs.GetFloat ("MakeupSetting_EyebrowValue", 0.15F );

		trackerBridge.DalraVexTracker._ControlAlpha = PlayerPrefs.GetFloat ("BeautifyFilter_ControlAlpha", 0.32F);
		trackerBridge.DalraVexTracker._Bate = PlayerPrefs.GetFloat ("BeautifyFilter_Bate", 2.0F);

		// Uses the jar URL form that points inside the Android APK's assets folder.
		adaptation_path = "jar:file://" + Application.dataPath + "!/assets/";

		// All of these managers are expected on the same GameObject as this component. A missing
		// one leaves its field null.
		glassesManager = GetComponent<GlassesManager> ();
		eyebrowManager = GetComponent<EyebrowManager> ();
		eyelineManager = GetComponent<EyelineManager> ();
		eyeshadowManager = GetComponent<EyeshadowManager> ();
		eyelashManager = GetComponent<EyelashManager> ();
		blushManager = GetComponent<BlushManager> ();
		mouthManager = GetComponent<MouthManager> ();
		contactlensesManager = GetComponent<ContactlensesManager> ();
		powderyManager = GetComponent<PowderyManager> ();

		resourceManager = GetComponent<ResourceManager> ();
		Unity2Native = GetComponent<Unity2NativeManager> ();
    }

    void Start () {
		// Keeps the screen from dimming or sleeping while the app runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;				// 常亮
    }

    void Update () {
		timer += Time.deltaTime;
		// Unloads only while no postponement is pending. The check compares against the interval,
		// so a long frame just triggers the unload on that frame.
		if(cancel_UnloadUnusedAssets == false){
			if(timer >= 1.0F / fpsTimer){
				timer = 0.0F;
				Resources.UnloadUnusedAssets ();
			}
		}else{
			timer = 0.0F;
			cancel_UnloadUnusedAssets = false;
		}
    }

	void OnApplicationQuit()
	{
		UnitySDKs.UnitySDK.clear (null);
	}
}
