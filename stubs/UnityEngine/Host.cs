// Stand-in for the Unity engine's player loop. Not part of Unity's API: the host program (the
// example, the tests) registers scene builders, loads a scene and steps frames here. Each frame
// advances a simulated clock by FrameStep and runs, in Unity's order: pending scene load, Start,
// FixedUpdate, Update, due Invokes, coroutines, LateUpdate, OnRenderImage on cameras, end-of-frame
// coroutines, deferred Destroy. An exception in a script is logged (as Unity does) and kept in
// Exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static float FrameStep = 1f / 30f;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Every Call made on the activity: method name and arguments.</summary>
        public static Action<string, object[]> ActivityCall;
        /// <summary>Every Toast shown, with its text.</summary>
        public static Action<string> Toast;
        public static bool HasQuit { get; private set; }
        /// <summary>Where a server the code names really is (as a hosts file would say): a url
        /// that starts with a key is fetched from the value instead, e.g. a server on this machine.</summary>
        public static readonly Dictionary<string, string> Servers = new Dictionary<string, string>();

        internal enum Phase { Update, EndOfFrame }
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static string currentScene;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static AsyncOperation pendingOp;
        static bool building;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Destroys every object and starts the clock again (engine state is static).</summary>
        public static void Reset()
        {
            DestroyNow(allObjects.Where(g => g.transform.parent == null).ToArray(), false);
            allObjects.Clear();
            destroyQueue.Clear();
            Exceptions.Clear();
            Servers.Clear();
            scenes.Clear();
            pendingScene = null;
            currentScene = null;
            HasQuit = false;
            Time.time = 0f;
            Time.frameCount = 0;
            Input.touches = new Touch[0];
            PlayerPrefs.loadedFrom = null;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Loads a registered scene now, as the player does for the first scene.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("no scene named " + name);
            DestroyAll(allObjects.Where(g => g.scene != null));
            currentScene = name;
            int first = allObjects.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (var go in allObjects.Skip(first).ToArray())
                if (go.scene == name && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) Awake(c);
        }

        internal static AsyncOperation QueueScene(string name)
        {
            pendingScene = name;
            return pendingOp = new AsyncOperation();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !HasQuit; i++) Frame();
        }

        static void Frame()
        {
            if (pendingScene != null)
            {
                string s = pendingScene; var op = pendingOp;
                pendingScene = null;
                LoadScene(s);
                op.isDone = true;
            }
            Time.frameCount++;
            Time.time += FrameStep;
            foreach (var b in Behaviours().Where(b => !b.started).ToArray())
            {
                if (!b.isActiveAndEnabled || b.started) continue;
                b.started = true;
                object r = Call(b, "Start");
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            // FixedUpdate runs exactly once per frame here, just before Update. Unity runs it on
            // its own fixed timestep, so a frame there may have none or several calls.
            foreach (var b in Behaviours()) if (b.isActiveAndEnabled && b.started) Call(b, "FixedUpdate");
            foreach (var b in Behaviours()) if (b.isActiveAndEnabled && b.started) Call(b, "Update");
            foreach (var b in Behaviours())
            {
                var due = b.invokes.Where(p => p.Key <= Time.time + 1e-4f).ToArray();
                foreach (var p in due)
                {
                    b.invokes.Remove(p);
                    if (b.isActiveAndEnabled) Call(b, p.Value);
                }
            }
            RunCoroutines(Phase.Update);
            foreach (var b in Behaviours()) if (b.isActiveAndEnabled && b.started) Call(b, "LateUpdate");
            foreach (var cam in Object.FindObjectsOfType<Camera>())
            {
                var src = new RenderTexture(Screen.width, Screen.height, 24);
                var dst = new RenderTexture(Screen.width, Screen.height, 24);
                foreach (var b in cam.gameObject.GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled) Call(b, "OnRenderImage", src, dst);
            }
            RunCoroutines(Phase.EndOfFrame);
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        /// <summary>Application.Quit: OnApplicationQuit on every script, then every object is
        /// destroyed (OnDestroy), and the frame loop stops.</summary>
        internal static void Quit()
        {
            foreach (var b in Behaviours()) Call(b, "OnApplicationQuit");
            DestroyAll(allObjects);
            HasQuit = true;
        }

        internal static IEnumerable<GameObject> SceneObjects() => allObjects.Where(g => !g.destroyed).ToArray();

        static MonoBehaviour[] Behaviours() => allObjects.Where(g => !g.destroyed && g.activeInHierarchy)
            .SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => !b.destroyed && b.awoken).ToArray();

        internal static void Awake(Component c)
        {
            if (building || !(c is MonoBehaviour b) || b.awoken || b.destroyed) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled) Call(b, "OnEnable");
        }

        internal static void AwakeHierarchy(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants(false).ToArray())
                foreach (var c in t.gameObject.components.ToArray()) Awake(c);
        }

        internal static void DestroyNow(Object obj) => DestroyNow(obj, true);

        // Every OnDestroy runs before any of these objects is gone, as when Unity unloads a scene.
        static void DestroyAll(IEnumerable<GameObject> objects)
        {
            var roots = objects.Where(g => !g.destroyed && g.transform.parent == null).ToArray();
            DestroyNow(roots, true);
        }

        static void DestroyNow(Object obj, bool callbacks)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go) DestroyNow(new[] { go }, callbacks);
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject, callbacks); return; }
                if (callbacks && c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyNow(GameObject[] roots, bool callbacks)
        {
            var all = roots.SelectMany(r => r.transform.SelfAndDescendants(true)).ToArray();
            if (callbacks)
                foreach (var t in all)
                    foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
            foreach (var t in all)
            {
                foreach (var c in t.gameObject.components) c.destroyed = true;
                t.gameObject.destroyed = true;
                allObjects.Remove(t.gameObject);
            }
            foreach (var go in roots) go.transform.parent?.children.Remove(go.transform);
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(b, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Log(e.InnerException); }
            return null;
        }

        internal static void Log(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // Coroutines: a yield of null or a number waits for the next frame; WaitForSeconds for the
        // clock; WaitForEndOfFrame for this frame's end; WWW and AsyncOperation until done; a
        // nested enumerator or Coroutine until it ends.
        static void RunCoroutines(Phase phase)
        {
            foreach (var b in allObjects.ToArray().SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray())
            {
                if (b.coroutines.Count == 0) continue;
                if (b.destroyed || !b.gameObject.activeInHierarchy) { b.StopAllCoroutines(); continue; }
                foreach (var co in b.coroutines.ToArray()) Step(co, phase);
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.wait;
            if (w == null) return true;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update || Time.frameCount <= co.frame) return false;
            if (w is Coroutine nested) return nested.done;
            if (w is WaitForSeconds s) return Time.time + 1e-4f >= co.until;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.isDone;
            return true;
        }

        internal static void Step(Coroutine co, Phase phase)
        {
            while (!co.done)
            {
                if (!Ready(co, phase)) return;
                co.wait = null;
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Log(e); more = false; }
                if (!more)
                {
                    co.done = true;
                    co.owner.coroutines.Remove(co);
                    return;
                }
                object y = co.routine.Current;
                co.frame = Time.frameCount;
                if (y is IEnumerator inner) y = co.owner.StartCoroutine(inner);
                if (y is WaitForSeconds ws) co.until = Time.time + ws.seconds;
                co.wait = y ?? 0;
                if (y is WaitForEndOfFrame && phase == Phase.EndOfFrame) return;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// deltaTime is always FrameStep here, whereas Unity gives each frame's measured duration.
        /// </summary>
        public static float deltaTime => Host.FrameStep;
        /// <summary>
        /// fixedDeltaTime follows FrameStep and cannot be set here, unlike Unity, where it is a
        /// separate settable value.
        /// </summary>
        public static float fixedDeltaTime => Host.FrameStep;
        /// <summary>
        /// realtimeSinceStartup equals the simulated clock here. In Unity it is wall-clock time
        /// since startup and does not follow Time.time.
        /// </summary>
        public static float realtimeSinceStartup => time;
    }

    public static class Debug
    {
        /// <summary>
        /// These write to standard error here, rather than to Unity's console and player log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }
}
