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
    public readonly List<string> Calls = new List<string>();
    public readonly List<string> Toasts = new List<string>();
    public readonly string Data, Assets;
    readonly string root;

    public Player(string face = "pose 0 0 0.5 0 0 0", Action<Player> before = null, int frames = 10)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.Reset();
        root = Path.Combine(Path.GetTempPath(), "makeup-tests-" + Guid.NewGuid().ToString("N"));
        Data = Path.Combine(root, "data");
        Assets = Path.Combine(root, "apk", "assets");
        Directory.CreateDirectory(Data);
        Directory.CreateDirectory(Assets);
        Application.persistentDataPath = Data;
        Application.dataPath = Path.Combine(root, "apk");
        Application.streamingAssetsPath = Assets;
        Application.platform = RuntimePlatform.Android;
        Screen.SetResolution(1080, 1920, true);
        Face(face);
        Host.ActivityCall = (m, a) => Calls.Add(m + "(" + string.Join(",", a.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture))) + ")");
        Host.Toast = t => Toasts.Add(t);
        before?.Invoke(this);
        Scenes.Register();
        Host.LoadScene("Start");
        Host.Step(frames);
    }

    /// <summary>Writes the face the tracker stand-in reads (null: no face in view).</summary>
    public void Face(string text) => File.WriteAllText(Path.Combine(Assets, "face.txt"), text ?? "");

    public void Asset(string path, string text)
    {
        string full = Path.Combine(Assets, path);
        Directory.CreateDirectory(Path.GetDirectoryName(full));
        File.WriteAllText(full, text);
    }

    public void Send(string method, string argument = "") => GameObject.Find("Main").SendMessage(method, argument);
    public void Step(int frames = 1) => Host.Step(frames);
    public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
    public static MainManager Main => MainManager.Instance;

    public void Dispose()
    {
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
        int h = path.Aggregate(17, (a, c) => a * 31 + c);
        return new Color((h & 255) / 255f, ((h >> 8) & 255) / 255f, ((h >> 16) & 255) / 255f, 1f);
    }

    public static bool Shows(Texture t, string path) => t is Texture2D t2 && t2.GetPixel(0, 0) == ColorOf(path);
}
