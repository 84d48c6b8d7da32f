// Stand-in for the Unity engine (player loop, Time, coroutines and yield instructions): the frame loop that runs the game's components.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameStep = 0.02f;
        public static event Action FrameUpdated;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool buildingPrefab;
        internal static int suspend, frame;
        static readonly LoopScheduler scheduler = new LoopScheduler();

        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            while (scheduler.queue.TryDequeue(out _)) { }
            SceneManager.ResetState();
            Resources.ClearCache();
            Time.time = Time.deltaTime = 0f; Time.timeScale = 1f; frame = 0; suspend = 0;
            PlayerPrefs.Load();
        }

        public static void Run(float seconds) { for (int i = (int)Math.Ceiling(seconds / FrameStep - 1e-4); i > 0; i--) Frame(); }

        public static void Frame() { Send(FrameBody); }

        // Runs work on the loop, as the frame and the event system's input do, so the continuations it starts come back to the loop.
        public static void Send(Action work)
        {
            scheduler.thread = Thread.CurrentThread;
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(scheduler.context);
            var t = new Task(work);
            t.RunSynchronously(scheduler);
            if (t.Exception != null) Debug.LogException(t.Exception.InnerException);
            while (scheduler.queue.TryDequeue(out var queued))
                try { queued(); } catch (Exception e) { Debug.LogException(e); }
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        static void FrameBody()
        {
            frame++;
            // The step is fixed at FrameStep, scaled by timeScale, while Unity measures the real
            // time between frames.
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            SceneManager.Tick();
            var live = behaviours.ToArray();
            foreach (var b in live) if (b.onEnabled && !b.started && !b.destroyed) { b.started = true; Call(b, "Start"); }
            // Coroutines resume here, before FixedUpdate and Update, while Unity resumes yield
            // null and WaitForSeconds after Update.
            foreach (var c in coroutines.ToArray()) if (!(c.wait is WaitForEndOfFrame) && c.Ready()) Step(c);
            // FixedUpdate runs exactly once per frame here; Unity runs it on its own fixed
            // timestep, zero or more times per frame.
            foreach (var b in live) if (b.onEnabled && b.started) Call(b, "FixedUpdate");
            foreach (var b in live) if (b.onEnabled && b.started) Call(b, "Update");
            try { FrameUpdated?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var b in live) if (b.onEnabled && b.started) Call(b, "LateUpdate");
            foreach (var c in coroutines.ToArray()) if (c.wait is WaitForEndOfFrame && !c.done) { c.wait = null; Step(c); }
            coroutines.RemoveAll(c => c.done);
            var q = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in q) DestroyNow(o);
        }

        internal static void Register(MonoBehaviour mb) { if (!mb.go.isPrefab) behaviours.Add(mb); }

        internal static void Refresh(GameObject go)
        {
            if (suspend > 0 || go.isPrefab || go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (active && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
                bool on = active && b.enabled_ && !b.destroyed;
                if (on && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
                else if (!on && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                if (!active) StopCoroutines(b);
            }
            foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
                foreach (var g in all) foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                foreach (var g in all) foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
                go.transform.parent_?.children.Remove(go.transform);
                go.transform.parent_ = null;
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour b) { behaviours.Remove(b); StopCoroutines(b); } }
                    objects.Remove(g);
                }
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c is MonoBehaviour b)
                {
                    if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                    behaviours.Remove(b);
                    StopCoroutines(b);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (var b in behaviours.ToArray()) if (b.onEnabled) Call(b, "OnApplicationPause", paused);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = key.Item1; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length && !x.IsGenericMethod);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, args);
                if (r is IEnumerator e && name == "Start" && b.go.activeInHierarchy) StartCoroutine(b, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b) { foreach (var c in coroutines) if (c.owner == b) c.done = true; }

        static void Step(Coroutine c)
        {
            c.lastFrame = frame;
            c.wait = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                c.wait = y;
                return;
            }
        }

        sealed class LoopScheduler : TaskScheduler
        {
            internal readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
            internal Thread thread;
            internal readonly LoopContext context;
            public LoopScheduler() { context = new LoopContext(this); }
            protected override void QueueTask(Task task) { queue.Enqueue(() => TryExecuteTask(task)); }
            protected override bool TryExecuteTaskInline(Task task, bool wasPreviouslyQueued) { return Thread.CurrentThread == thread && TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { return new Task[0]; }
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly LoopScheduler s;
            public LoopContext(LoopScheduler s) { this.s = s; }
            public override void Post(SendOrPostCallback d, object state) { s.queue.Enqueue(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) { if (Thread.CurrentThread == s.thread) d(state); else Post(d, state); }
        }
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1f;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        internal float resumeAt;
        internal int lastFrame;

        internal bool Ready()
        {
            if (done) return false;
            if (owner.destroyed || !owner.go.activeInHierarchy) { done = true; return false; }
            if (lastFrame == Engine.frame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= resumeAt - 1e-4f;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                default: return true;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
