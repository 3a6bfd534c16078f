/*
 * Drives the settings panel, SetConfigure strings, beauty filter, screenshot and toast messages
 * through Player.Send, the same entry the native side uses. Each test checks that values reach the
 * controllers, PlayerPrefs, materials and activity calls. Most lookups go by scene object name, so
 * renaming a scene object breaks them. One test starts a second run from a saved PlayerPrefs file
 * to check that values survive a restart.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// GameObject.Find returns null for a missing name, so looking up an absent object throws
    /// instead of returning null.
    /// </summary>
    static T Named<T>(string name) where T : Component => Player.Find<T>(name);

    [Fact]
    public void SettingsPanelShowsBindsResetsAndHides()
    {
        using var p = new Player();
        var controller = Player.Main.makeupController;
        // Opening the panel fills the sliders from the current values, which are the defaults in a
        // fresh run.
        p.Send("MakeupSetting", "true");
        Assert.Equal(0.12f, Named<Slider>("mmouthScale_Slider").value);
        Assert.Equal(2f, Named<Slider>("m_Bate_Slider").value);
        Assert.NotNull(GameObject.Find("readme_message"));

        // Moving a slider updates its target, its label text and its PlayerPrefs key.
        Named<Slider>("mmouthScale_Slider").value = 0.4f;
        Named<Slider>("mEyeshadowLight_Slider").value = 2f;
        Named<Slider>("m_ControlAlpha_Slider").value = 0.5f;
        Assert.Equal(0.4f, controller.mouthScale);
        Assert.Equal("口 红 羽 化 范 围 =0.4", Named<Text>("m_mouthScale").text);
        Assert.Equal(2f, Player.Main.eyeshadow_Light);
        Assert.Equal(0.5f, Player.Main.trackerBridge.DalraVexTracker.CameraViewMaterial.GetFloat("_ControlAlpha"));
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("MakeupSetting_MouthScale"));

        // The reset button restores defaults both in the targets and in PlayerPrefs.
        Named<Button>("InitializeValueButton").onClick.Invoke();
        Assert.Equal(0.12f, controller.mouthScale);
        Assert.Equal(3.5f, Player.Main.eyeshadow_Light);
        Assert.Equal(0.32f, PlayerPrefs.GetFloat("BeautifyFilter_ControlAlpha"));

        Directory.CreateDirectory(Application.persistentDataPath + "/unitysdk_cache/xml");
        // clearButton deletes the whole unitysdk_cache folder, not just what is inside it.
        Named<Button>("clearButton").onClick.Invoke();
        Assert.False(Directory.Exists(Application.persistentDataPath + "/unitysdk_cache"));

        // The slider reference is kept so the test can move it after the panel closes and show
        // that its listeners no longer reach the controller.
        var slider = Named<Slider>("mmouthScale_Slider");
        p.Send("MakeupSetting", "false");
        Assert.Null(GameObject.Find("mmouthScale_Slider"));
        slider.value = 1f;
        Assert.Equal(0.12f, controller.mouthScale);
    }

    [Fact]
    public void FiveFingersHeldOverThreeSecondsTogglePanel()
    {
        using var p = new Player();
        // Holds five stationary touches frame after frame. At a thirtieth of a second per step, 60
        // steps is two seconds and 100 steps is more than three.
        Input.touches = Enumerable.Range(0, 5).Select(i => new Touch { fingerId = i, phase = TouchPhase.Stationary }).ToArray();
        p.Step(60);
        Assert.False(Player.Main.Unity2Native.makeup_setting);
        p.Step(40);
        Assert.True(Player.Main.Unity2Native.makeup_setting);
        // Input.touches is static, so it is emptied before the test ends.
        Input.touches = new Touch[0];
        p.Step();
    }

    [Fact]
    public void SetConfigureSavesValuesKeepsDefaultsAndRestoresOnNextStart()
    {
        string data;
        using (var p = new Player())
        {
            data = Application.persistentDataPath;
            // Only well-formed pairs with known keys take effect. abc is not a number, bogus is
            // unknown, whiteness has no value and pupil_size has two '=' signs, so those keep
            // their defaults, while eyebrow_width and beautifulness are set.
            p.Send("MakeupSetConfigure", "lip_feather=abc,eyebrow_width=0.3,bogus=1,whiteness,pupil_size=0.4=1,beautifulness=0.6");
            Assert.Equal(0.12f, Player.Main.makeupController.mouthScale);
            // The key is written even for the invalid value, holding the default, so the -1
            // fallback is not returned.
            Assert.Equal(0.12f, PlayerPrefs.GetFloat("MakeupSetting_MouthScale", -1f));
            Assert.Equal(0.3f, Player.Main.makeupController.eyeBrowValue);
            Assert.Equal(0.23f, Player.Main.makeupController.eyeSphereValue);
            Assert.Equal(0.6f, Player.Main.trackerBridge.DalraVexTracker._ControlAlpha);
            // The prefs file is copied out because Dispose deletes this run's folder.
            File.Copy(data + "/PlayerPrefs.txt", Path.GetTempPath() + "/prefs-copy.txt", true);
        }
        // The before hook puts the saved prefs in place before Start loads, so the values are read
        // at startup.
        using (var p = new Player(before: _ => File.Copy(Path.GetTempPath() + "/prefs-copy.txt", Application.persistentDataPath + "/PlayerPrefs.txt")))
        {
            Assert.Equal(0.3f, Player.Main.makeupController.eyeBrowValue);
            Assert.Equal(0.6f, Player.Main.trackerBridge.DalraVexTracker.CameraViewMaterial.GetFloat("_ControlAlpha"));
            // reset brings the eyebrow width back to its default of 0.15.
            p.Send("MakeupSetConfigure", "reset");
            Assert.Equal(0.15f, Player.Main.makeupController.eyeBrowValue);
        }
    }

    [Fact]
    public void BeautyFilterValuesReachTheRenderedMaterial()
    {
        using var p = new Player();
        var filter = Camera.main.GetComponent<NormalFilterBehaviour>();
        p.Send("ControlAlphaValue", "0.7");
        p.Send("BrightnessValue", "1.3");
        Assert.Equal(0.7f, filter.RenderMaterial.GetFloat("_ControlAlpha"));
        Assert.Equal(1.3f, filter.RenderMaterial.GetFloat("_Brightness"));
        // Unparsable or empty values fall back to the defaults, 0.32 and 1, instead of keeping the
        // previous value.
        p.Send("ControlAlphaValue", "x");
        p.Send("BrightnessValue", "");
        Assert.Equal(0.32f, filter.RenderMaterial.GetFloat("_ControlAlpha"));
        Assert.Equal(1f, filter.RenderMaterial.GetFloat("_Brightness"));
        // _ScreenWidth is set to 2 divided by the screen width.
        Assert.Equal(2f / Screen.width, filter.RenderMaterial.GetFloat("_ScreenWidth"));

        var s = new RenderTexture(4, 4, 0) { pixels = new Color[16] };
        var d = new RenderTexture(4, 4, 0);
        var pass = Object.FindObjectOfType<VideoCameraGraphics>();
        // OnRenderImage is non-public, so it is called by reflection with a filled source and an
        // empty target.
        pass.GetType().GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(pass, new object[] { s, d });
        // The pass is expected to copy the source straight through, sharing its pixel array and
        // using no material.
        Assert.Same(s.pixels, d.pixels);
        Assert.Null(d.lastMaterial);
    }

    [Theory]
    [InlineData("", "logo_en", 128f, 240f)]
    [InlineData("zh", "logo_zh", 200f, 80f)]
    [InlineData("en", "logo_en", 128f, 240f)]
    [InlineData("   ", "logo_en", 128f, 240f)]
    public void ScreenshotWithLanguageLogo(string argument, string logo, float width, float height)
    {
        using var p = new Player();
        var logoObject = Player.Main.Unity2Native.dalravex_logo_colored;
        var image = logoObject.GetComponentsInChildren<RawImage>(true)[0];
        // Blank, whitespace and en all select the English logo at 128 × 240, and zh selects the
        // Chinese logo at 200 × 80. The logo sits 40 units from the corner and is hidden again
        // after the capture.
        p.Send("CaptureScreenshot", argument);
        p.Step(3);
        string path = Application.persistentDataPath + "/CaptureScreenshot.jpg";
        // The last activity call is the callback carrying the saved JPEG path.
        Assert.Equal("CaptureScreenshot_callback(" + path + ")", p.Calls.Last());
        var shot = new Texture2D(2, 2);
        Assert.True(shot.LoadImage(File.ReadAllBytes(path)));
        Assert.Equal((Screen.width, Screen.height), (shot.width, shot.height));
        Assert.Equal(logo, image.texture.name);
        Assert.Equal(new Vector2(width, height), image.rectTransform.sizeDelta);
        Assert.Equal(new Vector3(40, 40, 0), image.rectTransform.anchoredPosition3D);
        Assert.False(logoObject.activeSelf);
    }

    [Fact]
    public void ScreenshotWithLogoUrlCachesItAndPlainScreenshotHasNone()
    {
        using var p = new Player();
        var image = Player.Main.Unity2Native.dalravex_logo_colored.GetComponentsInChildren<RawImage>(true)[0];
        string logo = Path.Combine(p.Assets, "brand.png");
        File.WriteAllBytes(logo, new Texture2D(100, 50).EncodeToPNG());
        // The argument has the form url|language. The image at the url replaces the built-in logo
        // and is cached under the url's file name.
        p.Send("CaptureScreenshot", "file://" + logo + "|zh");
        p.Step(4);
        Assert.Equal((100, 50), (image.texture.width, image.texture.height));
        string cached = UnitySDKs.UnitySDK.unitysdk_persistentDataPath_cache + "/brand.png";
        Assert.True(File.Exists(cached));
        File.Delete(logo);
        // With the source deleted and the cached file replaced, the next capture must come from
        // the cache. Its 400 × 300 image shows at 200 × 150, keeping the same 4:3 ratio.
        File.WriteAllBytes(cached, new Texture2D(400, 300).EncodeToPNG());
        p.Send("CaptureScreenshot", "file://" + logo + "|zh");
        p.Step(4);
        Assert.Equal(new Vector2(200, 150), image.rectTransform.sizeDelta);

        image.texture = null;
        // A plain screenshot argument shows no logo, so the cleared texture stays null, yet it
        // still reports back, making three callbacks in all.
        p.Send("CaptureScreenshot", "screenshot");
        p.Step(3);
        Assert.Null(image.texture);
        Assert.Equal(3, p.Calls.Count(c => c.StartsWith("CaptureScreenshot_callback")));
    }

    [Fact]
    public void ToastAndClearCache()
    {
        using var p = new Player();
        p.Send("UnityToast", "hello");
        // Text that is only whitespace produces no toast.
        p.Send("UnityToast", " ");
        Assert.Equal(new[] { "hello" }, p.Toasts);
        Directory.CreateDirectory(Application.persistentDataPath + "/unitysdk_cache/xml");
        p.Send("ClearCache");
        Assert.False(Directory.Exists(Application.persistentDataPath + "/unitysdk_cache"));
    }
}
