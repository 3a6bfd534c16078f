/*
 * Tests drive the glasses try-on flow through a Player. Each test writes a bundle with
 * GlassesBundle, then either sends TryGlasses or calls reqTryGlasses directly, steps frames, and
 * checks the model that Player.Main.resourceManager holds. The Worn and On helpers read through
 * Player.Main, so they always follow the most recently created Player. Touch input goes through
 * the static Input.touches field, which every Touch call replaces before stepping a single frame,
 * so leftover touches carry over into whatever Player steps next.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GlassesTests
{
    static GameObject Worn => Player.Main.resourceManager.TryModel_1;
    static Material On(string part) => Worn.transform.Find(part).GetComponent<MeshRenderer>().material;

    static Player Wearing(string name = "G1", string material = "")
    {
        var p = new Player();
        // The message is the path GlassesBundle.Write returns, then "+1+", then the material name.
        // With the default empty name, the first test expects the first material.
        p.Send("TryGlasses", GlassesBundle.Write(p, name + ".rendato", GlassesBundle.Outer(GlassesBundle.Inner(GlassesBundle.Json(name)))) + "+1+" + material);
        p.Step(2);
        return p;
    }

    [Fact]
    public void TryGlassesWearsTheModelAndReplacesTheFirst()
    {
        using var p = Wearing("G1");
        Assert.Equal("SDK2NativeLoadedStateForModel(加载成功)", p.Calls.Last());
        Assert.Equal("G1", Worn.name);
        Assert.Same(Player.Main.resourceManager.TryModel_1_parent, Worn.transform.parent);
        // A scale of 100 is the baseline for the pinch test: 100 + 3 gives 103, and the cap of 120
        // is 100 + 20.
        Assert.Equal(new Vector3(100, 100, 100), Worn.transform.localScale);
        Assert.Same(Player.Main.resourceManager.OccluderMask, On("occluder_mask"));
        var frame = On("Frame");
        Assert.Equal("Standard", frame.shader.name);
        Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 1f), frame.GetColor("_Color"));
        Assert.Equal(0.25f, frame.GetFloat("_Metallic"));
        Assert.Equal("frame_tex", frame.GetTexture("_MainTex").name);
        var lens = On("Lens");
        Assert.Equal("Sydania/len", lens.shader.name);
        Assert.Equal(0.4f, lens.GetFloat("_Opacty"));
        Assert.NotNull(Worn.transform.Find("Frame").GetComponent<BoxCollider>());

        // A second pair must replace the first, so only one DataStorageForModel stays under the
        // parent, and gold gives the frame a different shader.
        p.Send("TryGlasses", GlassesBundle.Write(p, "G2.rendato", GlassesBundle.Outer(GlassesBundle.Inner(GlassesBundle.Json("G2")))) + "+1+gold");
        p.Step(2);
        Assert.Equal("G2", Worn.name);
        Assert.Single(Player.Main.resourceManager.TryModel_1_parent.GetComponentsInChildren<DataStorageForModel>());
        Assert.Equal("Sydania/Standard (Specular setup)", On("Frame").shader.name);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void MaterialSwitchAndUnknownNameFallsBackToFirst()
    {
        using var p = Wearing();
        p.Send("LoadMaterialForTryGlasses", "gold");
        Assert.Equal(new Color(0.9f, 0.7f, 0.2f, 1f), On("Frame").GetColor("_Color"));
        Assert.Equal(3000, On("Frame").renderQueue);
        p.Send("LoadMaterialForTryGlasses", "silver");
        // "silver" is not among the materials, so the first one comes back, with the 0.1 grey
        // colour and materialIndex 0.
        Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 1f), On("Frame").GetColor("_Color"));
        Assert.Equal(0, Worn.GetComponent<DataStorageForModel>().materialIndex);
    }

    [Theory]
    [InlineData("Glasses")]
    [InlineData("OverallMakeup")]
    [InlineData("All")]
    public void RevokeRemovesTheGlasses(string what)
    {
        using var p = Wearing();
        p.Send("Makeup_Revoke", what);
        p.Step();
        Assert.Null(Worn);
        Assert.Empty(Player.Main.resourceManager.TryModel_1_parent.GetComponentsInChildren<DataStorageForModel>());
    }

    [Fact]
    public void ErrorsAreReportedNotThrown()
    {
        using var p = new Player();
        var rm = Player.Main.resourceManager;
        var states = new System.Collections.Generic.List<ModelLoadedStateManager>();
        // Each callback appends its state, and the final assert fixes the expected order. The
        // empty path and the missing jar path give LoadError, a bundle holding only a texture
        // gives LoadNull, and bundles lacking the json or the model give LoadIncomplete.
        rm.reqTryGlasses("", 1, null, (s, text) => states.Add(s));
        rm.reqTryGlasses("jar:file://" + Application.dataPath + "!/assets/none.rendato", 1, null, (s, text) => states.Add(s));
        p.Step(2);
        rm.reqTryGlasses("file://" + p.Assets + "/" + GlassesBundle.Write(p, "plain.rendato", AssetBundle.Build(new[] { ("texture", "t", new Texture2D(2, 2).EncodeToPNG()) })), 1, null, (s, text) => states.Add(s));
        p.Step(2);
        rm.reqTryGlasses("file://" + p.Assets + "/" + GlassesBundle.Write(p, "nojson.rendato", GlassesBundle.Outer(GlassesBundle.Inner(null))), 1, null, (s, text) => states.Add(s));
        rm.reqTryGlasses("file://" + p.Assets + "/" + GlassesBundle.Write(p, "nomodel.rendato", GlassesBundle.Outer(GlassesBundle.Inner(GlassesBundle.Json("X"), false))), 1, null, (s, text) => states.Add(s));
        p.Step(2);
        Assert.Equal(new[] { ModelLoadedStateManager.LoadError, ModelLoadedStateManager.LoadError, ModelLoadedStateManager.LoadNull, ModelLoadedStateManager.LoadIncomplete, ModelLoadedStateManager.LoadIncomplete }, states);
        Assert.Null(rm.TryModel_1);
        Assert.Empty(Host.Exceptions);
    }

    static void Touch(Player p, TouchPhase phase, params (float x, float y)[] points)
    {
        // Each finger's fingerId is its index in points, so the first point is always finger 0.
        Input.touches = points.Select((t, i) => new Touch { fingerId = i, phase = phase, position = new Vector2(t.x, t.y) }).ToArray();
        p.Step();
    }

    [Fact]
    public void PinchScalesByOnePerStepWithinTwentyOfModelSize()
    {
        using var p = Wearing();
        Touch(p, TouchPhase.Began, (400, 900));
        // The second finger lands: its first position is the baseline.
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = new Vector2(400, 900) }, new Touch { fingerId = 1, phase = TouchPhase.Began, position = new Vector2(600, 900) } };
        p.Step();
        // Each step widens the gap between the fingers by 40 pixels, 20 per finger, and the scale
        // is expected to rise by exactly 1 per step: three steps take 100 to 103.
        for (int i = 1; i <= 3; i++)
            Touch(p, TouchPhase.Moved, (400 - 20 * i, 900), (600 + 20 * i, 900));
        Assert.Equal(103f, Worn.transform.localScale.x);
        // Thirty-seven more steps would reach 140 at one per step, but the scale is expected to
        // stop at 120.
        for (int i = 4; i <= 40; i++)
            Touch(p, TouchPhase.Moved, (400 - 20 * i, 900), (600 + 20 * i, 900));
        Assert.Equal(120f, Worn.transform.localScale.x);
        // Dropping the gap from 1800 pixels back to 240 is expected to lower the scale by just
        // one, to 119.
        Touch(p, TouchPhase.Moved, (380, 900), (620, 900));
        Assert.Equal(119f, Worn.transform.localScale.x);
    }

    [Fact]
    public void DragMovesAlongTheDominantAxisWithinLimitsButNotMeitong()
    {
        using var p = Wearing();
        Touch(p, TouchPhase.Began, (540, 960));
        Touch(p, TouchPhase.Moved, (520, 960));
        Assert.Equal(0f, Worn.transform.localPosition.x);
        // The point (500, 950) lies 40 pixels from the start in x but only 10 in y, so ten repeats
        // are expected to move x alone, to 0.001.
        for (int i = 0; i < 10; i++) Touch(p, TouchPhase.Moved, (500, 950));
        Assert.Equal(0.001f, Worn.transform.localPosition.x, 5);
        Assert.Equal(0f, Worn.transform.localPosition.y);
        // Three hundred more repeats are expected to stop at 0.018 rather than keep growing.
        for (int i = 0; i < 300; i++) Touch(p, TouchPhase.Moved, (500, 950));
        Assert.Equal(0.018f, Worn.transform.localPosition.x, 3);
        // Clears the touches so the next Player does not begin with the leftover move.
        Input.touches = new Touch[0];

        // A model named Meitong is expected not to move at all, even under a 100-pixel vertical
        // drag.
        using var m = Wearing("Meitong");
        Touch(m, TouchPhase.Began, (540, 960));
        for (int i = 0; i < 5; i++) Touch(m, TouchPhase.Moved, (540, 1060));
        Assert.Equal(Vector3.zero, Worn.transform.localPosition);
    }
}
