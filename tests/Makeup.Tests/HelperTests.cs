using System.IO;
using System.Linq;
using UnityEngine;
using UnitySDKs;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Every pixel of the w by h texture is c, so a test can read back any position and get the
    /// same source colour.
    /// </summary>
    static Texture2D Filled(Color c, int w = 2, int h = 2)
    {
        var t = new Texture2D(w, h);
        t.SetPixels(Enumerable.Repeat(c, w * h).ToArray());
        return t;
    }

    /// <summary>
    /// Compares all four channels to four decimal places, because blended values such as 0.5 × 0.6
    /// need not be exact in float.
    /// </summary>
    static void Near(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 4);
        Assert.Equal(expected.g, actual.g, 4);
        Assert.Equal(expected.b, actual.b, 4);
        Assert.Equal(expected.a, actual.a, 4);
    }

    [Fact]
    public void BlendTextureLaysEachTextureOverTheLast()
    {
        var back = Filled(new Color(1, 0, 0, 1));
        // With a single texture, BlendTexture returns that same object rather than a new one.
        Assert.Same(back, ImageHelpers.BlendTexture(back));
        var half = Filled(new Color(0, 0, 1, 0.5f));
        // Half-alpha blue over opaque red gives 0.5 of each colour and alpha 0.5 + 1 × (1 − 0.5) =
        // 1, as in ordinary over compositing.
        Near(new Color(0.5f, 0, 0.5f, 1), ImageHelpers.BlendTexture(back, half).GetPixel(1, 1));
        var clearBack = Filled(new Color(0, 1, 0, 0));
        // Over a fully transparent back only the top layer remains, so the result is blue at alpha
        // 0.5.
        Near(new Color(0, 0, 1, 0.5f), ImageHelpers.BlendTexture(clearBack, half).GetPixel(0, 0));
        var green = Filled(new Color(0, 1, 0, 0.5f));
        // Layers apply in argument order. Blue over red gives (0.5, 0, 0.5, 1), and half green
        // over that halves each channel and adds 0.5 to green, giving (0.25, 0.5, 0.25, 1).
        Near(new Color(0.25f, 0.5f, 0.25f, 1), ImageHelpers.BlendTexture(back, half, green).GetPixel(0, 1));
    }

    [Fact]
    public void ColorFromGrayMaskAndOverlap()
    {
        var mask = Filled(new Color(0.5f, 0.5f, 0.5f, 1));
        mask.SetPixel(0, 0, new Color(0, 0, 0, 1));
        // The grey level of each mask pixel scales the given alpha while the RGB stays the tint.
        // Grey pixels get 0.5 × 0.6 = 0.3 and the black pixel gets 0.
        var colored = ImageHelpers.GetColorTextureFromGrayImage(mask, new Color(0.2f, 0.4f, 0.6f, 1f), 0.6f);
        Near(new Color(0.2f, 0.4f, 0.6f, 0.3f), colored.GetPixel(1, 1));
        Near(new Color(0.2f, 0.4f, 0.6f, 0f), colored.GetPixel(0, 0));

        // Against the 0.8 grey base each expected colour channel is 0.4 + 0.6 × overlay, so 0.5
        // gives 0.7, 1 gives 1 and 0 gives 0.4.
        var overlap = ImageHelpers.OverlapImage_SF(Filled(new Color(0.8f, 0.8f, 0.8f, 1)), Filled(new Color(0.5f, 1, 0, 1)));
        Near(new Color(0.7f, 1f, 0.4f, 1.25f), overlap.GetPixel(0, 0));
    }

    [Fact]
    public void SplineKeepsEndsAndAddsFourPointMidpoints()
    {
        var line = Enumerable.Range(0, 4).Select(i => new Vector3(i, 2 * i, 0)).ToArray();
        // Four control points become seven: the originals at even indices and one new point
        // between each neighbouring pair.
        var result = new Spline().CalcSpline(line);
        Assert.Equal(7, result.Length);
        Assert.Equal(line[0], result[0]);
        Assert.Equal(line[3], result[6]);
        // On a straight line the inserted point is the plain midpoint of points 1 and 2.
        Assert.Equal(new Vector3(1.5f, 3f, 0), result[3]);
        Assert.Equal(line[2], result[4]);

        var bent = new[] { new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(2, 0, 0), new Vector3(3, 1, 0) };
        // Middle point: -1/16, 9/16, 9/16, -1/16 of the four around it.
        Assert.Equal(new Vector3(1.5f, 0.5f, 0), new Spline().CalcSpline(bent)[3]);
        // At the ends the first and last points stand in for the missing neighbour.
        Assert.Equal(new Vector3(0.4375f, 0.5625f, 0), new Spline().CalcSpline(bent)[1]);
    }

    [Fact]
    public void ImageLoadingUsesCacheReportsEmptyAndRetriesErrors()
    {
        using var p = new Player();
        // Offline.Texture writes a PNG for this path into the cache, so the load is expected to
        // find it there, without a download, within two frames.
        Offline.Texture("tex/icon.png");
        var mb = Player.Main.resourceManager;
        Texture2D got = null;
        bool called = false;
        UnitySDK_WWW.LoadImageFromCacheOrDownload(mb, "tex/icon.png", true, t => { got = t; called = true; });
        p.Step(2);
        Assert.True(called);
        Assert.True(Offline.Shows(got, "tex/icon.png"));

        called = false;
        // A blank url makes LoadImage call back at once, before any step, with a null texture.
        UnitySDK_WWW.LoadImage(mb, " ", true, t => { got = t; called = true; });
        Assert.True(called);
        Assert.Null(got);

        int calls = 0;
        // A bare relative path with the extra argument 2 is expected to fail. After ten frames the
        // callback has run exactly once with null, and exactly one Log_Message activity call names
        // the path.
        UnitySDK_WWW.LoadImage(mb, "tex/icon.png", true, t => { got = t; calls++; }, 2);
        p.Step(10);
        Assert.Equal(1, calls);
        Assert.Null(got);
        Assert.Equal(1, p.Calls.Count(c => c.StartsWith("Log_Message(") && c.Contains("tex/icon.png")));
    }

    [Fact]
    public void TimeoutCallbackRunsAfterItsSecondsUnlessStateWasAsked()
    {
        using var p = new Player();
        var mb = Player.Main.resourceManager;
        var www = new WWW("file:///nowhere");
        int fired = 0;
        // Both libraries' Timeout run on a request that never completes. At the thirtieth of a
        // second per step that the RotateScript test implies, one second has not passed at step 20
        // but has by step 32.
        var sdk = UnitySDK_WWW.Timeout(www, mb, 1, () => fired++);
        var ai = UnityAI_WWW.Timeout(www, mb, 1, () => fired++);
        p.Step(20);
        Assert.Equal(0, fired);
        p.Step(12);
        Assert.Equal(2, fired);
        // Once the callback has fired, GetState reports true for each handle.
        Assert.True(UnitySDK_WWW.GetState(www, mb, sdk) && UnityAI_WWW.GetState(www, mb, ai));

        var asked1 = UnitySDK_WWW.Timeout(www, mb, 1, () => fired++);
        var asked2 = UnityAI_WWW.Timeout(www, mb, 1, () => fired++);
        // Asking GetState before the time is up returns false. As the following steps show, it
        // also stops the callback while still setting the handle's timeout flag.
        Assert.False(UnitySDK_WWW.GetState(www, mb, asked1));
        Assert.False(UnityAI_WWW.GetState(www, mb, asked2));
        p.Step(40);
        Assert.Equal(2, fired);
        Assert.True(asked1.timeout && asked2.timeout);
    }

    [Fact]
    public void CacheFoldersAndClear()
    {
        using var p = new Player();
        string cache = UnitySDK.unitysdk_persistentDataPath_cache;
        string texture = UnitySDK.unitysdk_texture_cache, utilities = UnitySDK.unitysdk_utilities_cache, language = UnitySDK.unitysdk_language_cache;
        // Starting a Player creates the cache root along with its texture, utilities and language
        // folders.
        Assert.True(new[] { cache, texture, utilities, language }.All(Directory.Exists));
        // With no argument, clear removes the three sub-folders but keeps the cache root.
        UnitySDK.clear();
        Assert.False(Directory.Exists(texture) || Directory.Exists(utilities) || Directory.Exists(language));
        Assert.True(Directory.Exists(cache));

        File.WriteAllText(cache + "/a.txt", "a");
        Directory.CreateDirectory(cache + "/sub/deeper");
        // A blank path deletes nothing, while a file path deletes that file and a folder path
        // deletes the folder with everything nested in it.
        UnitySDK.clear(" ");
        Assert.True(File.Exists(cache + "/a.txt"));
        UnitySDK.clear(cache + "/a.txt");
        Assert.False(File.Exists(cache + "/a.txt"));
        UnitySDK.clear(cache + "/sub");
        Assert.False(Directory.Exists(cache + "/sub"));
    }

    [Fact]
    public void RotateScriptAndLoadingObjects()
    {
        using var p = new Player();
        var spin = new GameObject("spin").AddComponent<RotateScript>();
        spin.v = new Vector3(0, 30, 0);
        p.Step(3);
        // 30 degrees per second over three steps gives 3 degrees, so each step advances the clock
        // by a thirtieth of a second.
        Assert.Equal(3f, spin.transform.localEulerAngles.y, 3);

        Loading.target = new GameObject("target");
        var loading = new GameObject("loading").AddComponent<Loading>();
        // destroyLoading clears the static target, destroys that target object and destroys the
        // Loading object. Unity's == null overload reports destroyed objects as null.
        Loading.destroyLoading();
        Assert.Null(Loading.target);
        Assert.True(loading == null);
        Assert.True(GameObject.Find("target") == null);
    }
}

public class ImageServerTests
{
    [Fact]
    public void DownloadedImageIsWrittenToTheCache()
    {
        using var p = new Player();
        // Binding to port 0 lets the OS choose a free port, which is read and then released so
        // HttpListener can take it.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new System.Net.HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        byte[] png = new Texture2D(5, 3).EncodeToPNG();
        // Serves the PNG for a single request on a background task and returns the request path
        // for the assertion.
        var served = System.Threading.Tasks.Task.Run(() =>
        {
            var context = listener.GetContext();
            context.Response.OutputStream.Write(png, 0, png.Length);
            context.Response.Close();
            return context.Request.Url.AbsolutePath;
        });
        // Requests aimed at the storage base URL go to the local listener instead.
        Host.Servers["https://storage.example/"] = "http://127.0.0.1:" + port + "/";
        Texture2D got = null;
        UnitySDKs.UnitySDK_WWW.LoadImageFromCacheOrDownload(Player.Main.resourceManager, "tex/new.png", false, t => got = t);
        p.Step(3);
        listener.Stop();
        // The image is requested under /v1/images/ plus its relative path, and its bytes land
        // unchanged in the cache under that same relative path.
        Assert.Equal("/v1/images/tex/new.png", served.Result);
        Assert.Equal((5, 3), (got.width, got.height));
        Assert.Equal(png, File.ReadAllBytes(UnitySDKs.UnitySDK.unitysdk_persistentDataPath_cache + "/tex/new.png"));
    }
}
