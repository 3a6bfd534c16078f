/*
 * Connects a Unity makeup try-on scene to the hosting Android activity. Outgoing calls send
 * status, log, tracking and screenshot messages to methods on the current activity through
 * AndroidJavaObject.Call. Incoming string commands are parsed here: '|' separates list items, '@'
 * separates a version, '+' separates a draw index, and ',' and '=' separate settings. Each command
 * is then sent to the managers on MainManager.Instance. Makeup bundles load through
 * resourceManager.LoadMakeup, whose callback sends state and log text back to the activity.
 * Screenshots first run a MEC coroutine that can fetch and cache a logo, then a Unity coroutine
 * that places the watermark, reads the screen and passes the JPG path to the activity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine.UI;
using LitJson;
using UnitySDKs;
using UnityEngine.SceneManagement;

public class Unity2NativeManager : MonoBehaviour
{
    /// <summary>
    /// Handle to the UnityPlayer Java class. Awake or OnStart creates it lazily so the current
    /// activity can be read from it.
    /// </summary>
    private AndroidJavaClass jc;
    /// <summary>
    /// Activity read from UnityPlayer.currentActivity. Every outgoing call in this class goes
    /// through it, including the screenshot callback, so those calls depend on Awake or OnStart
    /// having run first.
    /// </summary>
    private AndroidJavaObject jo;


    /// <summary>
    /// Last value parsed by MakeupSetting. It is hidden in the inspector because it is only set at
    /// runtime.
    /// </summary>
    [HideInInspector]
    public bool makeup_setting = false;


    /// <summary>
    /// Object that holds the watermark RawImage. The capture code turns it on, places and sizes the
    /// logo, then turns it off once the screen has been read. When it is null, screenshots are
    /// taken without a watermark.
    /// </summary>
    public GameObject dalravex_logo_colored;
    /// <summary>
    /// Logo used when the language is "zh".
    /// </summary>
    public Texture2D dalravex_logo_texture;
    /// <summary>
    /// Logo used for "en" and for any language value other than "zh".
    /// </summary>
    public Texture2D dalravex_logo_en;


    /// <summary>
    /// The null checks let Awake and OnStart share the same lazy setup, so neither one creates a
    /// second class handle or looks up the activity again.
    /// </summary>
    void Awake()
    {
        if (jc == null)
        {
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        if (jo == null)
        {
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }



    void Start()
    {

    }

    /// <summary>
    /// Revokes all applied makeup and clears the return data of each feature manager. Only then
    /// does it delete the on-disk cache folder and Unity's asset cache.
    /// </summary>
    void OnDestroy()
    {
        clearMakeupToReturn();

        ClearCache();
    }

    /// <summary>
    /// Repeats the lazy setup from Awake, so the OnTrackerStart call still has an activity even if
    /// this runs before Awake.
    /// </summary>
    public void OnStart()
    {
        if (jc == null)
        {
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        if (jo == null)
        {
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        jo.Call("OnTrackerStart");
    }

    /// <summary>
    /// Ignores all state and returns 0 on every call.
    /// </summary>
    public int GetConfigForTracker()
    {
        return 0;
    }

    /// <summary>
    /// Passes str unchanged to the activity's Makeup_Drawings method. This and the one-line
    /// forwards below all rely on jo already being set.
    /// </summary>
    public void Makeup_drawings(string str)
    {
        jo.Call("Makeup_Drawings", str);
    }

    /// <summary>
    /// Passes the target name first and the float second, in that order, to Makeup_Alpha.
    /// </summary>
    public void Makeup_alpha(string target, float value)
    {
        jo.Call("Makeup_Alpha", target, value);
    }

    /// <summary>
    /// The load callbacks in LoadMakeUp and OverallMakeUp_LoadMakeup use this to send load-state
    /// text to the activity.
    /// </summary>
    public void Load_message(string str)
    {
        jo.Call("Load_Message", str);
    }

    /// <summary>
    /// The same load callbacks send their log text to the activity through this.
    /// </summary>
    public void Log_message(string str)
    {
        jo.Call("Log_Message", str);
    }

    /// <summary>
    /// The Java method name differs from this wrapper's name: it is called
    /// SDK2NativeLoadedStateForModel.
    /// </summary>
    public void LoadedStateForModel(string str)
    {
        jo.Call("SDK2NativeLoadedStateForModel", str);
    }

    public void trakerlosed(int time, bool islosed)
    {

    }

    /// <summary>
    /// The parameter is an int despite its name, and it is forwarded as an int.
    /// </summary>
    public void onTrackState(int str)
    {
        jo.Call("OnTrackState", str);
    }

    /// <summary>
    /// Parses value as a float. For example, "60" passes 60 to the tracker. Text that does not
    /// parse changes nothing, because the call sits inside the TryParse branch.
    /// </summary>
    public void setFieldOfView(string value)
    {
        float result = -1f;
        if (float.TryParse(value, out result))
        {
            MainManager.Instance.trackerBridge.DalraVexTracker.setFieldOfView(result);
        }
    }

    /// <summary>
    /// Destroys the GameObject carrying MEC's Timing before loading the "Start" scene, so
    /// coroutines scheduled on Timing do not carry over.
    /// </summary>
    private void loadEmptyScene()
    {
        Timing timing = GameObject.FindObjectOfType<Timing>();
        if (timing != null)
        {
            GameObject.Destroy(timing.gameObject);
        }
        SceneManager.LoadScene("Start");
    }

    /// <summary>
    /// Revokes all eight feature managers and the try-on model first. Only after every revoke does
    /// it clear each manager's return data.
    /// </summary>
    private void clearMakeupToReturn()
    {

        MainManager.Instance.eyebrowManager.Revoke();
        MainManager.Instance.eyelineManager.Revoke();
        MainManager.Instance.eyeshadowManager.Revoke();
        MainManager.Instance.eyelashManager.Revoke();
        MainManager.Instance.blushManager.Revoke();
        MainManager.Instance.mouthManager.Revoke();

        MainManager.Instance.resourceManager.clearTryModel();

        MainManager.Instance.contactlensesManager.Revoke();
        MainManager.Instance.powderyManager.Revoke();

        MainManager.Instance.eyebrowManager.clearDataToReturn();
        MainManager.Instance.eyelineManager.clearDataToReturn();
        MainManager.Instance.eyeshadowManager.clearDataToReturn();
        MainManager.Instance.eyelashManager.clearDataToReturn();
        MainManager.Instance.blushManager.clearDataToReturn();
        MainManager.Instance.mouthManager.clearDataToReturn();

        MainManager.Instance.contactlensesManager.clearDataToReturn();
        MainManager.Instance.powderyManager.clearDataToReturn();

    }

    /// <summary>
    /// Expects "WIDTHxHEIGHT". Odd values are raised by one before a fullscreen SetResolution, so
    /// "1079x1920" becomes 1080x1920. Blank input, a part count other than two, or a failed parse
    /// (which leaves 0) leaves the resolution unchanged.
    /// </summary>
    private void ScreenResolution(string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            int width = 0, height = 0;

            string[] array = str.Split('x');
            if (array.Length == 2)
            {
                int.TryParse(array[0], out width);
                int.TryParse(array[1], out height);

                if (width != 0 && height != 0)
                {
                    if (width % 2 != 0) width++;
                    if (height % 2 != 0) height++;
                    Screen.SetResolution(width, height, true);
                }
            }



        }
    }

    /// <summary>
    /// Accepts "FrontFacing", "BackFacing" or a device index as text. For the two names it picks
    /// the first matching entry in WebCamTexture.devices.
    /// </summary>
    private void SwitchCamera(string str)
    {
        if (str == null || str.Trim() == string.Empty) return;

        int device = -1;
        if (str == "FrontFacing")
        {
            for (int j = 0; j < WebCamTexture.devices.Length; j++)
            {

                if (WebCamTexture.devices[j].isFrontFacing)
                {
                    device = j;
                    break;
                }
            }
        }
        else if (str == "BackFacing")
        {
            for (int j = 0; j < WebCamTexture.devices.Length; j++)
            {

                if (!WebCamTexture.devices[j].isFrontFacing)
                {
                    device = j;
                    break;
                }
            }
        }
        else if (!int.TryParse(str, out device))
            device = -1;
        // Every non-blank input reaches this call. If no camera matches, or the text is not an
        // integer, OpenCamera receives -1. A numeric string such as "1" is passed as given.
        MainManager.Instance.trackerBridge.OpenCamera(device);
    }

    private void StartTracker()
    {
        MainManager.Instance.trackerBridge.StartTracker();
    }

    private void StopTracker()
    {
        MainManager.Instance.trackerBridge.StopTracker();
    }

    /// <summary>
    /// Recursively deletes the unitysdk_cache folder under persistentDataPath if it exists, then
    /// clears Unity's Caching store.
    /// </summary>
    public void ClearCache()
    {
        if (System.IO.Directory.Exists(Application.persistentDataPath + "/unitysdk_cache"))
        {
            System.IO.Directory.Delete(Application.persistentDataPath + "/unitysdk_cache", true);
        }
        Caching.CleanCache();
    }

    /// <summary>
    /// Takes "url@version", and the version defaults to "0" when there is no '@'. For example,
    /// "eyes/a.bundle@3" loads adaptation_path + "eyes/a.bundle" with version "3" and draw index 1.
    /// </summary>
    public void LoadMakeUp(string str)
    {
        // Sets the MainManager flag before asking Unity to unload unused assets. OverallMakeUp
        // uses the same order.
        MainManager.Instance.cancel_UnloadUnusedAssets = true;
        Resources.UnloadUnusedAssets();

        string[] _array = str.Split('@');
        string url = _array[0];
        string version = "0";
        if (_array.Length >= 2)
        {
            version = _array[1];
        }
				// Contains is used rather than a prefix check, so scheme text anywhere in the
				// string marks the URL as absolute. Anything else is resolved against
				// adaptation_path.
				if(!url.Contains("http://") && !url.Contains("https://") && !url.Contains("file://")){
					url = MainManager.Instance.adaptation_path + url;
				}
        // If the first attempt reports finished with an error, the same request is issued exactly
        // once more. Only the retry's state and log are then sent on, and a failed retry is not
        // retried. Otherwise non-null state and log text is sent as it arrives.
        MainManager.Instance.resourceManager.LoadMakeup(url, version, 1, (_is__finished, _is__error, _state, _log) => {
            if (_is__finished && _is__error)
            {
                MainManager.Instance.resourceManager.LoadMakeup(url, version, 1, (is_finished, is_error, load_state, load_log) =>
                {
                    if (load_state != null)
                    {
                        this.Load_message(load_state);
                    }
                    if (load_log != null)
                    {
                        this.Log_message(load_log);
                    }
                }, true, true);
            }
            else
            {
                if (_state != null)
                {
                    this.Load_message(_state);
                }
                if (_log != null)
                {
                    this.Log_message(_log);
                }
            }
        }, true, true);
    }

    /// <summary>
    /// Clears the current overall makeup before checking the input, so a blank string just removes
    /// it without loading anything.
    /// </summary>
    public void OverallMakeUp(string str)
    {
        MainManager.Instance.cancel_UnloadUnusedAssets = true;
        Resources.UnloadUnusedAssets();

        MainManager.Instance.resourceManager.clearOverallMakeup();

        if (str == null || str.Trim() == string.Empty) return;

        Timing.RunCoroutine(OverallMakeUp_LoadMakeup(str));
    }

    /// <summary>
    /// Each '|' entry has the form "url+drawIndex@version". Because the split on '@' happens first,
    /// '+' must come before '@'. For example, "a.ab+2@5|b.ab" loads a.ab with draw index 2 and
    /// version "5", then b.ab with index 1 and version "0". Blank entries are skipped without a
    /// delay.
    /// </summary>
    IEnumerator<float> OverallMakeUp_LoadMakeup(string str)
    {
        string[] strArr = str.Split('|');
        for (int i = 0; i < strArr.Length; i++)
        {
            if (strArr[i].Trim() != string.Empty)
            {
                // Waits 0.15 seconds before every non-blank entry, including the first, so the
                // load requests are spaced out.
                yield return Timing.WaitForSeconds(0.15f);

                string[] _strArr = strArr[i].Split('@');
                string _urlindex = _strArr[0];
                string version = "0";
                if (_strArr.Length >= 2)
                {
                    version = _strArr[1];
                }

                int draw_index = 1;

                string[] __strArr = _urlindex.Split('+');
                string _str1 = __strArr[0];
        					if(!_str1.Contains("http://") && !_str1.Contains("https://") && !_str1.Contains("file://")){
        						_str1 = MainManager.Instance.adaptation_path + _str1;
        					}

                // Text that is not a number makes TryParse store 0, and the clamp below raises it
                // to 1. So "x.ab+abc" loads with index 1.
                if (__strArr.Length >= 2)
                {
                    int.TryParse(__strArr[1], out draw_index);
                }

                if (draw_index < 1) draw_index = 1;

                // Unlike LoadMakeUp, an error here is not retried. The final argument is false
                // here, where LoadMakeUp passes true.
                MainManager.Instance.resourceManager.LoadMakeup(_str1, version, draw_index, (is_finished, is_error, load_state, load_log) =>
                {
                    if (load_state != null)
                    {
                        this.Load_message(load_state);
                    }
                    if (load_log != null)
                    {
                        this.Log_message(load_log);
                    }
                }, true, false);
            }
        }
    }

    /// <summary>
    /// Needs exactly three '+' fields, "url+drawIndex+materialName"; any other count is ignored. A
    /// blank material name becomes null. The model request uses resourceManager's own
    /// LoadedStateForModel as its callback.
    /// </summary>
    private void TryGlasses(string str)
    {
        string[] strArr = str.Split('+');
        if (strArr.Length != 3) return;
        string url = strArr[0];
        int draw_index = 1;
        string defaultMaterialName = null;

        // A non-numeric index leaves draw_index at 0, because TryParse overwrites the initial 1.
        // Unlike OverallMakeUp, there is no clamp.
        int.TryParse(strArr[1], out draw_index);
        if (strArr[2].Trim() != string.Empty)
        {
            defaultMaterialName = strArr[2];
        }
        if (!url.Contains("http://") && !url.Contains("https://") && !url.Contains("file://")) {
        		url = MainManager.Instance.adaptation_path + url;
        }
        MainManager.Instance.resourceManager.reqTryGlasses(url, draw_index, defaultMaterialName, MainManager.Instance.resourceManager.LoadedStateForModel, 30);
    }

    /// <summary>
    /// Applies the named material to resourceManager.TryModel_1. An empty name is ignored.
    /// </summary>
    private void LoadMaterialForTryGlasses(string materialName)
    {
        if (materialName == string.Empty) return;
        MainManager.Instance.resourceManager.reqLoadMaterialForGlasses(MainManager.Instance.resourceManager.TryModel_1, materialName, null);
    }

    private void ContrastGlasses(string str)
    {

    }

    private void LoadMaterialForContrastGlasses(string id, string materialName)
    {

    }

    /// <summary>
    /// Takes a '|' list of feature names, matched exactly with case and without trimming, so
    /// unknown tokens do nothing. "All" revokes the eight managers and the try-on model but does
    /// not clear overall makeup. "OverallMakeup" clears both overall makeup and the try-on model.
    /// "Glasses" clears only the try-on model.
    /// </summary>
    private void Makeup_Revoke(string str)
    {
        if (str == null || str.Trim() == string.Empty) return;

        string[] strArr = str.Split('|');
        for (int i = 0; i < strArr.Length; i++)
        {
            if (strArr[i] == "All")
            {
                MainManager.Instance.eyebrowManager.Revoke();
                MainManager.Instance.eyelineManager.Revoke();
                MainManager.Instance.eyeshadowManager.Revoke();
                MainManager.Instance.eyelashManager.Revoke();
                MainManager.Instance.blushManager.Revoke();
                MainManager.Instance.mouthManager.Revoke();

                MainManager.Instance.powderyManager.Revoke();
                MainManager.Instance.contactlensesManager.Revoke();

                MainManager.Instance.resourceManager.clearTryModel();
            }
            else if (strArr[i] == "Eyebrow")
            {
                MainManager.Instance.eyebrowManager.Revoke();
            }
            else if (strArr[i] == "Eyeline")
            {
                MainManager.Instance.eyelineManager.Revoke();
            }
            else if (strArr[i] == "Eyeshadow")
            {
                MainManager.Instance.eyeshadowManager.Revoke();
            }
            else if (strArr[i] == "Eyelash")
            {
                MainManager.Instance.eyelashManager.Revoke();
            }
            else if (strArr[i] == "Blush")
            {
                MainManager.Instance.blushManager.Revoke();
            }
            else if (strArr[i] == "Mouth")
            {
                MainManager.Instance.mouthManager.Revoke();
            }
            else if (strArr[i] == "Glasses")
            {
                MainManager.Instance.resourceManager.clearTryModel();
            }
            else if (strArr[i] == "OverallMakeup")
            {
                MainManager.Instance.resourceManager.clearOverallMakeup();
                MainManager.Instance.resourceManager.clearTryModel();
            }
            else if (strArr[i] == "Contactlenses")
            {
                MainManager.Instance.contactlensesManager.Revoke();
            }
            else if (strArr[i] == "Powdery")
            {
                MainManager.Instance.powderyManager.Revoke();
            }
            else { }
        }
    }

    /// <summary>
    /// Uses the same token list as Makeup_Revoke but has no "Glasses" or "OverallMakeup" case.
    /// "All" shows the eight feature managers.
    /// </summary>
    private void Makeup_Show(string str)
    {
        if (str == null || str.Trim() == string.Empty) return;
        string[] strArr = str.Split('|');
        for (int i = 0; i < strArr.Length; i++)
        {
            if (strArr[i] == "All")
            {
                MainManager.Instance.eyebrowManager.Show();
                MainManager.Instance.eyelineManager.Show();
                MainManager.Instance.eyeshadowManager.Show();
                MainManager.Instance.eyelashManager.Show();
                MainManager.Instance.blushManager.Show();
                MainManager.Instance.mouthManager.Show();

                MainManager.Instance.contactlensesManager.Show();
                MainManager.Instance.powderyManager.Show();
            }
            else if (strArr[i] == "Eyebrow")
            {
                MainManager.Instance.eyebrowManager.Show();
            }
            else if (strArr[i] == "Eyeline")
            {
                MainManager.Instance.eyelineManager.Show();
            }
            else if (strArr[i] == "Eyeshadow")
            {
                MainManager.Instance.eyeshadowManager.Show();
            }
            else if (strArr[i] == "Eyelash")
            {
                MainManager.Instance.eyelashManager.Show();
            }
            else if (strArr[i] == "Blush")
            {
                MainManager.Instance.blushManager.Show();
            }
            else if (strArr[i] == "Mouth")
            {
                MainManager.Instance.mouthManager.Show();
            }
            else if (strArr[i] == "Contactlenses")
            {
                MainManager.Instance.contactlensesManager.Show();
            }
            else if (strArr[i] == "Powdery")
            {
                MainManager.Instance.powderyManager.Show();
            }
            else { }
        }
    }

    /// <summary>
    /// Mirrors Makeup_Show with Hide. Unmatched tokens, including "Glasses", are ignored.
    /// </summary>
    private void Makeup_Hide(string str)
    {
        if (str == null || str.Trim() == string.Empty) return;
        string[] strArr = str.Split('|');
        for (int i = 0; i < strArr.Length; i++)
        {
            if (strArr[i] == "All")
            {
                MainManager.Instance.eyebrowManager.Hide();
                MainManager.Instance.eyelineManager.Hide();
                MainManager.Instance.eyeshadowManager.Hide();
                MainManager.Instance.eyelashManager.Hide();
                MainManager.Instance.blushManager.Hide();
                MainManager.Instance.mouthManager.Hide();

                MainManager.Instance.contactlensesManager.Hide();
                MainManager.Instance.powderyManager.Hide();
            }
            else if (strArr[i] == "Eyebrow")
            {
                MainManager.Instance.eyebrowManager.Hide();
            }
            else if (strArr[i] == "Eyeline")
            {
                MainManager.Instance.eyelineManager.Hide();
            }
            else if (strArr[i] == "Eyeshadow")
            {
                MainManager.Instance.eyeshadowManager.Hide();
            }
            else if (strArr[i] == "Eyelash")
            {
                MainManager.Instance.eyelashManager.Hide();
            }
            else if (strArr[i] == "Blush")
            {
                MainManager.Instance.blushManager.Hide();
            }
            else if (strArr[i] == "Mouth")
            {
                MainManager.Instance.mouthManager.Hide();
            }
            else if (strArr[i] == "Contactlenses")
            {
                MainManager.Instance.contactlensesManager.Hide();
            }
            else if (strArr[i] == "Powdery")
            {
                MainManager.Instance.powderyManager.Hide();
            }
            else { }
        }
    }

    /// <summary>
    /// Takes "Type|index". For example, "Eyeshadow|2" calls eyeshadowManager.change_drawing(2). A
    /// blank type, or an index that is negative or non-numeric, returns early. Only five types are
    /// handled; Mouth, Contactlenses and Powdery fall to default and do nothing.
    /// </summary>
    private void Makeup_change_drawing(string str)
    {
        if (str == null || str.Trim() == string.Empty) return;
        string[] strArr = str.Split('|');
        if (strArr.Length != 2) return;

        int index = -1;
        string makeupType = strArr[0].Trim();
        if (!int.TryParse(strArr[1], out index))
            index = -1;
        if (makeupType == string.Empty || index < 0) return;

        switch (makeupType)
        {
            case "Eyebrow":
                MainManager.Instance.eyebrowManager.change_drawing(index);
                break;
            case "Eyeline":
                MainManager.Instance.eyelineManager.change_drawing(index);
                break;
            case "Eyeshadow":
                MainManager.Instance.eyeshadowManager.change_drawing(index);
                break;
            case "Eyelash":
                MainManager.Instance.eyelashManager.change_drawing(index);
                break;
            case "Blush":
                MainManager.Instance.blushManager.change_drawing(index);
                break;
            default:
                break;

        }
    }

    private void Makeup_AlphaLevel(string str)
    {
        if (str == null || str.Trim() == string.Empty) return;
        string[] strArr = str.Split('|');
        if (strArr.Length != 2) return;

        float _value = -100;
        string makeupType = strArr[0].Trim();
        if (!float.TryParse(strArr[1], out _value))
            _value = -100;
        // -100 marks a failed parse, so a literal "-100" is ignored too. Contactlenses has no case
        // below.
        if (makeupType == string.Empty || _value == -100) return;

        switch (makeupType)
        {
            case "Eyebrow":
                MainManager.Instance.eyebrowManager._AlphaLevel(_value);
                break;
            case "Eyeline":
                MainManager.Instance.eyelineManager._AlphaLevel(_value);
                break;
            case "Blush":
                MainManager.Instance.blushManager._AlphaLevel(_value);
                break;
            case "Mouth":
                MainManager.Instance.mouthManager._AlphaLevel(_value);
                break;
            case "Eyeshadow":
                MainManager.Instance.eyeshadowManager._AlphaLevel(_value);
                break;
            case "Eyelash":
                MainManager.Instance.eyelashManager._AlphaLevel(_value);
                break;
            case "Powdery":
                MainManager.Instance.powderyManager._AlphaLevel(_value);
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Looks up an active BeautifyFilterSetting on every call. If none exists, the input is dropped
    /// without being parsed.
    /// </summary>
    private void ControlAlphaValue(string str)
    {
        BeautifyFilterSetting bfs = GameObject.FindObjectOfType<BeautifyFilterSetting>();

        if (bfs != null)
        {
            // An unparsable value keeps this default.
            float value = 0.32f;
            if (!float.TryParse(str, out value)) value = 0.32f;

            bfs.SetControlAlpha(value);
        }
    }

    /// <summary>
    /// Works like ControlAlphaValue, but text that does not parse falls back to 1 and goes to
    /// SetBrightnessValue.
    /// </summary>
    private void BrightnessValue(string str)
    {
        BeautifyFilterSetting bfs = GameObject.FindObjectOfType<BeautifyFilterSetting>();

        if (bfs != null)
        {
            float value = 1f;
            if (!float.TryParse(str, out value)) value = 1f;

            bfs.SetBrightnessValue(value);
        }
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any case. Anything else yields false, which also
    /// closes the makeup setting.
    /// </summary>
    public void MakeupSetting(string str)
    {
        bool value = false;
        bool.TryParse(str, out value);
        makeup_setting = value;
        MainManager.Instance.makeupController.OpenMakeupSetting(value);
    }

    /// <summary>
    /// Takes comma-separated key=value pairs, or the literal "reset". Pairs without exactly one '='
    /// and unknown keys are skipped. Keys are not trimmed, so in "a=1, b=2" the key " b" matches
    /// nothing. Each key's fallback for a failed parse equals the value "reset" applies.
    /// </summary>
    private void MakeupSetConfigure(string str)
    {
        if (string.IsNullOrEmpty(str)) return;
        if (str != "reset")
        {
            string[] arr = str.Split(',');
            // {eyelash_threshold=0.58,eyelash_length=0.4,lip_feather=0.4,pupil_size=0.23,eyeshadow_bright=3.5,eyebrow_height=0.25,eyebrow_width=0.15,beautifulness=0.5,whiteness=2.8}
            if (arr != null && arr.Length > 0)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    string[] _arr = arr[i].Split('=');
                    if (_arr.Length == 2)
                    {
                        switch (_arr[0])
                        {
                            case "eyelash_threshold":
                                {
                                    // A failed parse keeps the key's default.
                                    float result = 0f;
                                    if (!float.TryParse(_arr[1], out result)) result = 0f;
                                    MainManager.Instance.makeupController.slider_lashYValue(result);
                                }
                                break;
                            case "eyelash_length":
                                {
                                    float result = 0.12f;
                                    if (!float.TryParse(_arr[1], out result)) result = 0.12f;
                                    MainManager.Instance.makeupController.slider_lashScaleValue(result);
                                }
                                break;
                            case "lip_feather":
                                {
                                    float result = 0.12f;
                                    if (!float.TryParse(_arr[1], out result)) result = 0.12f;
                                    MainManager.Instance.makeupController.slider_mouthScale(result);
                                }
                                break;
                            case "pupil_size":
                                {
                                    float result = 0.23f;
                                    if (!float.TryParse(_arr[1], out result)) result = 0.23f;
                                    MainManager.Instance.makeupController.slider_Meitong2dScale(result);
                                }
                                break;
                            case "eyeshadow_bright":
                                {
                                    float result = 3.5f;
                                    if (!float.TryParse(_arr[1], out result)) result = 3.5f;
                                    MainManager.Instance.makeupController.slider_EyeshadowLight(result);
                                }
                                break;
                            case "eyebrow_height":
                                {
                                    float result = 0.25f;
                                    if (!float.TryParse(_arr[1], out result)) result = 0.25f;
                                    MainManager.Instance.makeupController.slider_EyebrowScale(result);
                                }
                                break;
                            case "eyebrow_width":
                                {
                                    float result = 0.15f;
                                    if (!float.TryParse(_arr[1], out result)) result = 0.15f;
                                    MainManager.Instance.makeupController.slider_EyebrowValue(result);
                                }
                                break;
                            case "beautifulness":
                                {
                                    float result = 0.32f;
                                    if (!float.TryParse(_arr[1], out result)) result = 0.32f;
                                    MainManager.Instance.makeupController.slider_ControlAlpha(result);
                                }
                                break;
                            case "whiteness":
                                {
                                    float result = 2f;
                                    if (!float.TryParse(_arr[1], out result)) result = 2f;
                                    MainManager.Instance.makeupController.slider_Bate(result);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        else if (str == "reset")
        {
            // Applies the same per-key fallback values used above when a value fails to parse.
            MainManager.Instance.makeupController.slider_lashYValue(0f);
            MainManager.Instance.makeupController.slider_lashScaleValue(0.12f);
            MainManager.Instance.makeupController.slider_mouthScale(0.12f);
            MainManager.Instance.makeupController.slider_Meitong2dScale(0.23f);
            MainManager.Instance.makeupController.slider_EyeshadowLight(3.5f);
            MainManager.Instance.makeupController.slider_EyebrowScale(0.25f);
            MainManager.Instance.makeupController.slider_EyebrowValue(0.15f);
            MainManager.Instance.makeupController.slider_ControlAlpha(0.32f);
            MainManager.Instance.makeupController.slider_Bate(2f);
        }
        else
        {
        }
    }

    /// <summary>
    /// Only calls cancelADs on the tracker.
    /// </summary>
    private void trakerListener()
    {

        MainManager.Instance.trackerBridge.DalraVexTracker.cancelADs();

    }

    /// <summary>
    /// Runs the capture as a MEC coroutine so downloading, caching and capturing can span several
    /// frames.
    /// </summary>
    void CaptureScreenshot(string str)
    {
        Timing.RunCoroutine(__CaptureScreenshot(str));
    }

    IEnumerator<float> __CaptureScreenshot(string str)
    {

        // Yielding 0 waits one frame before the input is parsed.
        yield return 0;

        string[] strArr = null;

        string language_default = "en";

        if (str != null && str.Trim() != string.Empty)
        {
            strArr = str.Split('|');
            if (strArr.Length >= 2)
            {
                for (int i = 0; i < strArr.Length; i++)
                {
                    if (strArr[i] == "zh")
                    {
                        language_default = "zh";
                        break;
                    }
                    if (strArr[i] == "en")
                    {
                        language_default = "en";
                        break;
                    }
                }
            }
        }
        // Any other non-blank value is taken as a logo URL in the first '|' field, optionally
        // followed by a language; the plain words "zh", "en" and "screenshot" are handled in the
        // else branch instead.
        if (strArr != null && str != "zh" && str != "en" && str != "screenshot")
        {

            string __name = strArr[0].Substring(strArr[0].LastIndexOf('/') + 1);
            Texture2D texture = null;
            WWW www = null;

            bool __cache = false;

            if (System.IO.File.Exists(UnitySDK.unitysdk_persistentDataPath_cache + "/" + __name))
            {
                __cache = true;
                www = new WWW("file:///" + UnitySDK.unitysdk_persistentDataPath_cache + "/" + __name);
            }
            else
            {
                www = new WWW(strArr[0]);
            }

            yield return Timing.WaitUntilDone(www);
            if (www.isDone)
            {
                // On an error, texture stays null, and CaptureScreenshot_IEnumerator then falls
                // back to the logo for the chosen language.
                if (www.error == null)
                {
                    texture = www.texture;
                    if (!__cache)
                    {
                        // The bytes and cache path are copied into locals before switching
                        // threads, so the write on the worker thread uses only these values.
                        byte[] data_save = www.bytes;
                        string unitysdk_persistentDataPath_cache = UnitySDK.unitysdk_persistentDataPath_cache;

                        // The file is written on a lowest-priority background thread. The
                        // coroutine switches back to the main thread before touching the logo
                        // object.
                        yield return Threading.SwitchToExternalThread(System.Threading.ThreadPriority.Lowest);

                        System.IO.File.WriteAllBytes(unitysdk_persistentDataPath_cache + "/" + __name, data_save);

                        unitysdk_persistentDataPath_cache = null;
                        data_save = null;

                        yield return Threading.SwitchBackToGUIThread;
                    }
                }
                // The request is disposed only when it reports done.
                www.Dispose();
                www = null;
            }

            if (dalravex_logo_colored != null)
            {
                while (!dalravex_logo_colored.activeSelf)
                {
                    dalravex_logo_colored.SetActive(true);
                    if (dalravex_logo_colored.activeSelf)
                        break;
                }
                // texture can be null here after a failed download, and the language logo is then
                // used.
                StartCoroutine(CaptureScreenshot_IEnumerator(texture, language_default));
            }
            else
            {
                // With no watermark object, the capture coroutine skips the whole watermark block
                // and only the language is passed.
                StartCoroutine(CaptureScreenshot_IEnumerator(null, language_default));
            }
        }
        else
        {
            if (str == "screenshot")
            {
                // "screenshot" turns off the watermark, so the capture has no logo.
                StartCoroutine(CaptureScreenshot_IEnumerator(null, null, false));
            }
            else
            {
                if (dalravex_logo_colored != null)
                {
                    while (!dalravex_logo_colored.activeSelf)
                    {
                        dalravex_logo_colored.SetActive(true);
                        if (dalravex_logo_colored.activeSelf)
                            break;
                    }
                    // Only "zh" gets the zh logo. "en", blank and null input all use the English
                    // logo.
                    if (str == "zh")
                    {
                        StartCoroutine(CaptureScreenshot_IEnumerator(dalravex_logo_texture, str));
                    }
                    else if (str == "en")
                    {
                        StartCoroutine(CaptureScreenshot_IEnumerator(dalravex_logo_en, str));
                    }
                    else
                    {
                        StartCoroutine(CaptureScreenshot_IEnumerator(dalravex_logo_en, str));
                    }
                }
                else
                {
                    StartCoroutine(CaptureScreenshot_IEnumerator(null, str));
                }
            }
        }
    }

    /// <summary>
    /// Runs as a Unity coroutine so it can yield WaitForEndOfFrame before reading pixels. The
    /// watermark is anchored at the bottom-left with a 40,40 offset. An explicit texture takes
    /// priority over the language logo.
    /// </summary>
    private System.Collections.IEnumerator CaptureScreenshot_IEnumerator(Texture2D ____texture, string language, bool add_watermark = true)
    {
        if (add_watermark && dalravex_logo_colored != null)
        {
            dalravex_logo_colored.SetActive(true);
            RawImage __rawImage = dalravex_logo_colored.GetComponentInChildren<RawImage>();
            var __rectTransform = __rawImage.GetComponent<RectTransform>();
            __rectTransform.anchorMin = Vector2.zero;
            __rectTransform.anchorMax = Vector2.zero;
            __rectTransform.pivot = Vector2.zero;
            __rectTransform.anchoredPosition3D = new Vector3(40f, 40f, 0f);
            if (____texture != null)
            {
                __rawImage.texture = ____texture;
            }
            else if (language == "zh")
            {
                __rawImage.texture = dalravex_logo_texture;
            }
            else if (language == "en")
            {
                __rawImage.texture = dalravex_logo_en;
            }
            else
            {
                __rawImage.texture = dalravex_logo_en;
            }
            // SetNativeSize sets sizeDelta to the texture's pixel size, and the scaling below
            // reads that size.
            __rawImage.SetNativeSize();

            float __x = __rectTransform.sizeDelta.x;
            float __y = __rectTransform.sizeDelta.y;
            float _scale = 1f;

            // Only one limit applies: width over 200 is checked first, otherwise height over 240.
            // For example, 400x300 scales by 0.5 to 200x150, and 150x300 scales by 0.8 to 120x240.
            // A 300x600 logo scales by width only, to 200x400.
            if (__x > 200)
            {
                _scale = 200f / __x;
            }
            else if (__y > 240)
            {
                _scale = 240f / __y;
            }

            if (_scale > 1f)
            {
                _scale = 1f;
            }

            __rectTransform.sizeDelta = new Vector2((__x * _scale), (__y * _scale));

            // Waits a frame end so the resized watermark is rendered before the screen is read.
            yield return new WaitForEndOfFrame();


        }
        // ReadPixels must run after the frame has finished rendering, or it reads an incomplete
        // buffer.
        yield return new WaitForEndOfFrame();


        //截取屏幕里的图片
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // The capture covers the full screen and uses RGB24, so there is no alpha channel in the
        // result.
        Texture2D texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        texture.ReadPixels(rect, 0, 0);
        texture.Apply();
        //		//截完屏之后这个对象就没用了，关闭了
        if (dalravex_logo_colored != null)
        {
            // The watermark is turned off whether or not it was shown for this capture.
            dalravex_logo_colored.SetActive(false);
        }
        //将图片转换为jpg格式，相比png图片要小 
        byte[] bytes = texture.EncodeToJPG();
        // The texture is destroyed once encoded, because the JPG bytes now hold the image.
        Destroy(texture);

        string path = Application.streamingAssetsPath + "/" + "CaptureScreenshot.jpg";
        path = Application.persistentDataPath + "/" + "CaptureScreenshot.jpg";

        // Each capture overwrites CaptureScreenshot.jpg under persistentDataPath. Its path is then
        // sent to the activity's CaptureScreenshot_callback.
        System.IO.File.WriteAllBytes(path, bytes);

        jo.Call("CaptureScreenshot_callback", path);
    }


    private void __drawing_alpha_level()
    {

    }

    /// <summary>
    /// Blank input shows nothing. The local jc and jo hide the fields and are fetched fresh, so
    /// this works even when the fields are unset. The toast is built inside runOnUiThread because
    /// Android widgets must be created on the UI thread, and it shows for LENGTH_LONG.
    /// </summary>
    public void UnityToast(string str)
    {
        if (str == null || str.Trim() == string.Empty) return;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
        AndroidJavaObject context = jo.Call<AndroidJavaObject>("getApplicationContext");
        jo.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", str);
            Toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, Toast.GetStatic<int>("LENGTH_LONG")).Call("show");
        }));
    }
}
