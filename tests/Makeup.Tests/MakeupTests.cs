/*
 * Drives the makeup layer through a Player harness and checks what comes out. Each test sends
 * named messages with string arguments and advances frames with Step, so that pending loads and
 * downloads can finish. It then checks the ordered strings in p.Calls and the materials now held
 * in a renderer's slots. Loaded prepares each XML with Offline.Xml and gives each load its own
 * five frames, so files load one after another in the order given. Most tests also require
 * Host.Exceptions to stay empty, so bad input has to end in reported messages.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MakeupTests
{
    /// <summary>
    /// This reads the slot again on every call instead of keeping a Material. Loads, changes, hides
    /// and revokes put other material objects into the slot, so a kept reference would still show
    /// the old layer.
    /// </summary>
    static Material Layer(string renderer, int slot = 0) => Player.Find<Renderer>(renderer).materials[slot];

    /// <summary>
    /// Stepping after each send lets one load finish before the next starts. Tests such as
    /// SpecialLipReplacesTheMouth depend on this order: the special lip must land after the mouth
    /// it replaces.
    /// </summary>
    static Player Loaded(params string[] files)
    {
        var p = new Player();
        foreach (var f in files)
        {
            Offline.Xml(f);
            p.Send("LoadMakeUp", "makeup/" + f + "@1");
            p.Step(5);
        }
        return p;
    }

    [Theory]
    [InlineData("eyebrow1.xml", "Eyebrow_TL", 0, "Eyebrow", "_MainTex", "tex/eyebrowa.png")]
    [InlineData("eyeline1.xml", "Eyeline_TL", 0, "Eyeline", "_MainTex", "tex/eyelinea.png")]
    [InlineData("eyelash1.xml", "Eyelash_TL", 0, "Eyelash", "_MainTex", "tex/eyelasha.png")]
    [InlineData("blush1.xml", "Blush_TL", 1, "Blush", "_MainTex", "tex/blusha.png")]
    public void DrawingLayerLoads(string xml, string renderer, int slot, string target, string property, string texture)
    {
        using var p = Loaded(xml);
        // The filter keeps only Load_Message and Makeup_Alpha calls, so the whole sequence is
        // compared exactly. A missing, extra or reordered message fails, and so does a second
        // success.
        Assert.Equal(new[] { "Load_Message(load_finished_makeup)", "Makeup_Alpha(" + target + ",0.75)", "Load_Message(create_material_successful_makeup)" },
            p.Calls.Where(c => c.StartsWith("Load_Message") || c.StartsWith("Makeup_Alpha")).ToArray());
        // The drawings report must start with a JSON object whose first key is this target. It
        // must also mention the lower-case target with "-b", for example "eyebrow-b".
        Assert.Contains(p.Calls, c => c.StartsWith("Makeup_Drawings({\"target\":\"" + target + "\"") && c.Contains(target.ToLower() + "-b"));
        var m = Layer(renderer, slot);
        Assert.Equal(target, m.name);
        // The alpha of _Color is 0.75, the same strength that Makeup_Alpha reported above.
        Assert.Equal(new Color(0.5f, 0.25f, 0.125f, 0.75f), m.GetColor("_Color"));
        Assert.True(Offline.Shows(m.GetTexture(property), texture));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EyeshadowLoadsTextureAndMask()
    {
        using var p = Loaded("eyeshadow1.xml");
        Assert.Contains("Makeup_Alpha(Eyeshadow,0.5)", p.Calls);
        Assert.Contains("Load_Message(create_material_successful_makeup)", p.Calls);
        var m = Layer("Eyeshadow_TL");
        Assert.True(Offline.Shows(m.GetTexture("_MainTex"), "tex/shadowa.png"));
        Assert.True(Offline.Shows(m.GetTexture("_Mask"), "tex/shadowmask.png"));
        Assert.Equal(1f, m.GetFloat("_OpenSF"));
        Assert.Equal(3.5f, m.GetFloat("_Light"));
        // The first change's downloads end after the second change began: they are stale.
        p.Send("Makeup_change_drawing", "Eyeshadow|0");
        p.Send("Makeup_change_drawing", "Eyeshadow|1");
        // The later request's results must win: the shadowb texture and an _OpenSF of 0, not the 1
        // from the first load.
        p.Step(3);
        Assert.True(Offline.Shows(Layer("Eyeshadow_TL").GetTexture("_MainTex"), "tex/shadowb.png"));
        Assert.Equal(0f, Layer("Eyeshadow_TL").GetFloat("_OpenSF"));
    }

    [Theory]
    [InlineData("eyebrow1.xml")]
    [InlineData("eyeline1.xml")]
    [InlineData("eyelash1.xml")]
    [InlineData("blush1.xml")]
    [InlineData("eyeshadow1.xml")]
    [InlineData("mouth1.xml")]
    [InlineData("lenses1.xml")]
    public void ALoadStillDownloadingGivesWayToTheNext(string xml)
    {
        using var p = new Player();
        Offline.Xml(xml);
        p.Send("LoadMakeUp", "makeup/" + xml + "@1");
        // The second send arrives while the first load is still downloading. Across ten frames
        // only one success may be reported, so the first load must be dropped rather than also
        // finishing.
        p.Send("LoadMakeUp", "makeup/" + xml + "@1");
        p.Step(10);
        Assert.Equal(1, p.Calls.Count(c => c == "Load_Message(create_material_successful_makeup)"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void MouthLoadsLipAndGloss()
    {
        using var p = Loaded("mouth1.xml");
        Assert.Contains("Makeup_Alpha(Mouth,0.9)", p.Calls);
        var m = Layer("Mouth_TL");
        Assert.Equal("Sydania/Mouth", m.shader.name);
        Assert.Equal(new Color(0.8f, 0.1f, 0.2f, 0.9f), m.GetColor("_Color"));
        // The mouth layer uses _TEX and _Glo where the other layers use _MainTex.
        Assert.True(Offline.Shows(m.GetTexture("_TEX"), "tex/lip.png"));
        Assert.True(Offline.Shows(m.GetTexture("_Glo"), "tex/gloss.png"));
        Assert.Equal(1.5f, m.GetFloat("_GloLight"));
    }

    [Fact]
    public void SpecialLipReplacesTheMouth()
    {
        using var p = Loaded("mouth1.xml", "speciallip1.xml");
        var m = Layer("Mouth_TL");
        Assert.Equal("Sydania/MouthBiteLips", m.shader.name);
        Assert.Equal(new Color(0.5f, 0f, 0.1f, 0.5f), m.GetColor("_Color2"));
        Assert.True(Offline.Shows(m.GetTexture("_TEX"), "tex/biting.png"));
    }

    [Theory]
    [InlineData("mouth-nogloss.xml")]
    [InlineData("speciallip-nogloss.xml")]
    public void LipWithoutGlossFailsAfterOneRetry(string xml)
    {
        using var p = Loaded(xml);
        // The extra ten frames give the one retry time to run and fail. Exactly one failure
        // message is allowed, and the layer ends up showing the hide material.
        p.Step(10);
        Assert.Empty(Host.Exceptions);
        Assert.Equal(1, p.Calls.Count(c => c == "Load_Message(create_material_failed_makeup)"));
        Assert.Equal("MakeupMaterial_hide", Layer("Mouth_TL").name);
    }

    [Fact]
    public void ContactLensesLoad()
    {
        using var p = Loaded("lenses1.xml");
        Assert.Contains("Load_Message(create_material_successful_makeup)", p.Calls);
        var m = Layer("Contactlenses_TL");
        Assert.True(Offline.Shows(m.GetTexture("_MainTex"), "tex/lens.png"));
        Assert.Equal(0.7f, m.GetFloat("_V"));
    }

    [Fact]
    public void PowderyLoadsIntoSlotZeroKeepingSlotOne()
    {
        using var p = Loaded("powdery1.xml");
        Assert.Contains("Makeup_Alpha(Powdery,0.6)", p.Calls);
        Assert.Contains("Load_Message(create_material_successful_makeup)", p.Calls);
        var m = Layer("Powdery_TL");
        Assert.Equal("Powdery", m.name);
        Assert.Equal(new Color(1f, 0.9f, 0.8f, 0.6f), m.GetColor("_Color"));
        // The powdery layer's _Alpha must be the very texture the powderyManager holds, not a copy
        // of it.
        Assert.Same(Player.Main.powderyManager.Powdery_Alpha, m.GetTexture("_Alpha"));
        // Loading into slot 0 leaves slot 1, named Skin, in place.
        Assert.Equal("Skin", Layer("Powdery_TL", 1).name);
        // No Step follows, so a strength change must take effect at once, changing only the alpha
        // of _Color.
        p.Send("Makeup_AlphaLevel", "Powdery|0.3");
        Assert.Equal(0.3f, Layer("Powdery_TL").GetColor("_Color").a);
    }

    [Fact]
    public void SecondProductReplacesTheFirstAndRelativeUrlGetsApkPrefix()
    {
        using var p = Loaded("eyebrow1.xml");
        Offline.Xml("eyebrow1.xml", "2", "brow2.xml");
        p.Send("LoadMakeUp", "makeup/brow2.xml@2");
        p.Step(5);
        // The name comes from the URL's file name, brow2, while the content is still eyebrow1's,
        // which is why the texture stays eyebrowa.
        Assert.Equal("brow2", Player.Main.eyebrowManager.data.Name);
        Assert.True(Offline.Shows(Layer("Eyebrow_TL").GetTexture("_MainTex"), "tex/eyebrowa.png"));
        // Not cached and not in the APK: the relative url is read from the APK's assets.
        p.Asset("makeup/apk.xml", System.IO.File.ReadAllText(Offline.DataDir + "/makeup/powdery1.xml"));
        // This URL has no "@" part. The data name expected below is "apk" even though the file
        // holds powdery1.xml's content.
        p.Send("LoadMakeUp", "makeup/apk.xml");
        p.Step(5);
        Assert.Equal("apk", Player.Main.powderyManager.data.Name);
    }

    [Theory]
    [InlineData("bad-target.xml")]
    [InlineData("empty.xml")]
    [InlineData("bad-eyeshadow.xml")]
    public void BadXmlIsReported(string xml)
    {
        using var p = Loaded(xml);
        Assert.Contains("Load_Message(load_error_makeup)", p.Calls);
        Assert.Contains(p.Calls, c => c.StartsWith("Log_Message("));
        // A bad file must never report load_finished, only the error and a log line.
        Assert.DoesNotContain("Load_Message(load_finished_makeup)", p.Calls);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EmptyArgumentIsALoadError()
    {
        using var p = new Player();
        p.Send("LoadMakeUp", "");
        p.Step(3);
        Assert.Contains("Load_Message(load_error_makeup)", p.Calls);
    }

    [Fact]
    public void TextureInNoCacheFailsAfterOneRetry()
    {
        using var p = Loaded("missing-texture.xml");
        p.Step(10);
        Assert.Equal(1, p.Calls.Count(c => c == "Load_Message(create_material_failed_makeup)"));
        // Two log lines naming the missing texture mean the first attempt and exactly one retry,
        // followed by a single failure message.
        Assert.Equal(2, p.Calls.Count(c => c.StartsWith("Log_Message(") && c.Contains("tex/nowhere.png")));
        Assert.Equal("MakeupMaterial_hide", Layer("Eyebrow_TL").name);
    }

    [Fact]
    public void OverallMakeUpAppliesSeveralLayersAndEmptyClears()
    {
        using var p = new Player();
        Offline.Xml("eyebrow1.xml");
        Offline.Xml("blush1.xml");
        // The entries are separated by '|'. The expectations differ from a plain load of
        // eyebrow1.xml (eyebrowb and 0.5 rather than eyebrowa and 0.75), so the first entry's
        // extra "+2" part must reach the layer.
        p.Send("OverallMakeUp", "makeup/eyebrow1.xml+2@1|makeup/blush1.xml@1");
        p.Step(20);
        Assert.True(Offline.Shows(Layer("Eyebrow_TL").GetTexture("_MainTex"), "tex/eyebrowb.png"));
        Assert.Equal(0.5f, Layer("Eyebrow_TL").GetColor("_Color").a);
        Assert.True(Offline.Shows(Layer("Blush_TL", 1).GetTexture("_MainTex"), "tex/blusha.png"));
        // An empty list is only checked to end without exceptions.
        p.Send("OverallMakeUp", "");
        p.Step(3);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ChangeDrawingSwitchesTextureAndIgnoresBadIndex()
    {
        using var p = Loaded("eyebrow1.xml", "eyeline1.xml", "eyelash1.xml", "blush1.xml");
        p.Send("Makeup_change_drawing", "Eyebrow|1");
        p.Step(3);
        Assert.Equal("Load_Message(change_material_successful_makeup)", p.Calls.Last());
        Assert.True(Offline.Shows(Layer("Eyebrow_TL").GetTexture("_MainTex"), "tex/eyebrowb.png"));
        // Switching the drawing also switches the strength: drawing 1 gives 0.5, and going back to
        // drawing 0 restores 0.75.
        Assert.Equal(0.5f, Layer("Eyebrow_TL").GetColor("_Color").a);
        int calls = p.Calls.Count;
        p.Send("Makeup_change_drawing", "Eyebrow|x");
        p.Step(3);
        // An unchanged call count shows that a non-numeric index is dropped silently: no message,
        // and the texture stays.
        Assert.Equal(calls, p.Calls.Count);
        Assert.True(Offline.Shows(Layer("Eyebrow_TL").GetTexture("_MainTex"), "tex/eyebrowb.png"));
        // Of two changes made in one frame only the later one lands and is reported.
        foreach (var target in new[] { "Eyebrow", "Eyeline", "Eyelash", "Blush" })
        {
            p.Send("Makeup_change_drawing", target + "|1");
            p.Send("Makeup_change_drawing", target + "|0");
        }
        p.Step(3);
        // Eight requests over four targets must give exactly four successes, one per target.
        Assert.Equal(4, p.Calls.Skip(calls).Count(c => c == "Load_Message(change_material_successful_makeup)"));
        Assert.True(Offline.Shows(Layer("Eyebrow_TL").GetTexture("_MainTex"), "tex/eyebrowa.png"));
        Assert.Equal(0.75f, Layer("Eyebrow_TL").GetColor("_Color").a);
    }

    [Fact]
    public void StrengthIsClampedIgnoredWhenMalformedAndRemembered()
    {
        using var p = Loaded("blush1.xml");
        p.Send("Makeup_AlphaLevel", "Blush|0.4");
        Assert.Equal(0.4f, Layer("Blush_TL", 1).GetColor("_Color").a);
        p.Send("Makeup_AlphaLevel", "Blush|abc");
        // The malformed value "abc" leaves the earlier 0.4 in place.
        Assert.Equal(0.4f, Layer("Blush_TL", 1).GetColor("_Color").a);
        p.Send("Makeup_AlphaLevel", "Blush|7");
        // 7 is clamped to 1.
        Assert.Equal(1f, Layer("Blush_TL", 1).GetColor("_Color").a);
        p.Send("Makeup_AlphaLevel", "Blush|0.3");
        p.Send("LoadMakeUp", "makeup/blush1.xml@1");
        p.Step(5);
        // The strength set before the reload beats the file's own 0.75, both in the report and in
        // the material.
        Assert.Equal("Makeup_Alpha(Blush,0.3)", p.Calls.Last(c => c.StartsWith("Makeup_Alpha")));
        Assert.Equal(0.3f, Layer("Blush_TL", 1).GetColor("_Color").a);
    }

    [Fact]
    public void ShowHideAndRevoke()
    {
        using var p = Loaded("eyebrow1.xml", "mouth1.xml", "blush1.xml");
        // Targets are separated by '|'. Hidden layers show a material named MakeupMaterial_hide,
        // while Blush, which was not named, is untouched.
        p.Send("Makeup_Hide", "Eyebrow|Mouth");
        Assert.Equal("MakeupMaterial_hide", Layer("Eyebrow_TL").name);
        Assert.Equal("MakeupMaterial_hide", Layer("Mouth_TL").name);
        Assert.Equal("Blush", Layer("Blush_TL", 1).name);
        // A strength set while hidden keeps the layer hidden and shows with it.
        p.Send("Makeup_AlphaLevel", "Mouth|0.5");
        p.Send("Makeup_AlphaLevel", "Eyebrow|0.5");
        Assert.Equal("MakeupMaterial_hide", Layer("Eyebrow_TL").name);
        Assert.Equal("MakeupMaterial_hide", Layer("Mouth_TL").name);
        p.Send("Makeup_Show", "All");
        Assert.Equal("Eyebrow", Layer("Eyebrow_TL").name);
        Assert.Equal("Mouth", Layer("Mouth_TL").name);
        Assert.Equal(0.5f, Layer("Mouth_TL").GetColor("_Color").a);
        p.Send("Makeup_Revoke", "Eyebrow");
        // After a revoke, Show no longer brings the layer back.
        p.Send("Makeup_Show", "Eyebrow");
        Assert.Equal("MakeupMaterial_hide", Layer("Eyebrow_TL").name);
        p.Send("Makeup_Revoke", "All");
        Assert.Equal("MakeupMaterial_hide", Layer("Blush_TL", 1).name);
        // Revoking all hides only Blush's makeup slot. Slot 0 keeps the Skin material.
        Assert.Equal("Skin", Layer("Blush_TL", 0).name);
        Assert.Equal("MakeupMaterial_hide", Layer("Mouth_TL").name);
        Assert.Empty(Host.Exceptions);
    }
}
