// Stand-in for the Unity engine: the player loop (frames, Start/Update/LateUpdate, coroutines, Invoke, scenes), Time, Debug and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's player loop, advancing in fixed frames of 1/60 s on each Step. Each Step
    /// first runs any pending scene loads, then Start, FixedUpdate, physics, Update, due invokes
    /// and delayed actions, coroutines, the tick event, LateUpdate and end-of-frame coroutines, and
    /// last the queued destroys. The clocks that Time reports are read from this loop and not from
    /// the wall clock.
    /// </summary>
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Ready has no case for this type, so it resumes like a plain null yield in the pass after
    /// Update, while Unity resumes it after the physics step.
    /// </summary>
    public class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float s) { until = Time.realtimeSinceStartup + s; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> p; public WaitUntil(Func<bool> p) { this.p = p; }
        public override bool keepWaiting => !p();
    }
    public class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> p; public WaitWhile(Func<bool> p) { this.p = p; }
        public override bool keepWaiting => p();
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// Nothing here reads this flag: a pending load runs in full at the start of the next Step,
        /// whereas Unity holds the load at progress 0.9 until the flag is set true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Finish() { progress = 1; isDone = true; completed?.Invoke(this); }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// This defaults to 1/60 here, while Unity's default is 0.02. Step sends FixedUpdate
        /// exactly once a frame whatever this is set to, whereas Unity calls it as many times as
        /// the fixed step fits into the frame.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float unscaledDeltaTime => EngineLoop.FrameTime;
        public static float deltaTime => EngineLoop.FrameTime * timeScale;
        /// <summary>
        /// This is not smoothed: it equals deltaTime, which is itself fixed here.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedUnscaledDeltaTime => EngineLoop.FrameTime;
        public static float time { get; internal set; }
        public static float fixedTime => time;
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// This is the unscaled frame clock, which grows by exactly 1/60 each Step, and not
        /// wall-clock time as in Unity. WaitForSecondsRealtime therefore counts frames, so 0.5 s
        /// takes 30 Steps however fast they run.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - EngineLoop.levelLoadTime;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// This is fixed true here, while Unity reports false outside the editor and development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static void Log(object m) => Console.WriteLine(m);
        public static void Log(object m, Object ctx) => Console.WriteLine(m);
        public static void LogFormat(string f, params object[] a) => Console.WriteLine(f, a);
        public static void LogWarning(object m) => Console.WriteLine("Warning: " + m);
        public static void LogWarning(object m, Object ctx) => LogWarning(m);
        public static void LogError(object m) => Console.WriteLine("Error: " + m);
        public static void LogError(object m, Object ctx) => LogError(m);
        public static void LogErrorFormat(string f, params object[] a) => LogError(string.Format(f, a));
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
        /// <summary>
        /// DrawLine and DrawRay draw nothing here.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
        /// <summary>
        /// This does nothing, while in Unity it pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    /// <summary>
    /// The player loop that the engine runs. Hosts register scene starts and step frames;
    /// the host runs it in real time, tests step it directly.
    /// </summary>
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;
        /// <summary>Scene name to the start that builds the scene.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<(float at, Action a)> delayed = new List<(float, Action)>();
        internal static readonly List<(string name, AsyncOperation op)> pendingScenes = new List<(string, AsyncOperation)>();
        internal static float levelLoadTime;
        public static string ActiveScene { get; internal set; } = "";
        /// <summary>Called once a frame after Update: the tween plugin hooks in here.</summary>
        public static event Action<float, float> OnTick;
        public static bool QuitRequested { get; internal set; }

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static void Delayed(float t, Action a) => delayed.Add((Time.time + t, a));
        internal static void AddInvoke(MonoBehaviour mb, string m, float t, float repeat) =>
            invokes.Add(new Invocation { owner = mb, method = m, at = Time.time + t, repeat = repeat });

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.waitFor)
            {
                case null: return !endOfFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= c.resumeAt;
                case Coroutine other: return other.done;
                case UnityEngine.Networking.UnityWebRequestAsyncOperation w: return w.webRequest.isDone;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return !endOfFrame;
            }
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0 && !c.done)
                {
                    var top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    var cur = top.Current;
                    if (cur is IEnumerator e && !(cur is CustomYieldInstruction)) { c.stack.Push(e); continue; }
                    c.waitFor = cur;
                    if (cur is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            c.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (!Ready(c, endOfFrame)) continue;
                c.waitFor = null;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            GameObject.all.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();

        static void Send(string message)
        {
            foreach (var mb in Live().ToList())
                if (mb.isActiveAndEnabled && mb.started) Lifecycle.Call(mb, message);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledTime += FrameTime;
            Time.time += FrameTime * Time.timeScale;
            LoadPendingScenes();
            foreach (var mb in Live().ToList())
                if (mb.isActiveAndEnabled && !mb.started) { mb.started = true; Lifecycle.Call(mb, "Start"); }
            Send("FixedUpdate");
            Physics.Step();
            Send("Update");
            foreach (var i in invokes.ToArray())
            {
                if (Time.time < i.at) continue;
                if (i.owner == null || i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat < 0) invokes.Remove(i); else i.at += Math.Max(i.repeat, FrameTime);
                Lifecycle.Call(i.owner, i.method);
            }
            foreach (var d in delayed.ToArray()) if (Time.time >= d.at) { delayed.Remove(d); d.a(); }
            RunCoroutines(false);
            OnTick?.Invoke(FrameTime * Time.timeScale, FrameTime);
            Send("LateUpdate");
            RunCoroutines(true);
            foreach (var o in PendingDestroy.ToArray()) DestroyNow(o);
            PendingDestroy.Clear();
        }

        /// <summary>Steps frames until the condition holds or maxSeconds of real time pass; paces frames with a short sleep so that network answers can arrive.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds, int sleepMs = 1)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > maxSeconds) return false;
                Step();
                if (sleepMs > 0) Thread.Sleep(sleepMs);
            }
            return true;
        }

        /// <summary>Runs the loop in real time at 60 frames a second.</summary>
        public static void Run(float seconds)
        {
            var sw = Stopwatch.StartNew();
            int frames = 0;
            while (!QuitRequested && frames * FrameTime < seconds)
            {
                Step();
                frames++;
                var wait = frames * FrameTime * 1000 - sw.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
            }
        }

        /// <summary>Loads a scene at once: everything but DontDestroyOnLoad objects goes, then the scene's start runs.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            ActiveScene = name;
            levelLoadTime = Time.time;
            if (Scenes.TryGetValue(name, out var start))
            {
                Debug.Log("Scene loaded: " + name);
                try { start(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            else Debug.Log("Scene " + name + ": not built yet");
        }

        static void LoadPendingScenes()
        {
            var list = pendingScenes.ToArray();
            pendingScenes.Clear();
            foreach (var (name, op) in list) { LoadScene(name); op.Finish(); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var g in go.transform.Walk(true).Reverse().ToList())
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is Behaviour b && b.isActiveAndEnabled) Lifecycle.Call(c, "OnDisable");
                        if (c is MonoBehaviour mb && mb.awoken) Lifecycle.Call(c, "OnDestroy");
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    GameObject.all.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b && b.isActiveAndEnabled) Lifecycle.Call(c, "OnDisable");
                if (c is MonoBehaviour mb && mb.awoken) Lifecycle.Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>Clears everything: all objects, coroutines, invokes and the clocks (for a fresh start in tests).</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            coroutines.Clear(); invokes.Clear(); delayed.Clear(); PendingDestroy.Clear(); pendingScenes.Clear();
            QuitRequested = false;
            Time.timeScale = 1;
        }

        internal static void Quit()
        {
            foreach (var mb in Live().ToList()) Lifecycle.Call(mb, "OnApplicationQuit");
            QuitRequested = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string name)
        {
            Debug.Log("LoadSceneAsync(" + name + ")");
            var op = new AsyncOperation();
            EngineLoop.pendingScenes.Add((name, op));
            return op;
        }
    }
}
