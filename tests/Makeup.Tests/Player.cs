/*
 * Provides the test harness. Player sets up a fresh phone-like run for each test, Offline seeds
 * the download cache with XML and textures, and GlassesBundle builds glasses bundles. Host is
 * static and shared, so Player resets it both on creation and in Dispose, and the assembly
 * attribute stops tests from running over it in parallel. A test creates a Player inside using and
 * may prepare files through the before hook. It then drives the scene with Send and Step and
 * inspects Calls, Toasts and Host.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the phone for a test: fresh folders for persistentDataPath and the unpacked APK, the
/// scenes the example builds, "Start" loaded and the frames stepped; records every activity call.
/// </summary>
public sealed class Player : IDisposable
{
    /// <summary>
    /// Each activity call from the app, recorded as method(arg1,arg2) with invariant formatting so
    /// tests can match exact strings.
    /// </summary>
    public readonly List<string> Calls = new List<string>();
    public readonly List<string> Toasts = new List<string>();
    /// <summary>
    /// Data is the persistentDataPath and Assets the streamingAssetsPath, both under this run's
    /// temporary root.
    /// </summary>
    public readonly string Data, Assets;
    readonly string root;

    public Player(string face = "pose 0 0 0.5 0 0 0", Action<Player> before = null, int frames = 10)
    {
        // Invariant culture makes float parsing and formatting, such as 0.4 in setting strings and
        // labels, independent of the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.Reset();
        // A GUID in the folder name keeps each run's files apart, so one test's cache or
        // PlayerPrefs cannot reach the next.
        root = Path.Combine(Path.GetTempPath(), "makeup-tests-" + Guid.NewGuid().ToString("N"));
        Data = Path.Combine(root, "data");
        Assets = Path.Combine(root, "apk", "assets");
        Directory.CreateDirectory(Data);
        Directory.CreateDirectory(Assets);
        // Copies the built test assets into the fake APK before anything reads them.
        foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "assets")))
            File.Copy(f, Path.Combine(Assets, Path.GetFileName(f)));
        Application.persistentDataPath = Data;
        Application.dataPath = Path.Combine(root, "apk");
        Application.streamingAssetsPath = Assets;
        // Android is the default platform. A before hook can change it, because scenes load only
        // after the hook runs.
        Application.platform = RuntimePlatform.Android;
        Screen.SetResolution(1080, 1920, true);
        Face(face);
        Host.ActivityCall = (m, a) => Calls.Add(m + "(" + string.Join(",", a.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture))) + ")");
        Host.Toast = t => Toasts.Add(t);
        // The hook runs after paths and host hooks are set but before any scene loads, so any
        // files, PlayerPrefs or platform it changes are in place at startup.
        before?.Invoke(this);
        Scenes.Register();
        Host.LoadScene("Start");
        // Runs the given number of frames, ten by default, so start-up work is finished before the
        // test inspects anything.
        Host.Step(frames);
    }

    /// <summary>Writes the face the tracker stand-in reads (null: no face in view).</summary>
    public void Face(string text) => File.WriteAllText(Path.Combine(Assets, "face.txt"), text ?? "");

    /// <summary>
    /// Writes a text file at a relative path inside the APK assets, creating parent folders as
    /// needed.
    /// </summary>
    public void Asset(string path, string text)
    {
        string full = Path.Combine(Assets, path);
        Directory.CreateDirectory(Path.GetDirectoryName(full));
        File.WriteAllText(full, text);
    }

    /// <summary>
    /// Delivers a message with a string argument to the Main object, the way the native side does.
    /// </summary>
    public void Send(string method, string argument = "") => GameObject.Find("Main").SendMessage(method, argument);
    public void Step(int frames = 1) => Host.Step(frames);
    public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
    public static MainManager Main => MainManager.Instance;

    public void Dispose()
    {
        // Host is reset before the files are deleted. An IOException during the delete is ignored
        // so that clean-up cannot fail a test.
        Host.Reset();
        try { Directory.Delete(root, true); } catch (IOException) { }
    }
}

/// <summary>
/// Puts makeup XML from Data/makeup into the cache under persistentDataPath, as a run without
/// network must, with a small PNG for every tex/*.png it names (each a colour of its own).
/// </summary>
public static class Offline
{
    public static string DataDir => Path.Combine(AppContext.BaseDirectory, "Data");

    public static void Xml(string file, string version = "1", string asName = null)
    {
        string cache = UnitySDKs.UnitySDK.unitysdk_persistentDataPath_cache;
        Directory.CreateDirectory(cache + "/xml");
        string text = File.ReadAllText(Path.Combine(DataDir, "makeup", file));
        File.WriteAllText(cache + "/xml/" + (asName ?? file) + "." + version, text);
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(text, @"tex/[\w-]+\.png"))
            if (m.Value != "tex/nowhere.png") Texture(m.Value);
    }

    public static void Texture(string path)
    {
        string full = UnitySDKs.UnitySDK.unitysdk_persistentDataPath_cache + "/" + path;
        Directory.CreateDirectory(Path.GetDirectoryName(full));
        var t = new Texture2D(2, 2);
        t.SetPixels(Enumerable.Repeat(ColorOf(path), 4).ToArray());
        File.WriteAllBytes(full, t.EncodeToPNG());
    }

    public static Color ColorOf(string path)
    {
        // Hashes the path with seed 17 and multiplier 31, then uses the hash's low three bytes as
        // R, G and B, so each path gets a fixed colour.
        int h = path.Aggregate(17, (a, c) => a * 31 + c);
        return new Color((h & 255) / 255f, ((h >> 8) & 255) / 255f, ((h >> 16) & 255) / 255f, 1f);
    }

    /// <summary>
    /// Exact comparison works because each channel is a multiple of 1/255, which an 8-bit PNG
    /// stores unchanged.
    /// </summary>
    public static bool Shows(Texture t, string path) => t is Texture2D t2 && t2.GetPixel(0, 0) == ColorOf(path);
}

/// <summary>
/// Builds glasses bundles in the engine stand-in's container format: an outer bundle whose one
/// TextAsset holds the inner bundle XOR-encoded with the key ResourceManager holds; the inner one
/// holds the model (Frame, Lens, occluder_mask), the header|material|... JSON and the textures.
/// </summary>
public static class GlassesBundle
{
    /// <summary>
    /// Format string for a Standard material. Doubled braces are literal JSON braces, and {0} to
    /// {3} take the shader, rendering mode, main texture and colour.
    /// </summary>
    const string Standard = "{{\"Shader\":\"{0}\",\"RenderingMode\":\"{1}\",\"_MainTex\":\"{2}\",\"_Color\":\"{3}\",\"_MetallicGlossMap\":\"null\",\"_Metallic\":0.25,\"_Glossiness\":0.5,\"_BumpMap\":\"null\",\"_ParallaxMap\":\"null\",\"_OcclusionMap\":\"null\",\"_EmissionMap\":\"null\",\"_EmissionColor\":\"RGBA(0, 0, 0, 1)\",\"_DetailMask\":\"null\",\"_DetailAlbedoMap\":\"null\",\"_DetailNormalMap\":\"null\",\"_DetailNormalMapScale\":1.0,\"_UVSec\":0.0}}";
    const string Len = "{\"Shader\":\"Sydania/len\",\"_Albedo_Color\":\"RGBA(0.2, 0.3, 0.4, 0.5)\",\"_Opacty\":0.4,\"_Gloss\":0.8,\"_Cutoff\":0.1,\"_Metallic\":0.3,\"_Cube\":\"null\"}";

    /// <summary>
    /// A single material entry: its name, plus an array that maps %Frame% to the formatted Standard
    /// properties and %Lens% to the fixed lens properties.
    /// </summary>
    public static string Material(string name, string shader, string mode, string color) =>
        "{\"materialName\":\"" + name + "\",\"materialArray\":[{\"%Frame%\":[" + string.Format(Standard, shader, mode, "frame_tex", color) + "]},{\"%Lens%\":[" + Len + "]}]}";

    /// <summary>
    /// The header and two materials, joined with '|' in the header|material|... layout.
    /// </summary>
    public static string Json(string glassesName) => "{\"glassesName\":\"" + glassesName + "\"}|"
        + Material("black", "Standard", "Opaque", "RGBA(0.1, 0.1, 0.1, 1)") + "|" + Material("gold", "Sydania/Standard (Specular setup)", "Fade", "RGBA(0.9, 0.7, 0.2, 1)");

    /// <summary>
    /// model false leaves out the mesh hierarchy and a null json leaves out the config entry, which
    /// lets tests build incomplete bundles. The frame_tex texture is always added.
    /// </summary>
    public static byte[] Inner(string json, bool model = true)
    {
        var entries = new System.Collections.Generic.List<(string, string, byte[])>();
        if (model) entries.Add(("model", "glasses", System.Text.Encoding.UTF8.GetBytes("G\nG/Frame MeshRenderer\nG/Lens MeshRenderer\nG/occluder_mask MeshRenderer\n")));
        if (json != null) entries.Add(("text", "config", System.Text.Encoding.UTF8.GetBytes(json)));
        entries.Add(("texture", "frame_tex", new Texture2D(3, 3).EncodeToPNG()));
        return AssetBundle.Build(entries);
    }

    public static byte[] Outer(byte[] inner)
    {
        // Reads the non-public password field of the live ResourceManager by reflection, so a
        // Player must already be running.
        string key = (string)typeof(ResourceManager).GetField("password", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(MainManager.Instance.resourceManager);
        // XORs byte i with key character i mod the key length, repeating the key across the whole
        // inner bundle.
        byte[] coded = inner.Select((b, i) => (byte)(b ^ key[i % key.Length])).ToArray();
        return AssetBundle.Build(new[] { ("text", "data", coded) });
    }

    /// <summary>Writes the bundle into the APK's assets; returns the relative url TryGlasses takes.</summary>
    public static string Write(Player p, string name, byte[] bundle)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(p.Assets, name)));
        File.WriteAllBytes(Path.Combine(p.Assets, name), bundle);
        return name;
    }
}
