// The host example: plays the phone. It sets the player's paths, builds the scenes, loads
// "Start", steps frames and reads commands from standard input, one a line:
//   <Method> [argument]       sent to the "Main" object, as UnitySendMessage does
//   step [n]                  runs n frames (default 1)
//   touch <phase> x,y [x,y..] holds these touches (phase Began, Moved, Stationary or Ended)
//   release                   lifts every finger
//   click <object>            clicks the Button on the named object
//   slide <object> <value>    moves the Slider on the named object
//   where <object>            prints the named object's world position and scale
//   materials [object]        prints the materials of the renderers, NormalFilterBehaviours and
//                             UI Images/RawImages under the object (default Face)
//   quit                      quits the application (OnApplicationQuit, OnDestroy) and ends
// Every call the activity receives is printed as "activity: Method(args)", every Toast as
// "toast: text".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    const string Usage = "usage: example [--data DIR] [--apk DIR] [--face FILE] [--server URL] [--platform Android|LinuxPlayer] [--frames N]";

    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string data = Path.Combine(Path.GetTempPath(), "makeup-example");
        string apk = AppContext.BaseDirectory;
        int frames = 10;
        for (int i = 0; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--data": data = value; i++; break;
                case "--apk": apk = value; i++; break;
                case "--face": setenv("TRACKER_FACE", Path.GetFullPath(value), 1); i++; break;
                case "--server": Host.Servers["https://storage.example/"] = value.TrimEnd('/') + "/"; i++; break;
                case "--platform": Application.platform = Enum.Parse<RuntimePlatform>(value); i++; break;
                case "--frames": frames = int.Parse(value); i++; break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
        }
        Application.persistentDataPath = Path.GetFullPath(data);
        Application.dataPath = Path.GetFullPath(apk).TrimEnd('/');
        Application.streamingAssetsPath = Application.dataPath + "/assets";
        Directory.CreateDirectory(Application.persistentDataPath);

        Host.ActivityCall = (method, a) => Console.WriteLine("activity: " + method + "(" + string.Join(", ", a.Select(Show)) + ")");
        Host.Toast = text => Console.WriteLine("toast: " + text);
        Scenes.Register();
        Host.LoadScene("Start");
        Host.Step(frames);

        string line;
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            int space = line.IndexOf(' ');
            string word = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? null : line.Substring(space + 1).Trim();
            try { Run(word, rest); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        return 0;
    }

    static string Show(object o) => o is AndroidJavaRunnable ? "<runnable>" : o is float f ? f.ToString("0.###") : o?.ToString() ?? "null";

    static GameObject Named(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name);

    static void Run(string word, string rest)
    {
        switch (word)
        {
            case "step":
                Host.Step(rest == null ? 1 : int.Parse(rest));
                break;
            case "touch":
                string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var phase = Enum.Parse<TouchPhase>(parts[0]);
                Input.touches = parts.Skip(1).Select((p, i) =>
                {
                    var xy = p.Split(',');
                    return new Touch { fingerId = i, phase = phase, position = new Vector2(float.Parse(xy[0]), float.Parse(xy[1])) };
                }).ToArray();
                break;
            case "release":
                Input.touches = new Touch[0];
                break;
            case "click":
                Named(rest).GetComponent<Button>().onClick.Invoke();
                break;
            case "slide":
                int cut = rest.LastIndexOf(' ');
                Named(rest.Substring(0, cut)).GetComponent<Slider>().value = float.Parse(rest.Substring(cut + 1));
                break;
            case "where":
                var t = Named(rest).transform;
                Console.WriteLine(rest + ": position " + Fmt(t.position) + " scale " + Fmt(t.lossyScale) + " euler " + Fmt(t.eulerAngles));
                break;
            case "materials":
                var root = Named(rest ?? "Face");
                foreach (var r in root.GetComponentsInChildren<Renderer>())
                    Console.WriteLine(r.gameObject.name + ": " + string.Join(" | ", r.materials.Select(Describe)));
                foreach (var f in root.GetComponentsInChildren<NormalFilterBehaviour>())
                    Console.WriteLine(f.gameObject.name + ": " + Describe(f.RenderMaterial));
                foreach (var g in root.GetComponentsInChildren<Graphic>().Where(g => g is Image || g is RawImage))
                    Console.WriteLine(g.gameObject.name + ": " + Describe(g.material));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Named("Main").SendMessage(word, rest ?? string.Empty);
                break;
        }
    }

    static string Fmt(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", v.x, v.y, v.z);

    static string Describe(Material m)
    {
        if (m == null) return "none";
        var props = m.PropertyNames.OrderBy(n => n).Select(n =>
        {
            object v = m.GetProperty(n);
            return n + "=" + (v is Texture tex ? (tex == null ? "none" : tex.name + " " + tex.width + "x" + tex.height) : v is float f ? f.ToString("0.###", CultureInfo.InvariantCulture) : v?.ToString());
        });
        return m.name + " [" + m.shader?.name + "] " + string.Join(" ", props);
    }
}
