// Stand-in for the Unity engine's platform services: Application (paths set by the host), Screen,
// PlayerPrefs (a file under persistentDataPath), Input (touches the host injects), Resources,
// Caching, WebCamTexture.devices (a front and a back camera), SceneManager (scenes from the
// builders the host registers) and the Android bridge classes, which reach Host.ActivityCall and
// Host.Toast instead of a JVM.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity, where these paths and the platform are read-only properties, here they are
        /// writable fields, and each path starts at the system temp folder.
        /// </summary>
        public static string persistentDataPath = Path.GetTempPath();
        public static string dataPath = Path.GetTempPath();
        public static string streamingAssetsPath = Path.GetTempPath();
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static void Quit() => Host.Quit();
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    /// <summary>Kept in persistentDataPath/PlayerPrefs.txt, one "key=type:value" a line.</summary>
    public static class PlayerPrefs
    {
        internal static string loadedFrom;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static void Load()
        {
            if (loadedFrom == FilePath) return;
            loadedFrom = FilePath;
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int i = line.IndexOf('=');
                if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
            }
        }
        static void Set(string key, string v)
        {
            Load();
            values[key] = v;
            Directory.CreateDirectory(Application.persistentDataPath);
            // The whole file is rewritten on every set, whereas Unity writes PlayerPrefs to disk
            // only on Save or on quit.
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            Load();
            return values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        /// <summary>Set by the host: the touches of the coming frames.</summary>
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition => touches.Length > 0 ? (Vector3)touches[0].position : Vector3.zero;
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
        /// <summary>The player ships no Resources folder here.</summary>
        public static Object Load(string path) => null;
    }

    public static class Caching
    {
        public static bool ready => true;
        public static bool CleanCache() => true;
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        /// <summary>
        /// Gives a fixed back and front camera on every call, unlike Unity, which lists the
        /// device's real cameras.
        /// </summary>
        public static WebCamDevice[] devices => new[]
        {
            new WebCamDevice { name = "Camera 0 (back)", isFrontFacing = false },
            new WebCamDevice { name = "Camera 1 (front)", isFrontFacing = true },
        };
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly object[] ctorArgs;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; ctorArgs = args; }

        bool IsActivity => className == "activity";

        public void Call(string methodName, params object[] args)
        {
            if (IsActivity)
            {
                Host.ActivityCall?.Invoke(methodName, args);
                if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable r) r();
            }
            else if (className == "toast" && methodName == "show") Host.Toast?.Invoke((string)ctorArgs[0]);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (IsActivity) Host.ActivityCall?.Invoke(methodName, args);
            // Unlike Unity, which returns the Java method's result, asking for an
            // AndroidJavaObject gives a new object named after the method (getApplicationContext
            // gives "context"), and any other type gives default.
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(methodName == "getApplicationContext" ? "context" : methodName);
            return default;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("activity");
            if (className == "android.widget.Toast" && typeof(T) == typeof(int)) return (T)(object)(fieldName == "LENGTH_LONG" ? 1 : 0);
            return default;
        }

        /// <summary>Toast.makeText(context, text, duration) gives a toast holding the text.</summary>
        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "android.widget.Toast" && methodName == "makeText")
            {
                object text = args[1] is AndroidJavaObject s && s.className == "java.lang.String" ? s.ctorArgs[0] : args[1];
                return (T)(object)new AndroidJavaObject("toast", text?.ToString());
            }
            return default;
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public delegate void AndroidJavaRunnable();
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.QueueScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.QueueScene(sceneName);
    }
}
