/*
 * Loads makeup and glasses try-on content and drives the touch controls for the glasses model. At
 * start it reads a key=value configure file that sets which makeup categories are enabled and in
 * what order. It then fills each category manager's Body list from a name list so the UI can show
 * icons. LoadMakeup downloads an XML description, or reuses a cached copy, and parses it into a
 * data object on the matching manager in MainManager.Instance before starting that manager's Load
 * coroutine. reqTryGlasses fetches a bundle holding an XOR-encoded inner bundle, instantiates the
 * glasses under TryModel_1_parent and applies one material set through reqLoadMaterialForGlasses,
 * after which FixedUpdate lets pinch and drag gestures scale and nudge the model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using LitJson;
using System.IO;

/// <summary>
/// 资源管理器
/// </summary>
public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Objects in this array are destroyed with DestroyImmediate two seconds after Start, through
    /// DestroyImmediateResources. The array reference is then set to null, so the cleanup acts at
    /// most once.
    /// </summary>
    public GameObject[] DestroyObjectArr;
    /// <summary>
    /// Given to every renderer whose lowercased name is "occluder_mask", both when a glasses model
    /// is instantiated and each time reqLoadMaterialForGlasses applies a material set. At
    /// instantiation a null value here leaves those renderers untouched.
    /// </summary>
    public Material OccluderMask;
    /// <summary>
    /// 试戴眼镜(正在试戴的)
    /// </summary>
    [HideInInspector]
    public GameObject TryModel_1;
    /// <summary>
    /// Parent transform for instanced glasses. doLoadTryGlasses and clearTryModel destroy every
    /// child that carries a DataStorageForModel. A new model is then placed here at local position
    /// zero, identity rotation and scale 100.
    /// </summary>
    public Transform TryModel_1_parent;

    /// <summary>
    /// 是否支持触摸，PC不支持
    /// </summary>
    [Space(10f)]
    bool InputSupported = true;
    /// <summary>
    /// enableMove and enableSize gate the drag and pinch branches of FixedUpdate. InputStartup
    /// becomes true when finger 0 begins a touch and false once no fingers remain, and pinch
    /// scaling only runs while it is true.
    /// </summary>
    bool enableMove = true, enableSize = true, InputStartup = false;
    static Dictionary<string, int> cf;      //将连眼镜或耳环的配件的名字做成Key，眼镜或者耳环的名字做成Value。cf来源于configure这个词的缩写，即配置文件
    /// <summary>
    /// OnGetBeginVector holds the screen position where the current touch began and is the fixed
    /// origin that a drag is measured against. OnGetEndVector is never assigned in this class, so
    /// the reset in FixedUpdate returns both drag vectors to zero.
    /// </summary>
    Vector3 OnGetBeginVector = Vector3.zero, OnGetEndVector = Vector3.zero;
    /// <summary>
    /// Current drag position, refreshed from Input.mousePosition on each moved step and compared
    /// with OnGetBeginVector to decide the direction of the drag.
    /// </summary>
    Vector3 moveVector = Vector2.zero;
    /// <summary>
    /// Finger positions from the previous pinch step. The pinch code compares the new finger
    /// distance with the distance between these two and then overwrites them, so each step measures
    /// only the change since the last one.
    /// </summary>
    Vector2 oldTouchVector1, oldTouchVector2;
    /// <summary>
    /// Reused raycast result for the drag check. Only whether something was hit is used.
    /// </summary>
    RaycastHit hit;
    /// <summary>
    /// Start time of a five-finger hold in Time.realtimeSinceStartup seconds, or -1 when no hold is
    /// being timed.
    /// </summary>
    float touchCountTime = -1f;
    /// <summary>
    /// True from the start of a five-finger hold until the three-second toggle has fired, so one
    /// hold toggles the setting only once.
    /// </summary>
    bool touchCountBool;

    #region 加载资源
    void Awake()
    {
    }

    void Start()
    {
        // Invoke calls the method by its string name after two seconds, so renaming
        // DestroyImmediateResources without changing this string silently disables the cleanup.
        Invoke("DestroyImmediateResources", 2f);
        // The standard UI serves platforms other than Android; the phone has its own UI.
        Load_Standalone_Resources(Application.platform != RuntimePlatform.Android);
    }

    /// <summary>
    /// Destroys each object in DestroyObjectArr immediately, clearing every slot and then the array
    /// reference. When the array is already null the call does nothing, so a second call has no
    /// effect.
    /// </summary>
    void DestroyImmediateResources()
    {
        if (DestroyObjectArr != null)
        {
            for (byte index = 0; index < DestroyObjectArr.Length; ++index)
            {
                Object.DestroyImmediate(DestroyObjectArr[index]);
                DestroyObjectArr[index] = null;
            }
            DestroyObjectArr = null;
        }
    }
    #region PC
    /// <summary>
    /// Loads the non-phone resources when value is true. With value false it destroys the
    /// UIManager's PC content and the UIManager itself, and loads nothing else. Otherwise it
    /// rebuilds the loading order, reads the configure file, fills the Body list of every enabled
    /// category and finally builds the UI, which needs those lists filled first.
    /// </summary>
    void Load_Standalone_Resources(bool value)
    {
        UIManager UIm = Object.FindObjectOfType<UIManager>();
        if (!value)
        {
            Object.Destroy(UIm.PC_ContentController);
            Object.Destroy(UIm);
            return;
        }
        if (UIm == null)
            return;

        // A fresh list is needed because analysis appends one entry per recognized key. Reusing an
        // old list would repeat categories whenever the configure file is read again.
        MainManager.Instance.LoadingOrder = new List<ResouresType>();

        // Must run before the checks below, because it sets the m_*_Enable flags that decide which
        // categories load. If it ran later, the checks would test whatever flag values MainManager
        // held before.
        ResourcesConfigure();

        if (MainManager.Instance.m_Eyebrow_Enable)
            LoadResources("makeup_XML/Eyebrow", "makeup_XML/Eyebrow.txt", ResouresType.Eyebrow);         //格式:path,txt存放在Assets/StreamingAssets文件下
        if (MainManager.Instance.m_Eyeline_Enable)
            LoadResources("makeup_XML/Eyeline", "makeup_XML/Eyeline.txt", ResouresType.Eyeline);
        if (MainManager.Instance.m_Eyeshadow_Enable)
            LoadResources("makeup_XML/Eyeshadow", "makeup_XML/Eyeshadow.txt", ResouresType.Eyeshadow);
        if (MainManager.Instance.m_Eyelash_Enable)
            LoadResources("makeup_XML/Eyelash", "makeup_XML/Eyelash.txt", ResouresType.Eyelash);
        if (MainManager.Instance.m_Blush_Enable)
            LoadResources("makeup_XML/Blush", "makeup_XML/Blush.txt", ResouresType.Blush);
        if (MainManager.Instance.m_Mouth_Enable)
            LoadResources("makeup_XML/Mouth", "makeup_XML/Mouth.txt", ResouresType.Mouth);
        // Glasses read their names from Glasses/Glasses.txt, but their targets are built under the
        // Glasses/Android folder, unlike the makeup_XML pairs above.
        if (MainManager.Instance.m_Glasses_Enable)
            LoadResources("Glasses/Android", "Glasses/Glasses.txt", ResouresType.Glasses);
        if (MainManager.Instance.m_Contactlenses_Enable)
            LoadResources("makeup_XML/Contactlenses", "makeup_XML/Contactlenses.txt", ResouresType.Contactlenses);
        if (MainManager.Instance.m_Powdery_Enable)
            LoadResources("makeup_XML/Powdery", "makeup_XML/Powdery.txt", ResouresType.Powdery);

        // Called only after every enabled Body list is filled, so the UI it builds sees the
        // complete set of entries.
        UIm.LoadStandaloneUI();
    }
    /// <summary>
    /// Reads resources_configure.txt and hands each non-blank trimmed line to analysis. The read is
    /// synchronous: the empty loop spins until the request finishes, which lets
    /// Load_Standalone_Resources test the enable flags as soon as this returns. When the request
    /// reports an error, no flag or order entry changes, and the flags keep the values MainManager
    /// already held.
    /// </summary>
    void ResourcesConfigure()
    {
        string url = Application.streamingAssetsPath + "/resources_configure.txt";
        // The URL used is the jar-style form, which addresses resources_configure.txt inside the
        // assets folder of the package at Application.dataPath.
        url = "jar:file://" + Application.dataPath + "!/assets/resources_configure.txt";
        WWW www = new WWW(url);
        while (!www.isDone)
        {
        }
        if (www.error == null)
        {
            // Splitting on \n alone leaves a trailing \r on lines from files with CRLF endings.
            // The Trim below removes it, so "Blush=true\r" still parses as true.
            string[] arr = www.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            for (short i = 0; i < arr.Length; i++)
            {
                // Blank and whitespace-only lines are skipped here, so analysis only sees lines
                // with content.
                if (arr[i] != null && arr[i].Trim() != string.Empty && arr[i].Trim().Length > 0)
                {
                    analysis(arr[i].Trim());
                }
            }
        }
        www.Dispose();
        www = null;
    }
    /// <summary>
    /// Parses one configure line of the form Key=Value, using only lines that split into exactly
    /// two parts. "Blush=true" appends Blush to LoadingOrder and sets m_Blush_Enable to true, while
    /// "Blush=a=b" has three parts and is ignored. Because only the whole line was trimmed, the key
    /// must match exactly: "Blush =true" falls to default and is dropped, and unknown keys are
    /// dropped the same way.
    /// </summary>
    void analysis(string str)
    {
        string[] strArr = str.Split('=');
        if (strArr.Length == 2)
        {
            switch (strArr[0])
            {
                case "Eyebrow":
                    // A recognized key is appended to LoadingOrder whatever its value, so the list
                    // records every listed category in file order, disabled ones included. A key
                    // that appears twice is appended twice, and its flag keeps the last value.
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Eyebrow);
                    // bool.TryParse ignores case, so "True" enables the category. It writes false
                    // when parsing fails, so "Eyebrow=yes" or "Eyebrow=1" disables the category
                    // instead of keeping the old flag.
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Eyebrow_Enable);
                    break;
                case "Eyeline":
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Eyeline);
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Eyeline_Enable);
                    break;
                case "Eyeshadow":
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Eyeshadow);
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Eyeshadow_Enable);
                    break;
                case "Eyelash":
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Eyelash);
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Eyelash_Enable);
                    break;
                case "Blush":
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Blush);
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Blush_Enable);
                    break;
                case "Mouth":
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Mouth);
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Mouth_Enable);
                    break;
                case "Glasses":
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Glasses);
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Glasses_Enable);
                    break;
                case "Contactlenses":
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Contactlenses);
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Contactlenses_Enable);
                    break;
                case "Powdery":
                    MainManager.Instance.LoadingOrder.Add(ResouresType.Powdery);
                    bool.TryParse(strArr[1], out MainManager.Instance.m_Powdery_Enable);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="path"></param>
    /// <param name="type">加载的资源类型</param>
    void LoadResources(string path, string txt, ResouresType type)
    {
        // Makes sure the category's Body list exists before lines are appended. An existing list
        // is kept, so repeated calls add to it instead of replacing it. This also runs when txt is
        // null.
        switch (type)
        {
            case ResouresType.Eyebrow:
                if (MainManager.Instance.eyebrowManager.Body == null)
                    MainManager.Instance.eyebrowManager.Body = new List<ResourcesBody>();
                break;
            case ResouresType.Eyeline:
                if (MainManager.Instance.eyelineManager.Body == null)
                    MainManager.Instance.eyelineManager.Body = new List<ResourcesBody>();
                break;
            case ResouresType.Eyeshadow:
                if (MainManager.Instance.eyeshadowManager.Body == null)
                    MainManager.Instance.eyeshadowManager.Body = new List<ResourcesBody>();
                break;
            case ResouresType.Eyelash:
                if (MainManager.Instance.eyelashManager.Body == null)
                    MainManager.Instance.eyelashManager.Body = new List<ResourcesBody>();
                break;
            case ResouresType.Blush:
                if (MainManager.Instance.blushManager.Body == null)
                    MainManager.Instance.blushManager.Body = new List<ResourcesBody>();
                break;
            case ResouresType.Mouth:
                if (MainManager.Instance.mouthManager.Body == null)
                    MainManager.Instance.mouthManager.Body = new List<ResourcesBody>();
                break;
            case ResouresType.Glasses:
                if (MainManager.Instance.glassesManager.Body == null)
                    MainManager.Instance.glassesManager.Body = new List<ResourcesBody>();
                break;
            case ResouresType.Contactlenses:
                if (MainManager.Instance.contactlensesManager.Body == null)
                    MainManager.Instance.contactlensesManager.Body = new List<ResourcesBody>();
                break;
            case ResouresType.Powdery:
                if (MainManager.Instance.powderyManager.Body == null)
                    MainManager.Instance.powderyManager.Body = new List<ResourcesBody>();
                break;
            default:
                break;
        }

        // With no list file the category ends with an empty, non-null Body list.
        if (txt == null)
            return;
        WWW www = null;
        #region 从configure加载
        // Read synchronously like the configure file: the loop below blocks until the request
        // completes. A failing request adds no entries and leaves the list as it was.
        www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + txt);
        while (!www.isDone)
        {
        }
        if (www.error == null)
        {
            string[] arr = www.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] != null && arr[i].Trim() != string.Empty && arr[i].Trim().Length > 0)
                {
                    // Each trimmed line becomes one entry whose icon and target paths are built
                    // from the name. For an Eyebrow line "brow01" with path "makeup_XML/Eyebrow",
                    // the icon is "makeup_icon/Eyebrow/brow01.jpg" and the target is
                    // "makeup_XML/Eyebrow/brow01.xml". A name listed twice gives two entries.
                    ResourcesBody _bundle = new ResourcesBody();
                    _bundle.type = type;
                    switch (type)
                    {
                        case ResouresType.Eyebrow:
                            _bundle.icon_path = "makeup_icon/Eyebrow/" + arr[i].Trim() + ".jpg";
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".xml";
                            MainManager.Instance.eyebrowManager.Body.Add(_bundle);
                            break;
                        case ResouresType.Eyeline:
                            _bundle.icon_path = "makeup_icon/Eyeline/" + arr[i].Trim() + ".jpg";
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".xml";
                            MainManager.Instance.eyelineManager.Body.Add(_bundle);
                            break;
                        case ResouresType.Eyeshadow:
                            _bundle.icon_path = "makeup_icon/Eyeshadow/" + arr[i].Trim() + ".jpg";
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".xml";
                            MainManager.Instance.eyeshadowManager.Body.Add(_bundle);
                            break;
                        case ResouresType.Eyelash:
                            _bundle.icon_path = "makeup_icon/Eyelash/" + arr[i].Trim() + ".jpg";
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".xml";
                            MainManager.Instance.eyelashManager.Body.Add(_bundle);
                            break;
                        case ResouresType.Blush:
                            _bundle.icon_path = "makeup_icon/Blush/" + arr[i].Trim() + ".jpg";
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".xml";
                            MainManager.Instance.blushManager.Body.Add(_bundle);
                            break;
                        case ResouresType.Mouth:
                            _bundle.icon_path = "makeup_icon/Mouth/" + arr[i].Trim() + ".jpg";
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".xml";
                            MainManager.Instance.mouthManager.Body.Add(_bundle);
                            break;
                        case ResouresType.Glasses:
                            // Glasses and contact lenses use .png icons. Glasses entries point at
                            // .rendato bundles, not XML.
                            _bundle.icon_path = "makeup_icon/Glasses/" + arr[i].Trim() + ".png";
                            // A glasses name "g01" with path "Glasses/Android" gives the target
                            // "Glasses/Android/g01.rendato".
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".rendato";
                            MainManager.Instance.glassesManager.Body.Add(_bundle);
                            break;
                        case ResouresType.Contactlenses:
                            _bundle.icon_path = "makeup_icon/Contactlenses/" + arr[i].Trim() + ".png";
                            // Unlike glasses, contact lens targets are XML descriptions like those
                            // of the other makeup categories.
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".xml";
                            MainManager.Instance.contactlensesManager.Body.Add(_bundle);
                            break;
                        case ResouresType.Powdery:
                            _bundle.icon_path = "makeup_icon/Powdery/" + arr[i].Trim() + ".jpg";
                            _bundle.target_path = path + "/" + arr[i].Trim() + ".xml";
                            MainManager.Instance.powderyManager.Body.Add(_bundle);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        www.Dispose();
        www = null;
        #endregion
    }
    /// <summary>
    /// 请求化妆资源文件
    /// </summary>
    /// <param name="url">化妆XML资源URL地址</param>
    /// <param name="version">化妆XML资源版本号</param>
    /// <param name="draw_index">开始渲染的化妆部位</param>
    /// <param name="load_callback">WWW回调方式(true表示通过MEC进行计算处理，false表示WWW直接处理)</param>
    public void LoadMakeup(string url, string version, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback = true, bool drawing_callback = true)
    {
        // A null, empty or whitespace-only url fails at once with the same (true, true,
        // "load_error_makeup", message) shape that parsing errors use. Success paths report
        // (false, false, "load_finished_makeup", ...).
        if (url == null || url.Trim() == string.Empty)
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]url有问题");
            return;
        }
        // The work runs as an MEC coroutine, so the download does not block. load_callback and
        // drawing_callback pass through untouched to the category manager's Load.
        MEC.Timing.RunCoroutine(LoadMakeup_ienumerator(url, version, draw_index, callback, load_callback, drawing_callback));
    }
    public string ValidateXmlString(string value)
    {
        if (value != null)
        {
            int index = value.IndexOf("<?xml");
            if (index > 0)
            {
                value = value.Substring(index);
            }
        }
        return value;
    }
    /// <summary>
    /// Coroutine behind LoadMakeup. It reads the XML from the cache when a copy exists, and
    /// otherwise downloads it and writes it to the cache. It then parses the text into a
    /// SecurityElement tree, finds the target category and the body element, revokes that
    /// category's current makeup and passes the body to the matching LoadMakeup_* parser. Every
    /// failure reports through callback, and a failure while reading a cached copy also deletes
    /// that file so the next request downloads it again.
    /// </summary>
    IEnumerator<float> LoadMakeup_ienumerator(string url, string version, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        WWW www = null;

        // The cache key is the last URL segment plus the version. A url ending in "/brow01.xml"
        // with version "3" gives ".../xml/brow01.xml.3", so a new version string leads to a fresh
        // download, while files for older versions stay on disk.
        string ____url = url.Substring(url.LastIndexOf('/') + 1);
        string cache_file = UnitySDKs.UnitySDK.unitysdk_persistentDataPath_cache + "/xml/" + ____url + "." + version;
        bool isLocal = false;
        if (File.Exists(cache_file))
        {
            isLocal = true;
            // File URL for the cached copy. isLocal records the source, so failure paths know
            // whether there is a cache file to remove.
            www = new WWW("file:///" + cache_file);
        }
        else
        {
            isLocal = false;
            www = new WWW(url);
        }
        // MEC suspends the coroutine until the request completes, without blocking the frame.
        yield return MEC.Timing.WaitUntilDone(www);
        if (www.isDone)
        {
            if (www.error == null)
            {
                //缓存
                if (!isLocal)
                {
                    // The bytes are taken here on the main thread, before the thread switch,
                    // because the request is a Unity object. The plain byte array can then be
                    // written from the worker thread.
                    byte[] data_save = www.bytes;
                    if (!Directory.Exists(UnitySDKs.UnitySDK.unitysdk_persistentDataPath_cache + "/xml"))
                        Directory.CreateDirectory(UnitySDKs.UnitySDK.unitysdk_persistentDataPath_cache + "/xml");
                    yield return MEC.Threading.SwitchToExternalThread(System.Threading.ThreadPriority.Normal);
                    File.WriteAllBytes(cache_file, data_save);
                    yield return MEC.Threading.SwitchBackToGUIThread;
                    data_save = null;
                }
                try
                {
                    //解析XML
                    string txt = ValidateXmlString(www.text);
                    Mono.Xml.SecurityParser doc = new Mono.Xml.SecurityParser();
                    doc.LoadXml(txt);
                    System.Security.SecurityElement xml = doc.ToXml();
                    // The root must have children; otherwise there is nothing to search for target
                    // and body. This rejects empty documents before the search below.
                    if (xml == null || xml.Children == null || xml.Children.Count == 0)
                    {
                        if (isLocal && File.Exists(cache_file))
                            File.Delete(cache_file);
                        if (callback != null)
                            callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
                        yield break;
                    }

                    ResouresType Type = ResouresType.None;
                    SecurityElement body = null;
                    // Only the root's direct children are scanned. When several target or body
                    // elements exist, the last one wins. Target text is compared in lowercase, so
                    // "EyeBrow" selects Eyebrow, and text that matches none of the names leaves
                    // Type unchanged. No glasses case exists here, since glasses load through
                    // reqTryGlasses.
                    for (int i = 0; i < xml.Children.Count; ++i)
                    {
                        SecurityElement el = xml.Children[i] as SecurityElement;
                        if (el != null)
                        {
                            //找出target
                            if (el.Tag == "target" && el.Text != null)
                            {
                                if (el.Text.ToLower() == "eyebrow")
                                {
                                    Type = ResouresType.Eyebrow;
                                }
                                else if (el.Text.ToLower() == "eyeline")
                                {
                                    Type = ResouresType.Eyeline;
                                }
                                else if (el.Text.ToLower() == "eyeshadow")
                                {
                                    Type = ResouresType.Eyeshadow;
                                }
                                else if (el.Text.ToLower() == "eyelash")
                                {
                                    Type = ResouresType.Eyelash;
                                }
                                else if (el.Text.ToLower() == "blush")
                                {
                                    Type = ResouresType.Blush;
                                }
                                else if (el.Text.ToLower() == "mouth")
                                {
                                    Type = ResouresType.Mouth;
                                }
                                else if (el.Text.ToLower() == "contactlenses")
                                {
                                    Type = ResouresType.Contactlenses;
                                }
                                else if (el.Text.ToLower() == "speciallipmakeup")
                                {
                                    Type = ResouresType.SpecialLipMakeup;
                                }
                                else if (el.Text.ToLower() == "powdery")
                                {
                                    Type = ResouresType.Powdery;
                                }
                            }
                            //找出body
                            if (el.Tag == "body")
                            {
                                body = el;
                            }
                        }
                    }
                    // A known category and a body with at least one child are both required before
                    // any current makeup is revoked, so a document that fails here leaves the
                    // applied makeup in place.
                    if (Type == ResouresType.None || body == null || body.Children == null || body.Children.Count == 0)
                    {
                        if (isLocal && File.Exists(cache_file))
                            File.Delete(cache_file);
                        if (callback != null)
                            callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
                        yield break;
                    }

                    string ____name = string.Empty;
                    // The display name is the last URL segment without its slash and ".xml", so a
                    // url ending in "/brow01.xml" gives "brow01". When the only slash is at index
                    // 0, or there is none, the category name is used instead.
                    int index = url.LastIndexOf('/');
                    switch (Type)
                    {
                        #region ResouresType.Eyebrow
                        case ResouresType.Eyebrow:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "Eyebrow";
                            }
                            // The category's existing makeup is revoked before its parser runs, so
                            // the category ends up cleared even if the parser then rejects the
                            // body.
                            MainManager.Instance.eyebrowManager.Revoke();
                            LoadMakeup_Eyebrow(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        #region ResouresType.Eyeline
                        case ResouresType.Eyeline:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "Eyeline";
                            }
                            MainManager.Instance.eyelineManager.Revoke();
                            LoadMakeup_Eyeline(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        #region ResouresType.Eyeshadow
                        case ResouresType.Eyeshadow:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "Eyeshadow";
                            }
                            MainManager.Instance.eyeshadowManager.Revoke();
                            LoadMakeup_Eyeshadow(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        #region ResouresType.Eyelash
                        case ResouresType.Eyelash:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "Eyelash";
                            }
                            MainManager.Instance.eyelashManager.Revoke();
                            LoadMakeup_Eyelash(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        #region ResouresType.Blush
                        case ResouresType.Blush:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "Blush";
                            }
                            MainManager.Instance.blushManager.Revoke();
                            LoadMakeup_Blush(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        #region ResouresType.Mouth
                        case ResouresType.Mouth:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "Mouth";
                            }
                            MainManager.Instance.mouthManager.Revoke();
                            LoadMakeup_Mouth(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        #region ResouresType.Contactlenses
                        case ResouresType.Contactlenses:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "Contactlenses";
                            }
                            MainManager.Instance.contactlensesManager.Revoke();
                            LoadMakeup_Contactlenses(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        #region ResouresType.SpecialLipMakeup
                        case ResouresType.SpecialLipMakeup:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "SpecialLipMakeup";
                            }
                            // Special lip makeup shares mouthManager with plain lipstick, so
                            // loading either one replaces the other. The mouth_type that each
                            // parser sets tells them apart.
                            MainManager.Instance.mouthManager.Revoke();
                            LoadMakeup_SpecialLipMakeup(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        #region ResouresType.Powdery
                        case ResouresType.Powdery:
                            if (index > 0)
                            {
                                ____name = url.Substring(index).Replace("/", string.Empty).Replace(".xml", string.Empty);
                            }
                            else
                            {
                                ____name = "Powdery";
                            }
                            MainManager.Instance.powderyManager.Revoke();
                            LoadMakeup_Powdery(____name, isLocal, body, draw_index, callback, load_callback, drawing_callback);
                            break;
                        #endregion
                        default:
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    // Exceptions from XML parsing and from the category parsers land here,
                    // including those thrown after Revoke has already run. A cached copy is
                    // deleted so a corrupt file is not read again.
                    if (isLocal && File.Exists(cache_file))
                        File.Delete(cache_file);
                    if (callback != null)
                        callback(true, true, "load_error_makeup", "[美妆]xml格式有问题：" + e.Message);
                }
            }
            else
            {
                //如果是本地缓存文件，并且表示加载出错，那么就会理解为缓存的文件坏了，自动删除
                if (isLocal && File.Exists(cache_file))
                    File.Delete(cache_file);

                if (callback != null)
                    callback(true, true, "load_error_makeup", "[美妆]加载异常：" + www.error);
            }
            www.Dispose();
        }
    }
    /// <summary>
    /// Builds Eyebrow_data from the body. A _Color element gives the tint, and each "drawing"
    /// element with children adds one Eyebrow_drawing; the data object is created by whichever
    /// comes first and records isLocal. Success needs at least one drawing, so a body holding only
    /// a _Color fails with the data error. On success the finished callback fires, the data is
    /// stored on eyebrowManager and its Load coroutine starts with a last argument of 1.
    /// </summary>
    void LoadMakeup_Eyebrow(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        // Cleared first, so any failure below leaves the manager with no data instead of the
        // previous look.
        MainManager.Instance.eyebrowManager.data = null;
        Eyebrow_data value = null;
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            #region 根节点解析
            if (el != null)
            {
                // When several _Color elements appear, the last one parsed wins.
                if (el.Tag == "_Color")
                {
                    if (el.Text != null)
                    {
                        if (value == null)
                        {
                            value = new Eyebrow_data();
                            value.isLocal = isLocal;
                        }
                        value._Color = StringToColor(el.Text);
                    }
                }
                #region drawings节点解析
                else if (el.Tag == "drawing")
                {
                    // A drawing with no child elements is skipped entirely. It neither creates the
                    // data object nor counts toward the one-drawing minimum.
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Eyebrow_data();
                            value.isLocal = isLocal;
                        }
                        if (value.drawings == null)
                        {
                            value.drawings = new List<Eyebrow_drawing>();
                        }
                        Eyebrow_drawing drawing = new Eyebrow_drawing();
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                // Child elements without text are skipped, and that drawing field
                                // keeps its default.
                                if (_el.Text == null)
                                    continue;
                                if (_el.Tag == "_MainTex_id")
                                {
                                    drawing._MainTex_id = _el.Text;
                                }
                                if (_el.Tag == "_MainTex_texture")
                                {
                                    // Unescapes "\/" to "/", so a path written as "a\/b.png" is
                                    // stored as "a/b.png".
                                    drawing._MainTex_texture = _el.Text.Replace("\\/", "/");
                                }
                                if (_el.Tag == "_MainTex_material")
                                {
                                    drawing._MainTex_material = _el.Text.Replace("\\/", "/");
                                }
                                if (_el.Tag == "_alpha_level")
                                {
                                    // float.TryParse sets its out value to 0 on failure, so the -1
                                    // start value never survives. "abc" yields an alpha level of
                                    // 0, and "0.5" yields 0.5.
                                    float tmp = -1f;
                                    float.TryParse(_el.Text, out tmp);
                                    drawing._alpha_level = tmp;
                                }
                            }
                        }
                        value.drawings.Add(drawing);
                    }
                }
                #endregion
            }
            #endregion
        }
        if (value != null)
        {
            // The name is set before the drawing check, but a rejected object is discarded anyway.
            value.Name = ____name;
            if (value.drawings == null || value.drawings.Count == 0)
            {
                value = null;
                if (callback != null)
                    callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
            }
            else
            {
                // The callback reports success before the data is stored and Load starts. A
                // callback that reads eyebrowManager.data at that moment still sees the null set
                // at the top.
                if (callback != null)
                    callback(false, false, "load_finished_makeup", "[美妆]解析结束");
                //成功解析的话就可以开启渲染
                MainManager.Instance.eyebrowManager.data = value;
                // StartCoroutine runs Load on this component, so the coroutine stops if this
                // component is destroyed or its GameObject is deactivated.
                StartCoroutine(MainManager.Instance.eyebrowManager.Load(draw_index, load_callback, drawing_callback, 1));
            }
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// Same parsing, validation and callback order as LoadMakeup_Eyebrow, filling Eyeline_data and
    /// eyelineManager instead. The _Color, drawing and alpha-level rules described there apply
    /// unchanged.
    /// </summary>
    void LoadMakeup_Eyeline(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        // Cleared first, so a rejected body leaves the eyeline manager with no data.
        MainManager.Instance.eyelineManager.data = null;
        Eyeline_data value = null;
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            #region 根节点解析
            if (el != null)
            {
                if (el.Tag == "_Color")
                {
                    if (el.Text != null)
                    {
                        if (value == null)
                        {
                            value = new Eyeline_data();
                            value.isLocal = isLocal;
                        }
                        value._Color = StringToColor(el.Text);
                    }
                }
                #region drawings节点解析
                else if (el.Tag == "drawing")
                {
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Eyeline_data();
                            value.isLocal = isLocal;
                        }
                        if (value.drawings == null)
                        {
                            value.drawings = new List<Eyeline_drawing>();
                        }
                        Eyeline_drawing drawing = new Eyeline_drawing();
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                if (_el.Text == null)
                                    continue;
                                if (_el.Tag == "_MainTex_id")
                                {
                                    drawing._MainTex_id = _el.Text;
                                }
                                if (_el.Tag == "_MainTex_texture")
                                {
                                    drawing._MainTex_texture = _el.Text.Replace("\\/", "/");
                                }
                                if (_el.Tag == "_MainTex_material")
                                {
                                    drawing._MainTex_material = _el.Text.Replace("\\/", "/");
                                }
                                if (_el.Tag == "_alpha_level")
                                {
                                    float tmp = -1f;
                                    float.TryParse(_el.Text, out tmp);
                                    drawing._alpha_level = tmp;
                                }
                            }
                        }
                        value.drawings.Add(drawing);
                    }
                }
                #endregion
            }
            #endregion
        }
        if (value != null)
        {
            value.Name = ____name;
            if (value.drawings == null || value.drawings.Count == 0)
            {
                value = null;
                if (callback != null)
                    callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
            }
            else
            {
                if (callback != null)
                    callback(false, false, "load_finished_makeup", "[美妆]解析结束");
                //成功解析的话就可以开启渲染
                MainManager.Instance.eyelineManager.data = value;
                // Started only after the data is stored, since Load works from
                // eyelineManager.data.
                StartCoroutine(MainManager.Instance.eyelineManager.Load(draw_index, load_callback, drawing_callback, 1));
            }
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// Builds Eyeshadow_data from two kinds of body children. A "colors" element holds one
    /// "material" entry per color option, each with _Color and _OpenSF. Each "drawing" element
    /// holds "material" children with the blend settings for each color. After parsing, every
    /// drawing must carry exactly one material per color option so the lists line up by index: two
    /// colors and a drawing with two materials pass, while a drawing with one material fails with
    /// the material error.
    /// </summary>
    void LoadMakeup_Eyeshadow(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        MainManager.Instance.eyeshadowManager.data = null;
        Eyeshadow_data value = null;
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            #region 根节点解析
            if (el != null)
            {
                #region colors节点解析
                // A second "colors" element appends to the same list instead of replacing it.
                if (el.Tag == "colors")
                {
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Eyeshadow_data();
                            value.isLocal = isLocal;
                        }
                        if (value.colors == null)
                        {
                            value.colors = new List<Eyeshadow_colors>();
                        }
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                // Only "material" children that have children of their own count
                                // as color options. Other children add nothing, which changes the
                                // count that the drawing check compares against.
                                if (_el.Tag == "material" && _el.Children != null && _el.Children.Count > 0)
                                {
                                    Eyeshadow_colors colors = new Eyeshadow_colors();
                                    for (int k = 0; k < _el.Children.Count; ++k)
                                    {
                                        SecurityElement __el = _el.Children[k] as SecurityElement;
                                        if (__el != null)
                                        {
                                            if (__el.Text == null)
                                                continue;
                                            if (__el.Tag == "_Color")
                                            {
                                                colors._Color = StringToColor(__el.Text);
                                            }
                                            else if (__el.Tag == "_OpenSF")
                                            {
                                                // A value that does not parse leaves _OpenSF at 0,
                                                // because TryParse writes 0 on failure.
                                                float.TryParse(__el.Text, out colors._OpenSF);
                                            }
                                        }
                                    }
                                    value.colors.Add(colors);
                                }
                            }
                        }
                    }
                }
                #endregion
                #region drawings节点解析
                else if (el.Tag == "drawing")
                {
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Eyeshadow_data();
                            value.isLocal = isLocal;
                        }
                        if (value.drawings == null)
                        {
                            value.drawings = new List<Eyeshadow_drawing>();
                        }
                        Eyeshadow_drawing drawing = new Eyeshadow_drawing();
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                // Unlike the eyebrow parser, text is checked per tag here.
                                // "material" children carry child elements rather than text, and a
                                // blanket skip of text-less children would drop them.
                                if (_el.Tag == "_MainTex_id" && _el.Text != null)
                                {
                                    drawing._MainTex_id = _el.Text;
                                }
                                else if (_el.Tag == "_MainTex_texture" && _el.Text != null)
                                {
                                    drawing._MainTex_texture = _el.Text.Replace("\\/", "/");
                                }
                                else if (_el.Tag == "_MainTex_material" && _el.Text != null)
                                {
                                    drawing._MainTex_material = _el.Text.Replace("\\/", "/");
                                }
                                else if (_el.Tag == "_Theshadowcombineurl" && _el.Text != null)
                                {
                                    drawing._Theshadowcombineurl = _el.Text.Replace("\\/", "/");
                                }
                                else if (_el.Tag == "_TheshadowGallerycombineurl" && _el.Text != null)
                                {
                                    drawing._TheshadowGallerycombineurl = _el.Text.Replace("\\/", "/");
                                }
                                else if (_el.Tag == "material")
                                {
                                    if (_el.Children != null && _el.Children.Count > 0)
                                    {
                                        Eyeshadow_material materia = new Eyeshadow_material();
                                        for (int k = 0; k < _el.Children.Count; ++k)
                                        {
                                            SecurityElement __el = _el.Children[k] as SecurityElement;
                                            if (__el != null)
                                            {
                                                if (__el.Text == null)
                                                    continue;
                                                if (__el.Tag == "_ColorAlpha")
                                                {
                                                    float.TryParse(__el.Text, out materia._ColorAlpha);
                                                }
                                                else if (__el.Tag == "alpha_level")
                                                {
                                                    float.TryParse(__el.Text, out materia.alpha_level);
                                                }
                                                else if (__el.Tag == "_OpenDJ")
                                                {
                                                    float.TryParse(__el.Text, out materia._OpenDJ);
                                                }
                                                else if (__el.Tag == "_SF")
                                                {
                                                    float.TryParse(__el.Text, out materia._SF);
                                                }
                                                else
                                                {

                                                }
                                            }
                                        }
                                        // Each material with children adds one entry, so its
                                        // position in attribute matches the color option at the
                                        // same position in colors.
                                        drawing.attribute.Add(materia);
                                    }
                                }
                                else
                                {
                                }
                            }
                        }
                        value.drawings.Add(drawing);
                    }
                }
                #endregion
            }
            #endregion
        }
        // All three must be present. A body with drawings but no colors element, or colors but no
        // drawings, fails with the data error instead of the body error.
        if (value != null && value.colors != null && value.drawings != null)
        {
            value.Name = ____name;

            bool hasProblem = false;
            // Both lists can exist yet be empty. A colors element whose children are none of them
            // "material" leaves colors empty and fails with the body error.
            if (value.colors.Count == 0 || value.drawings.Count == 0)
            {
                hasProblem = true;
                value = null;
                if (callback != null)
                    callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查body的结构");
            }
            else
            {
                // The first drawing whose material count differs from the color count stops the
                // check, and hasProblem then suppresses the success path below.
                for (int i = 0; i < value.drawings.Count; ++i)
                {
                    if (value.drawings[i].attribute.Count != value.colors.Count)
                    {
                        hasProblem = true;
                        value = null;
                        if (callback != null)
                            callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查material的结构");
                        break;
                    }
                }
            }
            if (!hasProblem)
            {
                if (callback != null)
                    callback(false, false, "load_finished_makeup", "[美妆]解析结束");
                //成功解析的话就可以开启渲染
                MainManager.Instance.eyeshadowManager.data = value;
                StartCoroutine(MainManager.Instance.eyeshadowManager.Load(draw_index, load_callback, drawing_callback, 1));
            }
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// Same parsing, validation and callback order as LoadMakeup_Eyebrow, filling Eyelash_data and
    /// eyelashManager. At least one drawing with children is required for success.
    /// </summary>
    void LoadMakeup_Eyelash(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        MainManager.Instance.eyelashManager.data = null;
        Eyelash_data value = null;
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            #region 根节点解析
            if (el != null)
            {
                if (el.Tag == "_Color")
                {
                    if (el.Text != null)
                    {
                        if (value == null)
                        {
                            value = new Eyelash_data();
                            value.isLocal = isLocal;
                        }
                        value._Color = StringToColor(el.Text);
                    }
                }
                #region drawings节点解析
                else if (el.Tag == "drawing")
                {
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Eyelash_data();
                            value.isLocal = isLocal;
                        }
                        if (value.drawings == null)
                        {
                            value.drawings = new List<Eyelash_drawing>();
                        }
                        Eyelash_drawing drawing = new Eyelash_drawing();
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                if (_el.Text == null)
                                    continue;
                                if (_el.Tag == "_MainTex_id")
                                {
                                    drawing._MainTex_id = _el.Text;
                                }
                                if (_el.Tag == "_MainTex_texture")
                                {
                                    drawing._MainTex_texture = _el.Text.Replace("\\/", "/");
                                }
                                if (_el.Tag == "_MainTex_material")
                                {
                                    drawing._MainTex_material = _el.Text.Replace("\\/", "/");
                                }
                                if (_el.Tag == "_alpha_level")
                                {
                                    float tmp = -1f;
                                    float.TryParse(_el.Text, out tmp);
                                    drawing._alpha_level = tmp;
                                }
                            }
                        }
                        value.drawings.Add(drawing);
                    }
                }
                else
                {
                }
                #endregion
            }
            #endregion
        }
        if (value != null)
        {
            value.Name = ____name;
            if (value.drawings == null || value.drawings.Count == 0)
            {
                value = null;
                if (callback != null)
                    callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
            }
            else
            {
                if (callback != null)
                    callback(false, false, "load_finished_makeup", "[美妆]解析结束");
                //成功解析的话就可以开启渲染
                MainManager.Instance.eyelashManager.data = value;
                // As with the other categories, Load runs on this component with the fixed last
                // argument 1.
                StartCoroutine(MainManager.Instance.eyelashManager.Load(draw_index, load_callback, drawing_callback, 1));
            }
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// Same parsing, validation and callback order as LoadMakeup_Eyebrow, filling Blush_data and
    /// blushManager. At least one drawing with children is required for success.
    /// </summary>
    void LoadMakeup_Blush(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        MainManager.Instance.blushManager.data = null;
        Blush_data value = null;
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            #region 根节点解析
            if (el != null)
            {
                if (el.Tag == "_Color")
                {
                    if (el.Text != null)
                    {
                        if (value == null)
                        {
                            value = new Blush_data();
                            value.isLocal = isLocal;
                        }
                        value._Color = StringToColor(el.Text);
                    }
                }
                #region drawings节点解析
                else if (el.Tag == "drawing")
                {
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Blush_data();
                            value.isLocal = isLocal;
                        }
                        if (value.drawings == null)
                        {
                            value.drawings = new List<Blush_drawing>();
                        }
                        Blush_drawing drawing = new Blush_drawing();
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                if (_el.Text == null)
                                    continue;
                                if (_el.Tag == "_MainTex_id")
                                {
                                    drawing._MainTex_id = _el.Text;
                                }
                                if (_el.Tag == "_MainTex_texture")
                                {
                                    drawing._MainTex_texture = _el.Text.Replace("\\/", "/");
                                }
                                if (_el.Tag == "_MainTex_material")
                                {
                                    drawing._MainTex_material = _el.Text.Replace("\\/", "/");
                                }
                                if (_el.Tag == "_alpha_level")
                                {
                                    float tmp = -1f;
                                    float.TryParse(_el.Text, out tmp);
                                    drawing._alpha_level = tmp;
                                }
                            }
                        }
                        value.drawings.Add(drawing);
                    }
                }
                else
                {
                }
                #endregion
            }
            #endregion
        }
        if (value != null)
        {
            value.Name = ____name;
            if (value.drawings == null || value.drawings.Count == 0)
            {
                value = null;
                if (callback != null)
                    callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
            }
            else
            {
                if (callback != null)
                    callback(false, false, "load_finished_makeup", "[美妆]解析结束");
                //成功解析的话就可以开启渲染
                MainManager.Instance.blushManager.data = value;
                // Load starts only after blushManager.data is set, since it works from that data.
                StartCoroutine(MainManager.Instance.blushManager.Load(draw_index, load_callback, drawing_callback, 1));
            }
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// Builds Mouth_data from the first "material" element of the body, reading texture, color and
    /// gloss settings. Unlike the drawing-based parsers there is no content check, so any material
    /// with at least one child succeeds. The result is stored with mouth_type Normal, which
    /// separates it from special lip makeup on the same manager.
    /// </summary>
    void LoadMakeup_Mouth(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        MainManager.Instance.mouthManager.data = null;
        Mouth_data value = null;
        #region 根节点解析
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            if (el != null)
            {
                if (el.Tag == "material")
                {
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Mouth_data();
                            value.isLocal = isLocal;
                        }
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                if (_el.Text != null)
                                {
                                    if (_el.Tag == "_TEX")
                                    {
                                        // Unescaped like the other paths. An empty or missing _TEX
                                        // triggers the _NoTex default below.
                                        value._TEX = _el.Text.Replace("\\/", "/");
                                    }
                                    else if (_el.Tag == "_NoTex")
                                    {
                                        float.TryParse(_el.Text, out value._NoTex);
                                    }
                                    else if (_el.Tag == "_Color")
                                    {
                                        value._Color = StringToColor(_el.Text);
                                    }
                                    else if (_el.Tag == "_Glo_id")
                                    {
                                        value._Glo_id = _el.Text;
                                    }
                                    else if (_el.Tag == "_Glo_texture")
                                    {
                                        value._Glo_texture = _el.Text.Replace("\\/", "/");
                                    }
                                    else if (_el.Tag == "_Glo_material")
                                    {
                                        value._Glo_material = _el.Text.Replace("\\/", "/");
                                    }
                                    else if (_el.Tag == "_GloLight")
                                    {
                                        float.TryParse(_el.Text, out value._GloLight);
                                    }
                                    else
                                    {

                                    }
                                }
                                else
                                {
                                }
                                //验证
                                if (string.IsNullOrEmpty(value._TEX) || value._TEX.Trim() == string.Empty)
                                {
                                    // While _TEX is still empty after a child is read, _NoTex is
                                    // forced to 1. A material with no _TEX therefore ends with
                                    // _NoTex at 1: children _Color and _NoTex=0 still leave it at
                                    // 1.
                                    value._NoTex = 1f;
                                }
                            }
                        }
                    }
                    // The loop stops at the first "material" element whether or not it produced
                    // data. An empty first material therefore fails even if a later one is filled.
                    break;
                }
            }
        }
        #endregion
        if (value != null)
        {
            value.Name = ____name;
            if (callback != null)
                callback(false, false, "load_finished_makeup", "[美妆]解析结束");
            //成功解析的话就可以开启渲染
            MainManager.Instance.mouthManager.data = value;
            // Set after the data is stored, because the assignment goes to the stored object. The
            // special lip parser sets SpecialLipMakeup the same way.
            MainManager.Instance.mouthManager.data.mouth_type = MouthType.Normal;
            StartCoroutine(MainManager.Instance.mouthManager.Load(draw_index, load_callback, drawing_callback, 1));
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// Builds Contactlenses_data from the first "material" element. _MainTex gives the texture path
    /// with slashes unescaped, and _V gives a float that becomes 0 when it does not parse. Other
    /// tags are ignored, and as with the mouth parser, any material with children succeeds.
    /// </summary>
    void LoadMakeup_Contactlenses(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        MainManager.Instance.contactlensesManager.data = null;
        Contactlenses_data value = null;
        #region 根节点解析
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            if (el != null)
            {
                if (el.Tag == "material")
                {
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Contactlenses_data();
                            value.isLocal = isLocal;
                        }
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                if (_el.Text != null)
                                {
                                    if (_el.Tag == "_MainTex")
                                    {
                                        value._MainTex = _el.Text.Replace("\\/", "/");
                                    }
                                    if (_el.Tag == "_V")
                                    {
                                        float.TryParse(_el.Text, out value._V);
                                    }
                                }
                            }
                        }
                    }
                    // Only the first "material" element is considered, even if it was empty.
                    break;
                }
            }
        }
        #endregion
        if (value != null)
        {
            value.Name = ____name;
            if (callback != null)
                callback(false, false, "load_finished_makeup", "[美妆]解析结束");
            //成功解析的话就可以开启渲染
            MainManager.Instance.contactlensesManager.data = value;
            StartCoroutine(MainManager.Instance.contactlensesManager.Load(draw_index, load_callback, drawing_callback, 1));
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// Uses the same first-material rule as LoadMakeup_Mouth but also reads a second color,
    /// _Color2, and applies no _NoTex default. The result goes to mouthManager with mouth_type
    /// SpecialLipMakeup and replaces any plain lipstick.
    /// </summary>
    void LoadMakeup_SpecialLipMakeup(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        // Clearing mouthManager.data also drops any plain lipstick data before parsing starts.
        MainManager.Instance.mouthManager.data = null;
        Mouth_data value = null;
        #region 根节点解析
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            if (el != null)
            {
                if (el.Tag == "material")
                {
                    if (el.Children != null && el.Children.Count > 0)
                    {
                        if (value == null)
                        {
                            value = new Mouth_data();
                            value.isLocal = isLocal;
                        }
                        for (int j = 0; j < el.Children.Count; ++j)
                        {
                            SecurityElement _el = el.Children[j] as SecurityElement;
                            if (_el != null)
                            {
                                if (_el.Text != null)
                                {
                                    if (_el.Tag == "_TEX")
                                    {
                                        value._TEX = _el.Text.Replace("\\/", "/");
                                    }
                                    else if (_el.Tag == "_Color")
                                    {
                                        value._Color = StringToColor(_el.Text);
                                    }
                                    else if (_el.Tag == "_Color2")
                                    {
                                        value._Color2 = StringToColor(_el.Text);
                                    }
                                    else if (_el.Tag == "_Glo_id")
                                    {
                                        value._Glo_id = _el.Text;
                                    }
                                    else if (_el.Tag == "_Glo_texture")
                                    {
                                        value._Glo_texture = _el.Text.Replace("\\/", "/");
                                    }
                                    else if (_el.Tag == "_Glo_material")
                                    {
                                        value._Glo_material = _el.Text.Replace("\\/", "/");
                                    }
                                    else if (_el.Tag == "_GloLight")
                                    {
                                        float.TryParse(_el.Text, out value._GloLight);
                                    }
                                    else
                                    {
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
        #endregion
        if (value != null)
        {
            value.Name = ____name;
            if (callback != null)
                callback(false, false, "load_finished_makeup", "[美妆]解析结束");
            //成功解析的话就可以开启渲染
            MainManager.Instance.mouthManager.data = value;
            MainManager.Instance.mouthManager.data.mouth_type = MouthType.SpecialLipMakeup;
            StartCoroutine(MainManager.Instance.mouthManager.Load(draw_index, load_callback, drawing_callback, 1));
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// Builds Powdery_data from _Color elements only; the last one wins, and any other body child
    /// is ignored. A body without a _Color element that has text fails with the data error.
    /// </summary>
    void LoadMakeup_Powdery(string ____name, bool isLocal, SecurityElement body, int draw_index, System.Action<bool, bool, string, string> callback, bool load_callback, bool drawing_callback)
    {
        MainManager.Instance.powderyManager.data = null;
        Powdery_data value = null;
        for (int i = 0; i < body.Children.Count; ++i)
        {
            SecurityElement el = body.Children[i] as SecurityElement;
            if (el != null)
            {
                if (el.Tag == "_Color")
                {
                    if (el.Text != null)
                    {
                        if (value == null)
                        {
                            value = new Powdery_data();
                            value.isLocal = isLocal;
                        }
                        value._Color = StringToColor(el.Text);
                    }
                }
                else
                {
                }
            }
        }
        if (value != null)
        {
            value.Name = ____name;
            if (callback != null)
                callback(false, false, "load_finished_makeup", "[美妆]解析结束");
            //成功解析的话就可以开启渲染
            MainManager.Instance.powderyManager.data = value;
            StartCoroutine(MainManager.Instance.powderyManager.Load(draw_index, load_callback, drawing_callback, 1));
        }
        else
        {
            if (callback != null)
                callback(true, true, "load_error_makeup", "[美妆]xml格式有问题,请检查data的结构");
        }
    }
    /// <summary>
    /// 将字符串转换为RGBA类型的颜色
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    Color StringToColor(string str)
    {
        // Starts from Color.clear (0,0,0,0), so any part that fails to parse stays 0. "RGBA(1.000,
        // 0.500, 0.000, 0.800)" loses "RGBA" and the parentheses, splits into four parts and gives
        // (1, 0.5, 0, 0.8). A three-part string keeps alpha at 0, and any other part count returns
        // Color.clear unchanged.
        Color col = Color.clear;
        // float.TryParse accepts the leading space left after splitting on commas, so " 0.500"
        // parses as 0.5.
        string[] arr = str.Replace("RGBA", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
        if (arr.Length == 4)
        {
            float R = col.r;
            float G = col.g;
            float B = col.b;
            float A = col.a;

            if (float.TryParse(arr[0], out R))
            {
                col.r = R;
            }
            if (float.TryParse(arr[1], out G))
            {
                col.g = G;
            }
            if (float.TryParse(arr[2], out B))
            {
                col.b = B;
            }
            if (float.TryParse(arr[3], out A))
            {
                col.a = A;
            }
        }
        else if (arr.Length == 3)
        {
            float R = col.r;
            float G = col.g;
            float B = col.b;

            if (float.TryParse(arr[0], out R))
            {
                col.r = R;
            }
            if (float.TryParse(arr[1], out G))
            {
                col.g = G;
            }
            if (float.TryParse(arr[2], out B))
            {
                col.b = B;
            }
        }
        else
        {

        }
        return col;
    }
    /// <summary>
    /// 撤销化妆
    /// </summary>
    public void clearOverallMakeup()
    {
        // Revokes every category manager in turn. mouthManager also covers special lip makeup, so
        // all nine categories that LoadMakeup accepts are cleared.
        MainManager.Instance.eyebrowManager.Revoke();
        MainManager.Instance.eyelineManager.Revoke();
        MainManager.Instance.eyeshadowManager.Revoke();
        MainManager.Instance.eyelashManager.Revoke();
        MainManager.Instance.blushManager.Revoke();
        MainManager.Instance.mouthManager.Revoke();
        MainManager.Instance.contactlensesManager.Revoke();
        MainManager.Instance.powderyManager.Revoke();
    }
    #endregion
    #endregion

    /// <summary>
    /// Reads touches every physics step. Two to four fingers pinch to scale TryModel_1 in
    /// whole-unit steps, and exactly one finger dragged over a collider nudges it in small local
    /// steps within a fixed box. Lifting all fingers resets the drag state. Independently of
    /// InputSupported, holding five fingers for more than three seconds toggles the native makeup
    /// setting.
    /// </summary>
    void FixedUpdate()
    {
        if (InputSupported)
        {
            //单指点击时记录位置
            if (Input.touchCount > 0 && Input.touchCount < 5)
            {
                // By default Unity mirrors the first touch into Input.mousePosition, so this
                // records where finger 0 went down.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    InputStartup = true;
                    OnGetBeginVector = Input.mousePosition;
                    moveVector = OnGetBeginVector;
                }
            }

            //缩放试戴模型
            if (enableSize && InputStartup && Input.touchCount >= 2 && Input.touchCount < 5)
            {
                // Both the scale check and the baseline refresh need finger 0 to be moving. A step
                // in which only the second finger moves changes nothing and keeps the old
                // baseline.
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    //计算屏幕缩放
                    Touch t1 = Input.GetTouch(0);
                    Touch t2 = Input.GetTouch(1);
                    // When the second finger has just landed there is no previous spacing yet, so
                    // the baseline is stored and the method returns. This skips the drag, reset
                    // and five-finger code for that step.
                    if (t2.phase == TouchPhase.Began)
                    {
                        oldTouchVector1 = t1.position;
                        oldTouchVector2 = t2.position;
                        return;
                    }
                    else
                    {
                        float oldDistance = Vector2.Distance(oldTouchVector1, oldTouchVector2);
                        float newDistance = Vector2.Distance(t1.position, t2.position);
                        // Only a change of 12 pixels or more within one step counts. Spacing that
                        // goes from 100 to 115 (offset 15) grows the model by one unit per axis,
                        // while 100 to 90 (offset -10) does nothing. Because the baseline is
                        // refreshed every step, a slow pinch that never moves 12 pixels between
                        // two steps never scales.
                        float offset = newDistance - oldDistance;
                        float changeLimit = 12f;//变化值达到该阈值才起作用
                        if (offset >= changeLimit)
                        {
                            // The model named "Meitong" is never scaled or moved by this method.
                            if (TryModel_1 != null && TryModel_1.name != "Meitong")
                            {
                                DataStorageForModel dataStorage = TryModel_1.GetComponent<DataStorageForModel>();
                                // Scaling is bounded by the model's stored size: scale x must stay
                                // below dataStorage.modelVector.x + 20. With modelVector.x at 100,
                                // growth stops once x reaches 120, and shrinking below stops at
                                // 80. The lookup expects the DataStorageForModel that
                                // doLoadTryGlasses adds.
                                if (TryModel_1.transform.localScale.x < dataStorage.modelVector.x + 20)
                                {
                                    TryModel_1.transform.localScale += Vector3.one;
                                }
                            }
                        }
                        else if (offset <= changeLimit * (-1))
                        {
                            if (TryModel_1 != null && TryModel_1.name != "Meitong")
                            {
                                DataStorageForModel dataStorage = TryModel_1.GetComponent<DataStorageForModel>();
                                if (TryModel_1.transform.localScale.x > dataStorage.modelVector.x - 20)
                                {
                                    TryModel_1.transform.localScale -= Vector3.one;
                                }
                            }
                        }
                        oldTouchVector1 = t1.position;
                        oldTouchVector2 = t2.position;
                    }
                }
            }
            // Dragging needs exactly one finger, so a drag stops acting as soon as a second finger
            // lands.
            if (enableMove && Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    // The drag acts only while the ray from the finger's current position hits
                    // some collider within 180 units. Trigger colliders, such as those added by
                    // reqLoadMaterialForGlasses, count by default, and which object was hit is not
                    // checked.
                    moveVector = Input.mousePosition;
                    //1.射线检测眼镜模型
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 180f) && hit.collider != null) //防止列表为空，射线打不到任何模型而报错，所以通过变量hit来判断
                    {
                        //2.平移模型
                        if (TryModel_1 != null && TryModel_1.name != "Meitong")
                        {
                            // The finger must be at least 32 pixels from where it went down.
                            // Because the origin stays fixed for the whole touch, every further
                            // moved step past that point shifts the model again, so a long drag
                            // keeps it travelling until it reaches a limit.
                            if (Vector3.Distance(moveVector, OnGetBeginVector) >= 32)
                            {
                                // The larger of the horizontal and vertical offsets picks the
                                // axis, and a tie goes horizontal. A start of (500,400) and a
                                // current position of (450,410) give 50 against 10, so the model
                                // moves on x.
                                if (Mathf.Abs(moveVector.x - OnGetBeginVector.x) >= Mathf.Abs(moveVector.y - OnGetBeginVector.y))//水平位移
                                {
                                    if (moveVector.x < OnGetBeginVector.x)
                                    {
                                        // A finger left of its start increases local x by 0.0001
                                        // per step, and one to the right decreases it. Each move
                                        // happens only while x is inside ±0.018, so the model
                                        // travels at most 180 steps from the centre.
                                        if (TryModel_1.transform.localPosition.x < 0.018f)
                                        {
                                            TryModel_1.transform.localPosition += new Vector3(0.0001f, 0, 0);
                                            //试戴模型向左移动
                                        }
                                    }//向左
                                    else if (moveVector.x > OnGetBeginVector.x)
                                    {
                                        if (TryModel_1.transform.localPosition.x > -0.018f)
                                        {
                                            TryModel_1.transform.localPosition += new Vector3(-0.0001f, 0, 0);
                                            //试戴模型向右移动
                                        }
                                    }//向右
                                    else
                                    {
                                        //没有位移
                                    }
                                }
                                else//垂直位移
                                {
                                    // A finger below its start lowers local y by 0.0001 per step,
                                    // down to -0.018. A finger above it raises y, up to 0.018.
                                    if (moveVector.y < OnGetBeginVector.y)
                                    {
                                        if (TryModel_1.transform.localPosition.y > -0.018f)
                                        {
                                            TryModel_1.transform.localPosition += new Vector3(0, -0.0001f, 0);
                                            //试戴模型向下移动
                                        }
                                    }//向下
                                    else if (moveVector.y > OnGetBeginVector.y)
                                    {
                                        if (TryModel_1.transform.localPosition.y < 0.018f)
                                        {
                                            TryModel_1.transform.localPosition += new Vector3(0, 0.0001f, 0);
                                            //试戴模型向上移动
                                        }
                                    }//向上
                                    else
                                    {
                                        //没有位移
                                    }
                                }
                            }
                        }

                    }
                }
            }

            //无触摸时重置
            if (Input.touchCount == 0)
            {
                // With no fingers down, both drag vectors return to OnGetEndVector, which is zero,
                // and the pinch branch stays locked until the next touch begins.
                InputStartup = false;
                OnGetBeginVector = OnGetEndVector;
                moveVector = OnGetEndVector;
            }
        }
        //-------------------------------测试部分
        if (Input.touchCount == 0)
        {
            // Lifting all fingers re-arms the five-finger timer. Dropping from five fingers to
            // fewer without lifting all of them keeps the old start time.
            if (touchCountTime != -1f)
            {
                touchCountTime = -1f;
            }
        }
        else if (Input.touchCount == 5)
        {
            if (touchCountTime == -1f)
            {
                // The first step with five fingers stores the start time and arms the toggle.
                touchCountTime = Time.realtimeSinceStartup;
                touchCountBool = true;
            }
            else
            {
                if (touchCountBool)
                {
                    // Time.realtimeSinceStartup ignores Time.timeScale, so the three-second hold
                    // also works while game time is paused.
                    if (Time.realtimeSinceStartup - touchCountTime > 3f)
                    {
                        touchCountBool = false;
                        // Each qualifying hold flips the native setting from its current value, so
                        // two successive holds restore the original state.
                        if (!MainManager.Instance.Unity2Native.makeup_setting)
                        {
                            MainManager.Instance.Unity2Native.MakeupSetting("true");
                        }
                        else
                        {
                            MainManager.Instance.Unity2Native.MakeupSetting("false");
                        }
                    }
                }
            }
        }
        //--------------------------------end
    }

    #region Load file LoadFromCacheOrDownload OR WWW

    /// <summary>
    /// 请求加载图片,失败返回null.
    /// </summary>
    /// <param name="url">HTTP URP.</param>
    /// <param name="callback">Callback.</param>
    public void LoadImage(string url, System.Action<Texture2D> callback)
    {
        // Runs the download as an MEC coroutine. callback receives the texture, or null when the
        // request reports an error.
        MEC.Timing.RunCoroutine(LoadImage_IEnumerator(url, callback));
    }
    IEnumerator<float> LoadImage_IEnumerator(string url, System.Action<Texture2D> callback)
    {
        WWW www = new WWW(url);
        yield return MEC.Timing.WaitUntilDone(www);
        if (www.isDone)
        {
            if (www.error == null)
            {
                if (callback != null)
                    callback(www.texture);
            }
            else
            {
                if (callback != null)
                    callback(null);
            }
            www.Dispose();
        }
    }

    #endregion

    #region Load Bundle FromLoadFromCacheOrDownload OR WWW
    /// <summary>
    /// 清理试戴眼镜模型
    /// </summary>
    public void clearTryModel()
    {
        // Destroys the current model and every child of the parent that carries
        // DataStorageForModel, including models that never became TryModel_1. Object.Destroy takes
        // effect at the end of the frame, so these objects still exist for the rest of this frame.
        if (TryModel_1 != null)
        {
            Object.Destroy(TryModel_1);
        }
        TryModel_1 = null;
        if (TryModel_1_parent != null)
        {
            DataStorageForModel[] modelArr = TryModel_1_parent.GetComponentsInChildren<DataStorageForModel>();
            if (modelArr != null && modelArr.Length > 0)
            {
                for (int i = 0; i < modelArr.Length; i++)
                {
                    Object.Destroy(modelArr[i].gameObject);
                }
            }
        }
        // Starts an asynchronous unload of assets that nothing references any more.
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// T台试戴眼镜
    /// </summary>
    /// <param name="url">URL 必须是带http：//的路径</param>
    /// <param name="version">缓存版本号</param>
    /// <param name="callback">回掉的结果</param>
    /// <param name="timeout">超时时间 默认30秒</param>
    /// <returns></returns>
    public void reqTryGlasses(string url, int version, string materialName = null, System.Action<ModelLoadedStateManager, string> callback = null, int timeout = 30)
    {
        // The previous model is cleared before url is checked, so even a call with an empty url
        // removes whatever was being tried on.
        clearTryModel();
        if (url == null || url.Trim() == string.Empty)
        {
            if (callback != null)
                callback(ModelLoadedStateManager.LoadError, "参数为空");
            return;
        }

        bool LoadFromCache = false;
        // Any url starting with "http", including https, goes through Unity's versioned cache,
        // while other schemes are read directly. A cached load that fails is retried once as a
        // direct read inside doLoadTryGlasses.
        if (url.StartsWith("http"))
        {
            LoadFromCache = true;
        }
        StartCoroutine(doLoadTryGlasses(url, version, materialName, callback, LoadFromCache, timeout));
    }
    /// <summary>
    /// Coroutine that fetches the outer bundle, takes its TextAsset and XOR-decodes it into an
    /// inner bundle. The inner bundle's GameObject, TextAsset and textures become the try-on model.
    /// Its JSON text is parsed into DataStorageForModel material sets, one set is applied, and only
    /// then does TryModel_1 point at the new model. A cached load that fails is retried once with
    /// LoadFromCache false, which reads url directly and cannot retry again.
    /// </summary>
    IEnumerator doLoadTryGlasses(string url, int version, string materialName, System.Action<ModelLoadedStateManager, string> callback, bool LoadFromCache = true, int timeout = 30)
    {
        WWW modelWWW = null;
        //加载服务器文件或者本地缓存
        if (LoadFromCache)
        {
            // LoadFromCacheOrDownload must not be called before the cache system is ready, so the
            // coroutine yields frame by frame until it is.
            while (!Caching.ready)
            {
                yield return null;
            }
            // The version number is part of the cache identity. The same url with a different
            // version downloads again instead of reusing the cached bundle.
            modelWWW = WWW.LoadFromCacheOrDownload(url, version);
        }
        else
        {
            modelWWW = new WWW(url);
        }
        // Registers a timeout of timeout seconds (30 by default) through UnityAI_WWW.Timeout, with
        // a lambda that reports LoadTimeout through callback when invoked. The code below proceeds
        // only when UnityAI_WWW.GetState returns false for this request.
        WWW_timeout www_timeout = UnityAI_WWW.Timeout(modelWWW, this, timeout, () =>
        {
            if (callback != null)
                callback(ModelLoadedStateManager.LoadTimeout, "加载超时");
            return;
        });
        // Yielding the request resumes the coroutine once the request has finished.
        yield return modelWWW;

        if (!UnityAI_WWW.GetState(modelWWW, this, www_timeout))
        {
            if (modelWWW.isDone && modelWWW.error == null)
            {
                // The outer bundle is expected to hold the encoded inner bundle as a TextAsset. A
                // request that yields no bundle ends with LoadNull.
                AssetBundle modelAssetBundle = modelWWW.assetBundle;
                if (modelAssetBundle == null)
                {
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadNull, "加载失败");

                    modelWWW.Dispose();
                    yield break;
                }
                Object[] objAllAsset = modelAssetBundle.LoadAllAssets();
                // Unload(false) releases the bundle but keeps the assets already loaded, so
                // objAllAsset stays usable below.
                modelAssetBundle.Unload(false);
                modelAssetBundle = null;
                if (objAllAsset == null)
                {
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadNull, "加载失败");

                    modelWWW.Dispose();
                    yield break;
                }

                TextAsset objTextAsset = null;
                // When the outer bundle holds several TextAssets, the last one in load order is
                // taken.
                for (int i = 0; i < objAllAsset.Length; i++)
                {
                    if ((objAllAsset[i] as TextAsset))
                        objTextAsset = objAllAsset[i] as TextAsset;
                }

                if (objTextAsset == null)
                {
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadNull, "加载失败");

                    modelWWW.Dispose();
                    yield break;
                }

                byte[] byteData = objTextAsset.bytes;
                // The TextAsset's raw bytes are XOR-decoded with the same repeating key used to
                // encode them. The result is the inner bundle, which is then loaded from memory
                // asynchronously.
                byte[] decryptedData = Decryption(byteData);
                AssetBundleCreateRequest abcr = AssetBundle.LoadFromMemoryAsync(decryptedData);
                yield return abcr;

                if (abcr == null)
                {
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadNull, "加载失败");

                    modelWWW.Dispose();
                    yield break;
                }
                // A null inner bundle after a cached load triggers one retry that reads url
                // directly, bypassing the cache. A direct load that fails this way reports
                // LoadNull.
                if (abcr.assetBundle == null)
                {
                    abcr = null;
                    //清除缓存
                    Resources.UnloadUnusedAssets();
                    //这里是指针对于iPhone的缓存机制引发的问题收到的，得到的解决的方案。是不明白但是验证有效的方案。
                    if (LoadFromCache)
                    {
                        StartCoroutine(doLoadTryGlasses(url, version, materialName, callback, false, timeout));
                    }
                    else
                    {
                        if (callback != null)
                            callback(ModelLoadedStateManager.LoadNull, "加载失败");
                    }
                    modelWWW.Dispose();
                    yield break;
                }

                // As with the outer bundle, Unload(false) keeps the loaded assets alive after the
                // inner bundle is released.
                Object[] objAssetBundle = abcr.assetBundle.LoadAllAssets();
                abcr.assetBundle.Unload(false);
                abcr = null;
                Resources.UnloadUnusedAssets();

                if (objAssetBundle == null)
                {
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadNull, "加载失败");

                    modelWWW.Dispose();
                    yield break;
                }

                GameObject modelAsset = null;
                TextAsset jsonAsset = null;
                List<Texture> glassesMaterialTextureArray = new List<Texture>();
                // Sorts the inner assets by type. The last GameObject becomes the model and the
                // last TextAsset the JSON description. Every Texture, cube maps included, is kept
                // so materials can find their maps by name later. A bundle without a model or JSON
                // ends with LoadIncomplete.
                for (int i = 0; i < objAssetBundle.Length; i++)
                {
                    if ((objAssetBundle[i] as GameObject))
                    {
                        modelAsset = objAssetBundle[i] as GameObject;
                    }
                    else if ((objAssetBundle[i] as TextAsset))
                    {
                        jsonAsset = objAssetBundle[i] as TextAsset;
                    }
                    else if ((objAssetBundle[i] as Texture))
                    {
                        glassesMaterialTextureArray.Add(objAssetBundle[i] as Texture);
                    }
                }

                if (modelAsset == null || jsonAsset == null)
                {
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadIncomplete, "加载失败");
                    modelWWW.Dispose();
                    yield break;
                }

                // Removes models left under the parent since reqTryGlasses cleared it, including
                // models placed by other loads that finished in the meantime.
                DataStorageForModel[] TryModel_1_parent_modelArr = TryModel_1_parent.GetComponentsInChildren<DataStorageForModel>();
                if (TryModel_1_parent_modelArr != null && TryModel_1_parent_modelArr.Length > 0)
                {
                    for (int i = 0; i < TryModel_1_parent_modelArr.Length; i++)
                    {
                        Object.Destroy(TryModel_1_parent_modelArr[i].gameObject);
                    }
                }

                GameObject objModel1 = Instantiate(modelAsset);
                objModel1.transform.parent = TryModel_1_parent;
                objModel1.transform.localPosition = Vector3.zero;
                objModel1.transform.localRotation = Quaternion.identity;
                // Scale 100 per axis is the starting size that the pinch code then grows and
                // shrinks in steps of one.
                objModel1.transform.localScale = new Vector3(100f, 100f, 100f);

                // GetComponentsInChildren includes the model root itself, and the name check
                // ignores case, so any part named occluder_mask, the root included, gets the mask
                // material.
                Transform[] objModel1TransformArr = objModel1.transform.GetComponentsInChildren<Transform>();
                if (objModel1TransformArr != null)
                {
                    for (int i = 0; i < objModel1TransformArr.Length; i++)
                    {
                        if (objModel1TransformArr[i].name.ToLower() == "occluder_mask" && OccluderMask != null)
                        {
                            objModel1TransformArr[i].GetComponent<MeshRenderer>().material = OccluderMask;
                        }
                    }
                }

                // The component added here is what clearTryModel, doLoadTryGlasses and the pinch
                // code use to find and size try-on models.
                DataStorageForModel dataStorage = objModel1.AddComponent<DataStorageForModel>();
                dataStorage.glassesMaterialTextureArray = glassesMaterialTextureArray;
                string jsonData = jsonAsset.text;
                // The JSON text is a '|'-separated list. The first segment is an object whose
                // "glassesName" becomes the model ID and GameObject name, and each further segment
                // describes one material set. Text with three segments therefore yields two
                // material sets, indexed 0 and 1.
                string[] jsonArray = jsonData.Split('|');
                JsonData glassesJsonData = JsonMapper.ToObject(jsonArray[0]);
                dataStorage.modelID = (string)glassesJsonData["glassesName"];
                objModel1.name = dataStorage.modelID;

                // Text without '|' gives an array of length 0 and no material set, which ends in
                // LoadError below.
                JsonData[] materialJsonData = new JsonData[jsonArray.Length - 1];
                for (int i = 1; i < jsonArray.Length; i++)
                {
                    materialJsonData[i - 1] = JsonMapper.ToObject(jsonArray[i]);
                }

                for (int materialCount = 0; materialCount < materialJsonData.Length; materialCount++)
                {
                    MaterialManager materialManager = new MaterialManager();
                    materialManager.materialIndex = materialCount;
                    // Each set stores its position as materialIndex. reqLoadMaterialForGlasses
                    // copies that index into dataStorage.materialIndex when the set is chosen.
                    materialManager.materialName = (string)materialJsonData[materialCount]["materialName"];
                    materialManager.glassesData = new List<glassesMonomer>();

                    JsonData materialArrayJson = materialJsonData[materialCount]["materialArray"];
                    for (int i = 0; i < materialArrayJson.Count; i++)
                    {
                        glassesMonomer glassesMonomerData = new glassesMonomer();

                        // Each materialArray entry is an object with a single key wrapped in
                        // percent signs, and splitting its JSON text on '%' takes the name between
                        // the first two. {"%Lens_L%":[...]} splits into {" , Lens_L and the rest,
                        // so target is Lens_L and the lookup key is rebuilt as %Lens_L%. The name
                        // must therefore not contain '%'.
                        string materialArrayData = materialArrayJson[i].ToJson();
                        string[] materialArrayArray = materialArrayData.Split('%');
                        JsonData materialObj = JsonMapper.ToObject(materialArrayData);

                        JsonData materialObjDescribe = materialObj["%" + materialArrayArray[1] + "%"];
                        glassesMonomerData.target = materialArrayArray[1];
                        // Only the first object in the key's array is read. LitJson's explicit
                        // (double) cast throws unless the value was written as a floating-point
                        // number, so numeric fields need a decimal point, such as 1.0 rather than
                        // 1.
                        string shader = (string)materialObjDescribe[0]["Shader"];
                        glassesMonomerData.materiaData.GetShader = shader;
                        // The two lens shaders store their own property sets. Every other shader
                        // name, unknown ones included, takes the standard-style branch and must
                        // carry all of its fields.
                        if (shader.Equals("Sydania/len"))
                        {
                            string _Albedo_Color = (string)materialObjDescribe[0]["_Albedo_Color"];
                            glassesMonomerData.materiaData.GetAlbedo_Color = _Albedo_Color;

                            double _Opacty = (double)materialObjDescribe[0]["_Opacty"];
                            glassesMonomerData.materiaData.Get_Opacty = _Opacty;

                            double _Gloss = (double)materialObjDescribe[0]["_Gloss"];
                            glassesMonomerData.materiaData.Get_Gloss = _Gloss;

                            double _Cutoff = (double)materialObjDescribe[0]["_Cutoff"];
                            glassesMonomerData.materiaData.Get_Cutoff = _Cutoff;

                            double _Metallic = (double)materialObjDescribe[0]["_Metallic"];
                            glassesMonomerData.materiaData.GetMetallic = _Metallic;

                            string _Cube = (string)materialObjDescribe[0]["_Cube"];
                            glassesMonomerData.materiaData.Get_Cube = _Cube;
                        }
                        else if (shader.Equals("Sydania/sunglasslen"))
                        {
                            string materialColor = (string)materialObjDescribe[0]["_Color"];
                            glassesMonomerData.materiaData.GetColor = materialColor;
                            string materialMainTex = (string)materialObjDescribe[0]["_MainTex"];
                            glassesMonomerData.materiaData.GetMainTex = materialMainTex;
                            string materialColor_b = (string)materialObjDescribe[0]["_Color_b"];
                            glassesMonomerData.materiaData.GetColor_b = materialColor_b;
                            string materialMainTex_b = (string)materialObjDescribe[0]["_MainTex_b"];
                            glassesMonomerData.materiaData.GetMainTex_b = materialMainTex_b;
                            double materialMetallic = (double)materialObjDescribe[0]["_Metallic"];
                            glassesMonomerData.materiaData.GetMetallic = materialMetallic;
                            double materialGlossiness = (double)materialObjDescribe[0]["_Glossiness"];
                            glassesMonomerData.materiaData.GetGlossiness = materialGlossiness;
                            double materialOpacty = (double)materialObjDescribe[0]["_Opacty"];
                            glassesMonomerData.materiaData.Get_Opacty = materialOpacty;
                            double materialDepth = (double)materialObjDescribe[0]["_Depth"];
                            glassesMonomerData.materiaData.GetDepth = materialDepth;
                            double materialCutoff = (double)materialObjDescribe[0]["_Cutoff"];
                            glassesMonomerData.materiaData.Get_Cutoff = materialCutoff;
                        }
                        else
                        {
                            // RenderingMode selects the blend setup that reqLoadMaterialForGlasses
                            // applies.
                            string RenderingMode = (string)materialObjDescribe[0]["RenderingMode"];
                            glassesMonomerData.materiaData.GetRenderingMode = RenderingMode;

                            string materialMainTex = (string)materialObjDescribe[0]["_MainTex"];
                            glassesMonomerData.materiaData.GetMainTex = materialMainTex;

                            string materialColor = (string)materialObjDescribe[0]["_Color"];
                            glassesMonomerData.materiaData.GetColor = materialColor;

                            string _MetallicGlossMap = string.Empty;
                            string _SpecGlossMap = string.Empty;

                            // A missing _MetallicGlossMap key throws from the JsonData indexer and
                            // is caught, which stores an empty name. The string "null" instead
                            // means there is no map, and then _Metallic and _Glossiness are read
                            // as plain values. reqLoadMaterialForGlasses uses those values only in
                            // that same "null" case.
                            try
                            {
                                _MetallicGlossMap = (string)materialObjDescribe[0]["_MetallicGlossMap"];
                                glassesMonomerData.materiaData.GetMetallicGlossMap = _MetallicGlossMap;
                                if (_MetallicGlossMap == "null")
                                {
                                    double materialMetallic = (double)materialObjDescribe[0]["_Metallic"];
                                    glassesMonomerData.materiaData.GetMetallic = materialMetallic;
                                    double materialGlossiness = (double)materialObjDescribe[0]["_Glossiness"];
                                    glassesMonomerData.materiaData.GetGlossiness = materialGlossiness;
                                }
                            }
                            catch (System.Exception)
                            {
                                _MetallicGlossMap = string.Empty;
                                glassesMonomerData.materiaData.GetMetallicGlossMap = _MetallicGlossMap;
                            }

                            // The specular map follows the same pattern: "null" means _SpecColor
                            // and _Glossiness are read instead, matching the specular branch of
                            // reqLoadMaterialForGlasses.
                            try
                            {
                                _SpecGlossMap = (string)materialObjDescribe[0]["_SpecGlossMap"];
                                glassesMonomerData.materiaData.GetSpecGlossMap = _SpecGlossMap;
                                if (_SpecGlossMap == "null")
                                {
                                    string SpecColor = (string)materialObjDescribe[0]["_SpecColor"];
                                    glassesMonomerData.materiaData.GetSpecColor = SpecColor;
                                    double materialGlossiness = (double)materialObjDescribe[0]["_Glossiness"];
                                    glassesMonomerData.materiaData.GetGlossiness = materialGlossiness;
                                }
                            }
                            catch (System.Exception)
                            {
                                _SpecGlossMap = string.Empty;
                                glassesMonomerData.materiaData.GetSpecGlossMap = _SpecGlossMap;
                            }


                            // Each map field uses "null" to mark an absent map. _BumpScale,
                            // _Parallax and _OcclusionStrength are read only when their map is
                            // present, and reqLoadMaterialForGlasses sets them only under the same
                            // condition, so the two sides must stay in step.
                            string materialBumpMap = (string)materialObjDescribe[0]["_BumpMap"];
                            glassesMonomerData.materiaData.GetBumpMap = materialBumpMap;
                            if (materialBumpMap != "null")
                            {
                                double materialBumpScale = (double)materialObjDescribe[0]["_BumpScale"];
                                glassesMonomerData.materiaData.GetBumpScale = materialBumpScale;
                            }

                            string materialParallaxMap = (string)materialObjDescribe[0]["_ParallaxMap"];
                            glassesMonomerData.materiaData.GetParallaxMap = materialParallaxMap;
                            if (materialParallaxMap != "null")
                            {
                                double materialParallax = (double)materialObjDescribe[0]["_Parallax"];
                                glassesMonomerData.materiaData.GetParallax = materialParallax;
                            }

                            string materialOcclusionMap = (string)materialObjDescribe[0]["_OcclusionMap"];
                            glassesMonomerData.materiaData.GetOcclusionMap = materialOcclusionMap;
                            if (materialOcclusionMap != "null")
                            {
                                double materialOcclusionStrength = (double)materialObjDescribe[0]["_OcclusionStrength"];
                                glassesMonomerData.materiaData.GetOcclusionStrength = materialOcclusionStrength;
                            }

                            string materialEmissionMap = (string)materialObjDescribe[0]["_EmissionMap"];
                            glassesMonomerData.materiaData.GetEmissionMap = materialEmissionMap;
                            // Emission color, the detail maps, _DetailNormalMapScale and _UVSec
                            // have no such guard and must always be present.
                            string materialEmissionColor = (string)materialObjDescribe[0]["_EmissionColor"];
                            glassesMonomerData.materiaData.GetEmissionColor = materialEmissionColor;

                            string materialDetailMask = (string)materialObjDescribe[0]["_DetailMask"];
                            glassesMonomerData.materiaData.GetDetailMask = materialDetailMask;

                            string materialDetailAlbedoMap = (string)materialObjDescribe[0]["_DetailAlbedoMap"];
                            glassesMonomerData.materiaData.GetDetailAlbedoMap = materialDetailAlbedoMap;

                            string materialDetailNormalMap = (string)materialObjDescribe[0]["_DetailNormalMap"];
                            glassesMonomerData.materiaData.GetDetailNormalMap = materialDetailNormalMap;
                            double materialDetailNormalMapScale = (double)materialObjDescribe[0]["_DetailNormalMapScale"];
                            glassesMonomerData.materiaData.GetDetailNormalMapScale = materialDetailNormalMapScale;

                            double materialUVSec = (double)materialObjDescribe[0]["_UVSec"];
                            glassesMonomerData.materiaData.GetUVSec = materialUVSec;
                        }
                        materialManager.glassesData.Add(glassesMonomerData);
                    }
                    dataStorage.materialManager.Add(materialManager);
                }

                // Applies the requested material set, or the first set when no name was given.
                // TryModel_1 points at the new model only after that, so the touch code sees the
                // model once its materials are set.
                if (dataStorage.materialManager != null && dataStorage.materialManager.Count > 0)
                {
                    if (materialName != null && materialName != string.Empty)
                        reqLoadMaterialForGlasses(objModel1, materialName, callback);
                    else
                        reqLoadMaterialForGlasses(objModel1, dataStorage.materialManager[0].materialName, callback);
                    TryModel_1 = objModel1;
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadOK, "加载成功");
                }
                else
                {
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadError, "加载失败");
                }
                modelWWW.Dispose();
            }
            else
            {
                // When the request did not finish cleanly, a cached load retries once by reading
                // url directly, and a direct attempt reports LoadError.
                if (LoadFromCache)
                {
                    StartCoroutine(doLoadTryGlasses(url, version, materialName, callback, false, timeout));
                }
                else
                {
                    if (callback != null)
                        callback(ModelLoadedStateManager.LoadError, "加载失败");
                }
                modelWWW.Dispose();
            }
        }
    }

    /// <summary>
    /// XOR解密
    /// </summary>
    /// <param name="data">待解密数据</param>
    private byte[] Decryption(byte[] data)
    {
        // Works on a copy, so the caller's array is left unchanged. XOR with a repeating key
        // undoes itself, so the same routine both encodes and decodes, and the key must match the
        // one used when the bundle was built.
        byte[] returnByte = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            returnByte[i] = data[i];
        }
        packXor(returnByte, returnByte.Length, password);
        return returnByte;
    }
    static void packXor(byte[] _data, int _len, string _pstr)
    {
        // XORs each byte in place with the key's characters in turn, restarting at the first
        // character after the last. With a three-character key, data bytes 0 to 4 use key
        // positions 0, 1, 2, 0, 1. The (byte) cast keeps only the low eight bits of each
        // character.
        int data_len = _len;
        int key_len = 0;
        for (int i = 0; i < data_len; ++i)
        {
            if (key_len >= _pstr.Length)
            {
                key_len = 0;
            }
            _data[i] ^= (byte)_pstr[key_len++];
        }
    }
    private readonly string password = "YOUR_DECRYPTION_KEY";//解密密钥,必须和加密时采用的密钥完全一致
    /// <summary>
    /// Applies a named material set from the model's DataStorageForModel. It picks the set, creates
    /// one new Material per entry from the entry's shader and fills the shader's properties from
    /// the stored strings and numbers. Texture maps are looked up by name among the bundle's
    /// textures, and the material goes to the renderer whose name equals the entry's target. Along
    /// the way it masks occluder_mask renderers and adds the trigger BoxColliders used by the drag
    /// raycast.
    /// </summary>
    public void reqLoadMaterialForGlasses(GameObject tryModel, string materialName, System.Action<ModelLoadedStateManager, string> callback = null)
    {
        if (tryModel == null || materialName == null || materialName.Trim() == string.Empty)//如果解析出错，返回null，或者在进入游戏的时候就默认
        {
            if (callback != null)
                callback(ModelLoadedStateManager.LoadError, "参数为空");
            return;
        }
        //DataStorageForModel dataStorage 原先是变量就是tryModel里面的已经处理了的数据。
        DataStorageForModel dataStorage = tryModel.GetComponent<DataStorageForModel>();
        List<glassesMonomer> parseMaterialChildArray = null;

        //索引在第几个材质上
        for (int i = 0; i < dataStorage.materialManager.Count; i++)
        {
            // An exact name match selects that set; otherwise the first set is taken on the last
            // iteration. With sets "Black" and "Gold", asking for "Red" misses at 0 and 1 and
            // falls back to "Black". An empty materialManager leaves nothing selected and ends
            // with LoadError below.
            if (dataStorage.materialManager[i].materialName == materialName)
            {
                // Records which set is now applied to the model.
                dataStorage.materialIndex = dataStorage.materialManager[i].materialIndex;
                parseMaterialChildArray = dataStorage.materialManager[i].glassesData;
                break;
            }
            if (dataStorage.materialManager.Count - 1 == i)
            {
                dataStorage.materialIndex = dataStorage.materialManager[0].materialIndex;
                parseMaterialChildArray = dataStorage.materialManager[0].glassesData;
            }
        }

        MeshRenderer[] objModel4renderer = tryModel.GetComponentsInChildren<MeshRenderer>();
        if (parseMaterialChildArray == null || parseMaterialChildArray.Count == 0 || objModel4renderer == null || objModel4renderer.Length == 0)//如果解析出错，返回null，或者在进入游戏的时候就默认
        {
            if (callback != null)
                callback(ModelLoadedStateManager.LoadError, "加载失败");
            return;
        }

        for (int childrenCount = 0; childrenCount < parseMaterialChildArray.Count; childrenCount++)
        {
            Shader materialShader = null;
            if (parseMaterialChildArray[childrenCount].materiaData != null)//如果解析出错，返回null，或者在进入游戏的时候就默认
            {
                // Only these six exact shader names are recognized. Shader.Find also returns null
                // when a shader is not in the build, and either way the entry reports LoadError
                // while the loop goes on to the next entry.
                switch (parseMaterialChildArray[childrenCount].materiaData.GetShader)
                {
                    case "Sydania/Standard":
                        materialShader = Shader.Find("Sydania/Standard");
                        break;
                    case "Sydania/Standard (Specular setup)":
                        materialShader = Shader.Find("Sydania/Standard (Specular setup)");
                        break;
                    case "Standard":
                        materialShader = Shader.Find("Standard");
                        break;
                    case "Standard (Specular setup)":
                        materialShader = Shader.Find("Standard (Specular setup)");
                        break;
                    case "Sydania/len":
                        materialShader = Shader.Find("Sydania/len");
                        break;
                    case "Sydania/sunglasslen":
                        materialShader = Shader.Find("Sydania/sunglasslen");
                        break;
                    default:
                        break;
                }
            }

            if (materialShader != null)//如果解析出错，返回null，或者在进入游戏的时候就默认
            {
                //获取以选中材质shader为基类的材质
                Material changeMaterial = new Material(materialShader);
                //给当前模型设置对应的材质
                for (int rendererCount = 0; rendererCount < objModel4renderer.Length; rendererCount++)
                {
                    //设置口罩遮罩材质(与真脸遮挡有关)
                    if (objModel4renderer[rendererCount].name.ToLower() == "occluder_mask")
                    {
                        // Occluder renderers always receive OccluderMask and never take part in
                        // target matching.
                        objModel4renderer[rendererCount].material = OccluderMask;
                        continue;
                    }

                    //给当前模型添加一个boxcollider//不想给腿挡和护目镜安boxcollider的原因就只能如此
                    if (!objModel4renderer[rendererCount].name.Contains("leg") && !objModel4renderer[rendererCount].name.Contains("pad"))
                    {
                        // A trigger BoxCollider is added at most once per renderer, and any
                        // existing one is reused. As a trigger it does not push other bodies, but
                        // the drag raycast can still hit it.
                        BoxCollider boxCollider;
                        boxCollider = objModel4renderer[rendererCount].gameObject.GetComponent<BoxCollider>();
                        if (boxCollider == null)
                        {
                            boxCollider = objModel4renderer[rendererCount].gameObject.AddComponent<BoxCollider>();
                            boxCollider.isTrigger = true;
                        }
                    }
                    // Each shader branch assigns changeMaterial to the first renderer whose name
                    // equals the entry's target and then breaks. Renderers after it are not
                    // visited for this entry, and a second renderer with the same name keeps its
                    // old material. Renderers before the match still get colliders.
                    if (parseMaterialChildArray[childrenCount].materiaData.GetShader.Equals("Sydania/len"))
                    {
                        if (parseMaterialChildArray[childrenCount].target == objModel4renderer[rendererCount].name)//说明有可以渲染的变量对象
                        {
                            changeMaterial.SetFloat("_Opacty", (float)parseMaterialChildArray[childrenCount].materiaData.Get_Opacty);
                            changeMaterial.SetFloat("_Gloss", (float)parseMaterialChildArray[childrenCount].materiaData.Get_Gloss);
                            changeMaterial.SetFloat("_Cutoff", (float)parseMaterialChildArray[childrenCount].materiaData.Get_Cutoff);
                            changeMaterial.SetFloat("_Metallic", (float)parseMaterialChildArray[childrenCount].materiaData.GetMetallic);
                            string _Albedo_Color = parseMaterialChildArray[childrenCount].materiaData.GetAlbedo_Color;
                            string[] Albedo_Color_arr = _Albedo_Color.Split(',');
                            string _Albedo_Color_r = Albedo_Color_arr[0];
                            string _Albedo_Color_g = Albedo_Color_arr[1];
                            string _Albedo_Color_b = Albedo_Color_arr[2];
                            string _Albedo_Color_a = Albedo_Color_arr[3];
                            // Color strings use the "RGBA(r, g, b, a)" form. In "RGBA(0.1, 0.2,
                            // 0.3, 1.000)" the first part "RGBA(0.1" is split on '(' to give 0.1,
                            // the last part " 1.000)" loses its final character to give 1.000, and
                            // the middle two are trimmed. float.Parse throws on any other shape,
                            // and fewer than four parts cause an index error.
                            float _AlbedoColorR = float.Parse(_Albedo_Color_r.Split('(')[1].Trim());
                            float _AlbedoColorG = float.Parse(_Albedo_Color_g.Trim());
                            float _AlbedoColorB = float.Parse(_Albedo_Color_b.Trim());
                            float _AlbedoColorA = float.Parse(_Albedo_Color_a.Remove(_Albedo_Color_a.Length - 1).Trim());
                            changeMaterial.SetColor("_Albedo_Color", new Color(_AlbedoColorR, _AlbedoColorG, _AlbedoColorB, _AlbedoColorA));
                            changeMaterial.EnableKeyword("_Albedo_Color");
                            if (parseMaterialChildArray[childrenCount].materiaData.Get_Cube != "null" && parseMaterialChildArray[childrenCount].materiaData.Get_Cube != string.Empty)
                            {
                                // The cube map is first loaded from Resources by name and then
                                // replaced by a bundle texture with the same name when one exists,
                                // so bundle textures take precedence.
                                changeMaterial.SetTexture("_Cube", Resources.Load(parseMaterialChildArray[childrenCount].materiaData.Get_Cube) as Texture);
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.Get_Cube == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_Cube", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                }
                            }
                            objModel4renderer[rendererCount].material = changeMaterial;
                            break;
                        }
                    }
                    else if (parseMaterialChildArray[childrenCount].materiaData.GetShader.Equals("Sydania/sunglasslen"))
                    {
                        if (parseMaterialChildArray[childrenCount].target == objModel4renderer[rendererCount].name)//说明有可以渲染的变量对象
                        {
                            changeMaterial.SetFloat("_Opacty", (float)parseMaterialChildArray[childrenCount].materiaData.Get_Opacty);
                            float _Glossiness = (float)parseMaterialChildArray[childrenCount].materiaData.GetGlossiness;
                            // A stored glossiness of exactly 1 is passed to the shader as 2. Any
                            // other value goes through unchanged, so 0.8 stays 0.8.
                            if (_Glossiness == 1f)
                            {
                                _Glossiness = 2f;
                            }
                            changeMaterial.SetFloat("_Glossiness", _Glossiness);
                            changeMaterial.SetFloat("_Cutoff", (float)parseMaterialChildArray[childrenCount].materiaData.Get_Cutoff);
                            changeMaterial.SetFloat("_Metallic", (float)parseMaterialChildArray[childrenCount].materiaData.GetMetallic);
                            changeMaterial.SetFloat("_Depth", (float)parseMaterialChildArray[childrenCount].materiaData.GetDepth);

                            string Color = parseMaterialChildArray[childrenCount].materiaData.GetColor;
                            string[] Colorarr = Color.Split(',');
                            string Color_r = Colorarr[0];
                            string Color_g = Colorarr[1];
                            string Color_b = Colorarr[2];
                            string Color_a = Colorarr[3];
                            float parseColor_r = float.Parse(Color_r.Split('(')[1].Trim());
                            float parseColor_g = float.Parse(Color_g.Trim());
                            float parseColor_b = float.Parse(Color_b.Trim());
                            float parseColor_a = float.Parse(Color_a.Remove(Color_a.Length - 1).Trim());
                            changeMaterial.SetColor("_Color", new Color(parseColor_r, parseColor_g, parseColor_b, parseColor_a));
                            changeMaterial.EnableKeyword("_Color");

                            string Color_b_ = parseMaterialChildArray[childrenCount].materiaData.GetColor_b;
                            string[] Color_b_arr = Color_b_.Split(',');
                            string Color_b_r = Color_b_arr[0];
                            string Color_b_g = Color_b_arr[1];
                            string Color_b_b = Color_b_arr[2];
                            string Color_b_a = Color_b_arr[3];
                            float _Color_b_R = float.Parse(Color_b_r.Split('(')[1].Trim());
                            float _Color_b_G = float.Parse(Color_b_g.Trim());
                            float _Color_b_B = float.Parse(Color_b_b.Trim());
                            float _Color_b_A = float.Parse(Color_b_a.Remove(Color_b_a.Length - 1).Trim());
                            changeMaterial.SetColor("_Color_b", new Color(_Color_b_R, _Color_b_G, _Color_b_B, _Color_b_A));
                            changeMaterial.EnableKeyword("_Color_b");
                            if (parseMaterialChildArray[childrenCount].materiaData.GetMainTex != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetMainTex == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_MainTex", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                    // The keyword is enabled whenever the texture list exists,
                                    // whether or not a texture with that name was found.
                                    changeMaterial.EnableKeyword("_MainTex");
                                }
                            }
                            if (parseMaterialChildArray[childrenCount].materiaData.GetMainTex_b != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetMainTex_b == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_MainTex_b", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                    changeMaterial.EnableKeyword("_MainTex_b");
                                }
                            }

                            objModel4renderer[rendererCount].material = changeMaterial;
                            break;
                        }
                    }
                    else
                    {
                        // The blend setup below mirrors the four rendering modes of Unity's
                        // Standard shader: _Mode 0 to 3 with matching blend factors, depth writes
                        // and keywords. A material created from script needs these set by hand.
                        // The setup runs for every non-occluder renderer visited and writes the
                        // same values to the shared changeMaterial each time.
                        string RenderingMode = parseMaterialChildArray[childrenCount].materiaData.GetRenderingMode;
                        //在不同类型的材质下，设置不同的渲染厅模式
                        switch (RenderingMode)
                        {
                            case "Opaque":
                                changeMaterial.SetFloat("_Mode", 0);
                                changeMaterial.SetOverrideTag("RenderType", "Opaque");
                                changeMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                                changeMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                                changeMaterial.SetInt("_ZWrite", 1);
                                changeMaterial.DisableKeyword("_ALPHATEST_ON");
                                changeMaterial.DisableKeyword("_ALPHABLEND_ON");
                                changeMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                                // A renderQueue of -1 makes the material use the queue defined by
                                // its shader.
                                changeMaterial.renderQueue = -1;
                                break;
                            case "TransparentCutout":
                                print(RenderingMode);
                                changeMaterial.SetFloat("_Mode", 1f);
                                changeMaterial.SetOverrideTag("RenderType", "TransparentCutout");
                                changeMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                                changeMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                                changeMaterial.SetInt("_ZWrite", 1);
                                changeMaterial.EnableKeyword("_ALPHATEST_ON");
                                changeMaterial.DisableKeyword("_ALPHABLEND_ON");
                                changeMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                                // The AlphaTest queue is drawn after opaque geometry and before
                                // transparent.
                                changeMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.AlphaTest;
                                break;
                            case "Fade":
                                changeMaterial.SetFloat("_Mode", 2f);
                                changeMaterial.SetOverrideTag("RenderType", "Fade");
                                changeMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                                changeMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                                changeMaterial.SetInt("_ZWrite", 0);
                                changeMaterial.DisableKeyword("_ALPHATEST_ON");
                                changeMaterial.EnableKeyword("_ALPHABLEND_ON");
                                changeMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                                changeMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                                break;
                            case "Transparent":
                                changeMaterial.SetFloat("_Mode", 3f);
                                changeMaterial.SetOverrideTag("RenderType", "Transparent");
                                changeMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                                changeMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                                changeMaterial.SetInt("_ZWrite", 0);
                                changeMaterial.DisableKeyword("_ALPHATEST_ON");
                                changeMaterial.DisableKeyword("_ALPHABLEND_ON");
                                changeMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                                changeMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                                break;
                            // Any unrecognized or missing mode gets the premultiplied Transparent
                            // settings, so a value such as "Cutout" renders as transparent.
                            default:
                                changeMaterial.SetFloat("_Mode", 3f);
                                changeMaterial.SetOverrideTag("RenderType", "Transparent");
                                changeMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                                changeMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                                changeMaterial.SetInt("_ZWrite", 0);
                                changeMaterial.DisableKeyword("_ALPHATEST_ON");
                                changeMaterial.DisableKeyword("_ALPHABLEND_ON");
                                changeMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                                changeMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                                break;
                        }

                        if (parseMaterialChildArray[childrenCount].target == objModel4renderer[rendererCount].name)//说明有可以渲染的变量对象
                        {
                            // All map fields follow one rule: the string "null" means no map, and
                            // otherwise the first bundle texture with exactly that name is set.
                            if (parseMaterialChildArray[childrenCount].materiaData.GetMainTex != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetMainTex == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_MainTex", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                }
                            }

                            string materialColor = parseMaterialChildArray[childrenCount].materiaData.GetColor;
                            string[] materialColorArr = materialColor.Split(',');
                            string Color_r = materialColorArr[0];
                            string Color_g = materialColorArr[1];
                            string Color_b = materialColorArr[2];
                            string Color_a = materialColorArr[3];
                            float parseColor_r = float.Parse(Color_r.Split('(')[1].Trim());
                            float parseColor_g = float.Parse(Color_g.Trim());
                            float parseColor_b = float.Parse(Color_b.Trim());
                            float parseColor_a = float.Parse(Color_a.Remove(Color_a.Length - 1).Trim());
                            changeMaterial.SetColor("_Color", new Color(parseColor_r, parseColor_g, parseColor_b, parseColor_a));
                            changeMaterial.EnableKeyword("_COLOR");

                            // Metallic and specular shaders read different stored fields. Metallic
                            // shaders use a metallic-gloss map or plain _Metallic and _Glossiness,
                            // and specular shaders use a spec-gloss map or _SpecColor and
                            // _Glossiness. These are exactly the pairs that the parse step in
                            // doLoadTryGlasses filled.
                            if (parseMaterialChildArray[childrenCount].materiaData.GetShader == "Standard" || parseMaterialChildArray[childrenCount].materiaData.GetShader == "Sydania/Standard")
                            {
                                if (parseMaterialChildArray[childrenCount].materiaData.GetMetallicGlossMap != "null")
                                {
                                    if (dataStorage.glassesMaterialTextureArray != null)
                                    {
                                        for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                        {
                                            if (parseMaterialChildArray[childrenCount].materiaData.GetMetallicGlossMap == dataStorage.glassesMaterialTextureArray[i].name)
                                            {
                                                changeMaterial.SetTexture("_MetallicGlossMap", dataStorage.glassesMaterialTextureArray[i]);
                                                break;
                                            }
                                        }
                                        // Standard-style shaders are compiled into keyword
                                        // variants. Enabling _METALLICGLOSSMAP and the other map
                                        // keywords switches the material to the variant that
                                        // samples the map, which setting the texture alone does
                                        // not do.
                                        changeMaterial.EnableKeyword("_METALLICGLOSSMAP");
                                    }
                                }
                                else
                                {
                                    changeMaterial.SetFloat("_Metallic", (float)parseMaterialChildArray[childrenCount].materiaData.GetMetallic);
                                    float materialGlossiness = (float)parseMaterialChildArray[childrenCount].materiaData.GetGlossiness;
                                    if (materialGlossiness == 1f)
                                    {
                                        materialGlossiness = 2f;
                                    }
                                    changeMaterial.SetFloat("_Glossiness", materialGlossiness);
                                }
                            }
                            else if (parseMaterialChildArray[childrenCount].materiaData.GetShader == "Standard (Specular setup)" || parseMaterialChildArray[childrenCount].materiaData.GetShader == "Sydania/Standard (Specular setup)")
                            {
                                if (parseMaterialChildArray[childrenCount].materiaData.GetSpecGlossMap != "null")
                                {
                                    if (dataStorage.glassesMaterialTextureArray != null)
                                    {
                                        for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                        {
                                            if (parseMaterialChildArray[childrenCount].materiaData.GetSpecGlossMap == dataStorage.glassesMaterialTextureArray[i].name)
                                            {
                                                changeMaterial.SetTexture("_SpecGlossMap", dataStorage.glassesMaterialTextureArray[i]);
                                                break;
                                            }
                                        }
                                        changeMaterial.EnableKeyword("_SPECGLOSSMAP");
                                    }
                                }
                                else
                                {
                                    string SpecColor = parseMaterialChildArray[childrenCount].materiaData.GetSpecColor;
                                    string[] SpecColorArr = SpecColor.Split(',');
                                    string SpecColor_r = SpecColorArr[0];
                                    string SpecColor_g = SpecColorArr[1];
                                    string SpecColor_b = SpecColorArr[2];
                                    string SpecColor_a = SpecColorArr[3];
                                    float parseSpecColor_r = float.Parse(SpecColor_r.Split('(')[1].Trim());
                                    float parseSpecColor_g = float.Parse(SpecColor_g.Trim());
                                    float parseSpecColor_b = float.Parse(SpecColor_b.Trim());
                                    float parseSpecColor_a = float.Parse(SpecColor_a.Remove(SpecColor_a.Length - 1).Trim());
                                    changeMaterial.SetColor("_SpecColor", new Color(parseSpecColor_r, parseSpecColor_g, parseSpecColor_b, parseSpecColor_a));
                                    float materialGlossiness = (float)parseMaterialChildArray[childrenCount].materiaData.GetGlossiness;
                                    if (materialGlossiness == 1f)
                                    {
                                        materialGlossiness = 2f;
                                    }
                                    changeMaterial.SetFloat("_Glossiness", materialGlossiness);
                                }
                            }
                            if (parseMaterialChildArray[childrenCount].materiaData.GetBumpMap != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetBumpMap == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_BumpMap", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                    changeMaterial.EnableKeyword("_NORMALMAP");
                                }
                                // _BumpScale is set only here because the parse step stored it
                                // only when a bump map is present. The same pairing holds for
                                // _Parallax and _OcclusionStrength below.
                                changeMaterial.SetFloat("_BumpScale", (float)parseMaterialChildArray[childrenCount].materiaData.GetBumpScale);
                            }
                            if (parseMaterialChildArray[childrenCount].materiaData.GetParallaxMap != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetParallaxMap == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_ParallaxMap", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                    changeMaterial.EnableKeyword("_PARALLAXMAP");
                                }
                                changeMaterial.SetFloat("_Parallax", (float)parseMaterialChildArray[childrenCount].materiaData.GetParallax);
                            }
                            if (parseMaterialChildArray[childrenCount].materiaData.GetOcclusionMap != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetOcclusionMap == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_OcclusionMap", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                }
                                changeMaterial.SetFloat("_OcclusionStrength", (float)parseMaterialChildArray[childrenCount].materiaData.GetOcclusionStrength);
                            }

                            if (parseMaterialChildArray[childrenCount].materiaData.GetEmissionMap != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetEmissionMap == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_EmissionMap", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                }
                            }
                            string materialEmissionColor = parseMaterialChildArray[childrenCount].materiaData.GetEmissionColor;
                            string[] materialEmissionColorArr = materialEmissionColor.Split(',');
                            string EmissionColor_r = materialEmissionColorArr[0];
                            string EmissionColor_g = materialEmissionColorArr[1];
                            string EmissionColor_b = materialEmissionColorArr[2];
                            string EmissionColor_a = materialEmissionColorArr[3];
                            float parseEmissionColor_r = float.Parse(EmissionColor_r.Split('(')[1].Trim());
                            float parseEmissionColor_g = float.Parse(EmissionColor_g.Trim());
                            float parseEmissionColor_b = float.Parse(EmissionColor_b.Trim());
                            float parseEmissionColor_a = float.Parse(EmissionColor_a.Remove(EmissionColor_a.Length - 1).Trim());
                            changeMaterial.SetColor("_EmissionColor", new Color(parseEmissionColor_r, parseEmissionColor_g, parseEmissionColor_b, parseEmissionColor_a));
                            // Emission is switched on for every standard-style material, using the
                            // stored emission color. A black color adds nothing.
                            changeMaterial.EnableKeyword("_EMISSION");

                            if (parseMaterialChildArray[childrenCount].materiaData.GetDetailMask != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetDetailMask == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_DetailMask", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                }
                            }

                            if (parseMaterialChildArray[childrenCount].materiaData.GetDetailAlbedoMap != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetDetailAlbedoMap == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_DetailAlbedoMap", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                    changeMaterial.EnableKeyword("_DETAIL_MULX2");
                                }
                            }
                            if (parseMaterialChildArray[childrenCount].materiaData.GetDetailNormalMap != "null")
                            {
                                if (dataStorage.glassesMaterialTextureArray != null)
                                {
                                    for (int i = 0; i < dataStorage.glassesMaterialTextureArray.Count; i++)
                                    {
                                        if (parseMaterialChildArray[childrenCount].materiaData.GetDetailNormalMap == dataStorage.glassesMaterialTextureArray[i].name)
                                        {
                                            changeMaterial.SetTexture("_DetailNormalMap", dataStorage.glassesMaterialTextureArray[i]);
                                            break;
                                        }
                                    }
                                    changeMaterial.EnableKeyword("_NORMALMAP");
                                    changeMaterial.EnableKeyword("_DETAIL_MULX2");
                                }
                            }
                            // These two are set unconditionally, matching the parse step, which
                            // always reads them.
                            changeMaterial.SetFloat("_DetailNormalMapScale", (float)parseMaterialChildArray[childrenCount].materiaData.GetDetailNormalMapScale);
                            changeMaterial.SetFloat("_UVSec", (float)parseMaterialChildArray[childrenCount].materiaData.GetUVSec);
                            objModel4renderer[rendererCount].material = changeMaterial;
                            break;
                        }
                    }
                }
            }
            else
            {
                // An entry whose shader could not be resolved reports LoadError, but the remaining
                // entries are still applied.
                if (callback != null)
                    callback(ModelLoadedStateManager.LoadError, "加载失败");
            }
        }
    }
    #endregion

    #region Load Model List FromLoadFromCacheOrDownload OR WWW
    /// <summary>
    /// Forwards only the message string to the native bridge; state is not passed on.
    /// </summary>
    public void LoadedStateForModel(ModelLoadedStateManager state, string str)
    {
        MainManager.Instance.Unity2Native.LoadedStateForModel(str);
    }
    #endregion
}
