/*
 * Exercises the PC standard UI. OnPc switches the platform to Linux in the before hook and puts
 * product lists, one product XML and icons into the APK assets, so the UI is built from them when
 * Start loads. Tests click buttons by object name and check tabs, item lists, the selection
 * highlight, loaded products and activity calls. The Android test checks that the same scene skips
 * this UI and still handles a revoke.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StandardUITests
{
    /// <summary>The standard UI on a PC: product lists, their XML, icons and a glasses bundle in the APK.</summary>
    static Player OnPc(string configure = null)
    {
        // Mouth.txt is empty and noicon has no icon file, which the tests expect to give no tab
        // and no item respectively. A configure text, when given, sets the tab order and which
        // types are enabled.
        return new Player(before: p =>
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
            if (configure != null) p.Asset("resources_configure.txt", configure);
            p.Asset("makeup_XML/Eyebrow.txt", "eyebrow1\nnoicon\n");
            p.Asset("makeup_XML/Blush.txt", "blush1\n");
            p.Asset("makeup_XML/Mouth.txt", "");
            p.Asset("Glasses/Glasses.txt", "G1\n");
            p.Asset("makeup_XML/Eyebrow/eyebrow1.xml", File.ReadAllText(Offline.DataDir + "/makeup/eyebrow1.xml"));
            foreach (var icon in new[] { "makeup_icon/Eyebrow/eyebrow1.jpg", "makeup_icon/Blush/blush1.jpg", "makeup_icon/Glasses/G1.png" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(p.Assets, icon)));
                File.WriteAllBytes(Path.Combine(p.Assets, icon), new Texture2D(16, 16).EncodeToJPG());
            }
        });
    }

    /// <summary>
    /// Names of the active direct children, in hierarchy order.
    /// </summary>
    static string[] Children(string parent) => GameObject.Find(parent).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name).ToArray();
    static void Click(string name) => Player.Find<Button>(name).onClick.Invoke();

    [Fact]
    public void TabsFollowTheConfigureOrderForTypesWithProducts()
    {
        using var p = OnPc("Glasses=true\nBlush=true\nEyebrow=true\nMouth=true\n");
        // Tab order follows the configure file. Mouth is listed but has no products, so it gets no
        // tab.
        Assert.Equal(new[] { "Glasses", "Blush", "Eyebrow" }, Children("Body_content_parent"));
        var icon = GameObject.Find("Blush").GetComponentInChildren<RawImage>();
        Assert.Same(Player.Main.blushManager.menu_icon, icon.texture);
        Assert.Equal(new Vector2(64, 48), icon.rectTransform.sizeDelta);

        Click("Eyebrow");
        p.Step(2);
        // The clicked tab gets the highlight sprite and every other tab returns to the normal one.
        Assert.Same(Player.Find<UIManager>("UI").MenuIcon_highlight, Player.Find<Image>("Eyebrow").sprite);
        Assert.Same(Player.Find<UIManager>("UI").MenuIcon_normal, Player.Find<Image>("Blush").sprite);
        // Items are -1 for "none" plus one per product that has an icon, and the highlight starts
        // on -1.
        Assert.Equal(new[] { "-1", "0" }, Children("Content_parent"));
        Assert.Equal("-1", GameObject.Find("Body_selectHighlight").transform.parent.name);
    }

    [Fact]
    public void ItemClickLoadsTheProductAndMovesTheHighlight()
    {
        using var p = OnPc();
        Click("Eyebrow");
        p.Step(2);
        // Item names are list indices, so clicking 0 loads eyebrow1 and reports
        // load_finished_makeup to native.
        Click("0");
        p.Step(3);
        Assert.Contains("Load_Message(load_finished_makeup)", p.Calls);
        Assert.Equal("eyebrow1", Player.Main.eyebrowManager.data.Name);
        Assert.Equal(0, Player.Main.m_Eyebrow_selectIndex);
        Assert.Equal("0", GameObject.Find("Body_selectHighlight").transform.parent.name);

        // The glasses bundle must exist under Glasses/Android/ before its item is clicked.
        GlassesBundle.Write(p, "Glasses/Android/G1.rendato", GlassesBundle.Outer(GlassesBundle.Inner(GlassesBundle.Json("G1"))));
        Click("Glasses");
        p.Step(2);
        Click("0");
        p.Step(2);
        Assert.Equal("G1", Player.Main.resourceManager.TryModel_1.name);
        Assert.Equal("SDK2NativeLoadedStateForModel(加载成功)", p.Calls.Last());
    }

    [Fact]
    public void NoneItemRevokesTheLayer()
    {
        using var p = OnPc();
        var brow = Player.Find<SkinnedMeshRenderer>("Eyebrow_TL");
        Click("Eyebrow");
        p.Step(2);
        // Simulates a worn eyebrow so the none item has something to hide.
        brow.materials = new[] { new Material(Shader.Find("Sydania/Eyebrow")) { name = "Eyebrow" } };
        Player.Main.m_Eyebrow_selectIndex = 0;
        Click("-1");
        Assert.Equal("MakeupMaterial_hide", brow.materials[0].name);
        Assert.Equal(-1, Player.Main.m_Eyebrow_selectIndex);
        Assert.Equal("-1", GameObject.Find("Body_selectHighlight").transform.parent.name);
    }

    [Fact]
    public void DisabledTypeGetsNoTab()
    {
        // Blush=false removes its tab and disables the type even though it has products.
        using var p = OnPc("Eyebrow=true\nBlush=false\nGlasses=true\n");
        Assert.Equal(new[] { "Eyebrow", "Glasses" }, Children("Body_content_parent"));
        Assert.False(Player.Main.m_Blush_Enable);
    }

    [Fact]
    public void AndroidDropsTheStandardUI()
    {
        using var p = new Player();
        Assert.Null(Object.FindObjectOfType<UIManager>());
        Assert.Null(GameObject.Find("PC_ContentController"));
        Assert.Null(GameObject.Find("QuitButton"));
        Assert.Empty(Player.Main.eyebrowManager.Body);
        // Without the standard UI, revoking everything must still add nothing to Host.Exceptions,
        // which collects exceptions thrown during the run.
        p.Send("Makeup_Revoke", "All");
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void QuitPanelShowsCancelsAndQuits()
    {
        using var p = OnPc();
        Click("QuitButton");
        Assert.NotNull(GameObject.Find("QuitPanel"));
        // Cancel closes the panel without quitting, while OK sets Host.HasQuit.
        Click("Quit_Cancle");
        Assert.Null(GameObject.Find("QuitPanel"));
        Click("QuitButton");
        Click("Quit_OK");
        Assert.True(Host.HasQuit);
        Assert.Empty(Host.Exceptions);
    }
}
