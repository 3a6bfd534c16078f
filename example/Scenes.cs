// The host's part: builds scenes "Start" and "Main" as Unity's scene files would (objects,
// components and their Inspector fields). Every component's Awake runs once its scene is built.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scenes are registered under their names; a second registration under the same name replaces the
/// first. Both must be registered before Program calls Host.LoadScene("Start"), which throws
/// ArgumentException for an unknown name.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Start", BuildStart);
        Host.RegisterScene("Main", BuildMain);
    }

    /// <summary>
    /// The Start scene holds a single object, carrying LoadMainController, and nothing else.
    /// </summary>
    static void BuildStart()
    {
        new GameObject("LoadMain", typeof(LoadMainController));
    }

    /// <summary>
    /// Without a name, the material takes its shader's path: Mat("Sydania/Eyebrow") makes a
    /// material called Sydania/Eyebrow. The materials command prints this name ahead of the
    /// shader's.
    /// </summary>
    static Material Mat(string shader, string name = null)
    {
        return new Material(Shader.Find(shader)) { name = name ?? shader };
    }

    /// <summary>
    /// The object is created with T already on it. Parenting it with worldPositionStays false keeps
    /// its local position, rotation and scale as created, so it sits at its parent's origin rather
    /// than at the world origin.
    /// </summary>
    static T Child<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(T));
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// This works like Child, but the object is created with a RectTransform ahead of T, so UI
    /// components land on rect-based objects.
    /// </summary>
    static T UI<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(T));
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Children get a running suffix. For example, Bones(face, "MouthBone", 36) makes MouthBone_0
    /// through MouthBone_35 under face and returns them in that order.
    /// </summary>
    static Transform[] Bones(Transform parent, string name, int count)
    {
        var bones = new Transform[count];
        for (int i = 0; i < count; i++) bones[i] = Child<Transform>(parent, name + "_" + i);
        return bones;
    }

    /// <summary>
    /// Host.LoadScene runs this with its building flag set, so no Awake fires while the objects are
    /// made. Every field assigned below is in place before the Awake pass over the scene's active
    /// objects runs, after this method returns.
    /// </summary>
    static void BuildMain()
    {
        // One hide material object is shared. It fills the layers' slots below and is also handed
        // to MainManager as MakeupMaterial_hide.
        var hide = Mat("Sydania/Hide", "MakeupMaterial_hide");
        var videoMaterial = Mat("Sydania/CameraView", "CameraView");
        // These start values match Tracker's own defaults for controlAlpha and bate. Tracker.Start
        // writes them onto this same material again through _ControlAlpha and _Bate.
        videoMaterial.SetFloat("_ControlAlpha", 0.32f);
        videoMaterial.SetFloat("_Bate", 2f);

        // Cameras: the main camera looks along +z at the video quad (100 units away, 100 high).
        var mainCamera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
        // 53.13 degrees is a vertical field of view whose half angle has a tangent of 0.5. At 100
        // units the view is therefore 2 × 100 × 0.5 = 100 units high, which frames the video quad
        // exactly.
        mainCamera.fieldOfView = 53.13f;
        var beautify = Mat("Sydania/Beautify", "BeautifyFilter");
        beautify.SetFloat("_ControlAlpha", 0.32f);
        beautify.SetFloat("_Brightness", 1f);
        // BeautifyFilterSetting reads RenderMaterial from this sibling NormalFilterBehaviour, so
        // its SetControlAlpha and SetBrightnessValue act on the beautify material set here.
        mainCamera.gameObject.AddComponent<NormalFilterBehaviour>().RenderMaterial = beautify;
        mainCamera.gameObject.AddComponent<BeautifyFilterSetting>();
        var videoCamera = new GameObject("VideoCamera", typeof(Camera), typeof(VideoCameraGraphics)).GetComponent<Camera>();
        // Both cameras start with the same field of view, and Tracker.setFieldOfView later changes
        // the video camera and Camera.main together.
        videoCamera.fieldOfView = 53.13f;

        // Tracker first: MainManager.Awake reads it.
        var trackerGo = new GameObject("Tracker");
        var bridge = trackerGo.AddComponent<TrackerBridge>();
        // No Tracker is added here; this takes whatever Tracker GetComponent finds on trackerGo
        // after TrackerBridge is added. The assignments that follow need it to be non-null.
        var tracker = trackerGo.GetComponent<Tracker>();
        tracker.VideoCamera = videoCamera;
        tracker.CameraViewMaterial = videoMaterial;
        // ADs is an empty root object; Tracker.cancelADs only deactivates it.
        tracker.ADs = new GameObject("ADs");
        bridge.cameraArr = new[] { videoCamera };
        bridge.BGImage = new GameObject("BGImage", typeof(RectTransform), typeof(RawImage));
        // Tracker.Update moves its own transform to the tracked head pose, so FaceMesh, FaceModel
        // and TryModel_1_parent follow the head as its children.
        var faceMesh = Child<MeshFilter>(trackerGo.transform, "FaceMesh");
        faceMesh.gameObject.AddComponent<MeshRenderer>();
        faceMesh.gameObject.AddComponent<MeshFilterController>();
        var faceModel = Child<MeshFilter>(trackerGo.transform, "FaceModel");
        faceModel.gameObject.AddComponent<OnMeshUpdateController>();
        var tryModelParent = Child<Transform>(trackerGo.transform, "TryModel_1_parent");

        var video = new GameObject("Video", typeof(MeshFilter), typeof(MeshRenderer), typeof(VideoController));
        // The quad shares videoMaterial with the tracker. Tracker.OpenCamera puts the camera frame
        // texture into that material's _MainTex, so the quad shows the video.
        video.GetComponent<MeshRenderer>().material = videoMaterial;
        video.GetComponent<VideoController>().Tracker = tracker;

        // The face rig: bones the MakeupController places and the renderers the makeup layers use.
        var face = new GameObject("Face").transform;
        // Two slots give a fresh Skin material followed by the shared hide material; one slot
        // gives only hide. The renderer comes back typed as Renderer, so callers cast it to T.
        Renderer Layer<T>(string name, int slots) where T : Renderer
        {
            var r = Child<T>(face, name);
            r.materials = slots == 2 ? new[] { Mat("Sydania/Skin", "Skin"), hide } : new[] { hide };
            return r;
        }

        // Program sends every unrecognised command to the object named Main through
        // GameObject.Find, so this name must stay and the object must stay active.
        var main = new GameObject("Main");
        var controller = main.AddComponent<MakeupController>();
        controller.eyeBrowBone = Bones(face, "EyebrowBone", 10);
        controller.eyeLashBone = Bones(face, "EyelashBone", 32);
        controller.eyeShadowBone = Bones(face, "EyeshadowBone", 40);
        controller.eyeSphereBone = Bones(face, "EyeSphereBone", 2);
        controller.mouthBone = Bones(face, "MouthBone", 36);

        // The settings panel: hidden until MakeupSetting opens it.
        var panel = new GameObject("MakeupSettingPanel", typeof(RectTransform)).transform;
        // The whole panel starts inactive, so these components are skipped by the scene's Awake
        // pass until something activates them. Every slider made here gets a maxValue of 5.
        T Hidden<T>(string name) where T : Component
        {
            var c = UI<T>(panel, name);
            c.gameObject.SetActive(false);
            if (c is Slider s) s.maxValue = 5f;
            return c;
        }
        controller.InitializeValueButton = Hidden<Button>("InitializeValueButton");
        controller.clearButton = Hidden<Button>("clearButton");
        controller.readme_message = Hidden<Text>("readme_message");
        // Each pair names a public Slider field and a public Text field of MakeupController. The
        // Text is made as a child of its slider, so it also starts inactive.
        foreach (var (slider, text) in new[] { ("mlashYValue_Slider", "m_lashYValue"), ("mlashScaleValue_Slider", "m_lashScaleValue"),
            ("mmouthScale_Slider", "m_mouthScale"), ("mMeitong2dScale_Slider", "m_Meitong2dScale"), ("mEyeshadowLight_Slider", "m_EyeshadowLight"),
            ("mEyebrowScale_Slider", "m_EyebrowScale"), ("mEyebrowValue_Slider", "m_EyebrowValue"), ("m_ControlAlpha_Slider", "m_ControlAlpha"), ("m_Bate_Slider", "m_Bate") })
        {
            var field = Hidden<Slider>(slider);
            // Type.GetField with no binding flags finds public fields only. A renamed or
            // non-public field makes it return null, and SetValue on that null then throws, which
            // stops the scene build.
            typeof(MakeupController).GetField(slider).SetValue(controller, field);
            typeof(MakeupController).GetField(text).SetValue(controller, UI<Text>(field.transform, text));
        }

        // Because Awake is deferred until the whole build is done, the fields set on MainManager
        // here and on the other managers further down are all in place when its Awake runs.
        var manager = main.AddComponent<MainManager>();
        manager.trackerBridge = bridge;
        manager.makeupController = controller;
        manager.MakeupMaterial_hide = hide;
        manager.GlassesMaterial_hide = Mat("Sydania/Hide", "GlassesMaterial_hide");

        main.AddComponent<GlassesManager>();
        var eyebrow = main.AddComponent<EyebrowManager>();
        eyebrow.makeup_material = Mat("Sydania/Eyebrow");
        // Layer<SkinnedMeshRenderer> always creates a SkinnedMeshRenderer, so this cast back from
        // Renderer cannot fail; the same holds for every layer cast below.
        eyebrow.Eyebrow_TL = (SkinnedMeshRenderer)Layer<SkinnedMeshRenderer>("Eyebrow_TL", 1);
        var eyeline = main.AddComponent<EyelineManager>();
        eyeline.makeup_material = Mat("Sydania/Eyeline");
        eyeline.Eyeline_TL = (SkinnedMeshRenderer)Layer<SkinnedMeshRenderer>("Eyeline_TL", 1);
        var eyeshadow = main.AddComponent<EyeshadowManager>();
        eyeshadow.makeup_material = Mat("Sydania/Eyeshadow");
        eyeshadow.Eyeshadow_TL = (SkinnedMeshRenderer)Layer<SkinnedMeshRenderer>("Eyeshadow_TL", 1);
        eyeshadow.SFTex = new Texture2D(4, 4) { name = "SFTex" };
        var eyelash = main.AddComponent<EyelashManager>();
        eyelash.makeup_material = Mat("Sydania/Eyelash");
        eyelash.Eyelash_TL = (SkinnedMeshRenderer)Layer<SkinnedMeshRenderer>("Eyelash_TL", 1);
        var blush = main.AddComponent<BlushManager>();
        blush.makeup_material = Mat("Sydania/Blush");
        blush.Blush_TL = (MeshRenderer)Layer<MeshRenderer>("Blush_TL", 2);
        var mouth = main.AddComponent<MouthManager>();
        mouth.makeup_material = Mat("Sydania/Mouth");
        mouth.makeup_material_speciallipmakeup = Mat("Sydania/MouthBiteLips");
        mouth.MouthUV3_Alpha = new Texture2D(4, 4) { name = "MouthUV3_Alpha" };
        mouth.Mouth_TL = (SkinnedMeshRenderer)Layer<SkinnedMeshRenderer>("Mouth_TL", 1);
        // MouthAnimationController goes on the mouth layer's own object, not on Main.
        mouth.Mouth_TL.gameObject.AddComponent<MouthAnimationController>();
        var lenses = main.AddComponent<ContactlensesManager>();
        lenses.makeup_material = Mat("Sydania/ContactLens");
        lenses.ContactlensesMask = new Texture2D(4, 4) { name = "ContactlensesMask" };
        lenses.Contactlenses_TL = (SkinnedMeshRenderer)Layer<SkinnedMeshRenderer>("Contactlenses_TL", 1);
        var powdery = main.AddComponent<PowderyManager>();
        powdery.makeup_material = Mat("Sydania/Powdery");
        powdery.Powdery_Alpha = new Texture2D(4, 4) { name = "Powdery_Alpha" };
        powdery.Powdery_TL = (MeshRenderer)Layer<MeshRenderer>("Powdery_TL", 2);
        // Layer gave Powdery_TL the slots [Skin, hide]. This reorders them to [hide, Skin],
        // keeping the same Skin material instance that Layer made.
        powdery.Powdery_TL.materials = new[] { hide, powdery.Powdery_TL.materials[0] };

        var resources = main.AddComponent<ResourceManager>();
        resources.TryModel_1_parent = tryModelParent;
        resources.OccluderMask = Mat("Sydania/OccluderMask", "OccluderMask");

        var unity2Native = main.AddComponent<Unity2NativeManager>();
        // The logo group starts inactive and holds one RawImage child. The two textures differ in
        // shape: 300 by 120 for logo_zh and 160 by 300 for logo_en.
        var logo = new GameObject("dalravex_logo_colored", typeof(RectTransform));
        UI<RawImage>(logo.transform, "logo");
        logo.SetActive(false);
        unity2Native.dalravex_logo_colored = logo;
        unity2Native.dalravex_logo_texture = new Texture2D(300, 120) { name = "logo_zh" };
        unity2Native.dalravex_logo_en = new Texture2D(160, 300) { name = "logo_en" };

        // Menu icons of the standard UI's tabs.
        foreach (var m in main.GetComponents<MonoBehaviour>())
        {
            var icon = m.GetType().GetField("menu_icon");
            if (icon != null) icon.SetValue(m, new Texture2D(64, 48) { name = m.GetType().Name + "_icon" });
        }
        // GlassesManager's contact-lens icon is a separate field, which the menu_icon loop above
        // does not reach.
        main.GetComponent<GlassesManager>().menu_icon_Contactlenses = new Texture2D(64, 48) { name = "Contactlenses_icon" };

        // The standard (PC) UI: tabs along the top, items below, the quit button and its panel.
        var ui = new GameObject("UI", typeof(RectTransform)).AddComponent<UIManager>();
        // With PC_ContentController inactive, everything under it, including the quit buttons, is
        // inactive in the hierarchy. Program's click command looks objects up with
        // GameObject.Find, which finds active objects only, so these buttons cannot be clicked
        // until this object is shown.
        var pc = UI<RectTransform>(ui.transform, "PC_ContentController").gameObject;
        pc.SetActive(false);
        ui.PC_ContentController = pc;
        ui.Body_content_parent = UI<RectTransform>(pc.transform, "Body_content_parent");
        var tab = UI<Button>(pc.transform, "Body_content_item");
        tab.gameObject.AddComponent<Image>();
        UI<RawImage>(tab.transform, "icon");
        // The tab and the item below are kept inactive and are handed to UIManager as
        // Body_content_item and Content_item rather than shown themselves.
        tab.gameObject.SetActive(false);
        ui.Body_content_item = tab.gameObject;
        ui.MenuIcon_normal = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        ui.MenuIcon_normal.name = "MenuIcon_normal";
        ui.MenuIcon_highlight = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        ui.MenuIcon_highlight.name = "MenuIcon_highlight";
        ui.Body_hide = new Texture2D(32, 32) { name = "Body_hide" };
        ui.Body_selectHighlight = UI<RectTransform>(pc.transform, "Body_selectHighlight");
        ui.Content_parent = UI<RectTransform>(pc.transform, "Content_parent");
        var item = UI<Button>(pc.transform, "Content_item");
        item.gameObject.AddComponent<RawImage>();
        item.gameObject.SetActive(false);
        ui.Content_item = item.gameObject;
        // The quit buttons are wired straight to UIManager's methods with AddListener, so clicking
        // them calls ApplicationQuit, Quit_OK and Quit_Cancle on ui.
        UI<Button>(pc.transform, "QuitButton").onClick.AddListener(ui.ApplicationQuit);
        ui.QuitPanel = UI<RectTransform>(pc.transform, "QuitPanel").gameObject;
        UI<Button>(ui.QuitPanel.transform, "Quit_OK").onClick.AddListener(ui.Quit_OK);
        UI<Button>(ui.QuitPanel.transform, "Quit_Cancle").onClick.AddListener(ui.Quit_Cancle);
        ui.QuitPanel.SetActive(false);

        // Eye and face warps over the view.
        var bigEye = Mat("Sydania/BigEye", "MakeupBigEye");
        // Every property of both warp materials is given a starting value up front, with zero
        // vectors and, for the eye, a zero radius and an aspect ratio of 1.
        bigEye.SetVector("_position", Vector4.zero);
        bigEye.SetFloat("_radius", 0f);
        bigEye.SetFloat("_aspectRatio", 1f);
        var bigFace = Mat("Sydania/BigFace", "MakeupBigFace");
        foreach (var p in new[] { "_ContourPoint1", "_ContourPoint2", "_ContourPoint3" }) bigFace.SetVector(p, Vector4.zero);
        foreach (var p in new[] { "_radius", "_aspectRatio", "_camera" }) bigFace.SetFloat(p, 0f);
        var warp = new GameObject("MakeupBigEyeOrFace", typeof(RectTransform)).AddComponent<MakeupBigEyeOrFace>();
        warp.MakeupBigEye = bigEye;
        warp.MakeupBigFace = bigFace;
        warp.new_Eye_material = true;
        warp.Eye_scaleRatio = 0.1f;
        warp.imageEye = UI<Image>(warp.transform, "imageEye");
        warp.new_Face_material = true;
        warp.imageFace = UI<Image>(warp.transform, "imageFace");
    }
}
