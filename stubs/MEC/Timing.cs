// Working replacement of the MEC coroutine library (namespace MEC) that the scripts import.
// Timing is a MonoBehaviour made on first use; RunCoroutine runs a routine to its first yield and
// its Update pumps the rest. A yield of a number resumes once the clock reaches it (0: the next
// frame); WaitForSeconds is measured on the engine's simulated clock; WaitUntilDone waits for a WWW
// or AsyncOperation. Threading.SwitchToExternalThread runs what follows on a worker thread until
// SwitchBackToGUIThread, which resumes it in the next pump; a pump first waits for the worker
// threads, so runs repeat exactly.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace MEC
{
    public struct CoroutineHandle { }

    public class Timing : MonoBehaviour
    {
        internal enum Marker { None, External, Back, Wait }
        [ThreadStatic] internal static Marker marker;
        [ThreadStatic] static object waitTarget;

        class Routine
        {
            public IEnumerator<float> body;
            public float resumeAt;
            public int frame;
            public object waitFor;
            public Task worker;
            public bool done;
        }

        static Timing instance;
        readonly List<Routine> routines = new List<Routine>();

        public static Timing Instance
        {
            get
            {
                if (instance == null) instance = new GameObject("Timing Controller").AddComponent<Timing>();
                return instance;
            }
        }

        public static float LocalTime => Time.time;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            var r = new Routine { body = coroutine };
            Instance.routines.Add(r);
            Advance(r);
            return new CoroutineHandle();
        }

        public static float WaitForSeconds(float waitTime) => LocalTime + waitTime;

        public static float WaitUntilDone(WWW www) => Wait(www);
        public static float WaitUntilDone(AsyncOperation operation) => Wait(operation);
        static float Wait(object target)
        {
            marker = Marker.Wait;
            waitTarget = target;
            return float.NaN;
        }

        static bool Next(Routine r, out float value)
        {
            marker = Marker.None;
            value = 0;
            try
            {
                if (!r.body.MoveNext()) { r.done = true; return false; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Host.Exceptions.Add(e);
                r.done = true;
                return false;
            }
            value = r.body.Current;
            return true;
        }

        // Runs on the frame loop until the routine yields.
        static void Advance(Routine r)
        {
            if (!Next(r, out float v)) return;
            r.frame = Time.frameCount;
            r.resumeAt = 0;
            r.waitFor = null;
            if (float.IsNaN(v) && marker == Marker.External)
                r.worker = Task.Run(() => RunExternal(r));
            else if (float.IsNaN(v) && marker == Marker.Wait)
                r.waitFor = waitTarget;
            else if (!float.IsNaN(v))
                r.resumeAt = v;
        }

        // Runs on a worker thread until the routine switches back (or ends).
        static void RunExternal(Routine r)
        {
            while (Next(r, out float v))
            {
                if (float.IsNaN(v) && marker == Marker.External) continue;
                r.frame = -1;
                r.resumeAt = float.IsNaN(v) ? 0 : v;
                r.waitFor = float.IsNaN(v) && marker == Marker.Wait ? waitTarget : null;
                return;
            }
        }

        static bool Done(object target) => target is WWW w ? w.isDone : !(target is AsyncOperation op) || op.isDone;

        void Update()
        {
            foreach (var r in routines.ToArray())
            {
                if (r.worker != null) { r.worker.Wait(); r.worker = null; }
                if (r.done) { routines.Remove(r); continue; }
                if (r.frame < Time.frameCount && LocalTime + 1e-4f >= r.resumeAt && (r.waitFor == null || Done(r.waitFor)))
                    Advance(r);
                if (r.done) routines.Remove(r);
            }
        }
    }

    public static class Threading
    {
        public static float SwitchToExternalThread(System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal)
        {
            Timing.marker = Timing.Marker.External;
            return float.NaN;
        }

        public static float SwitchBackToGUIThread
        {
            get
            {
                Timing.marker = Timing.Marker.Back;
                return float.NaN;
            }
        }
    }
}
