// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by registered builders; a load runs at the start of the next Engine.Frame().
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
        static Scene active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void AddBuilder(string sceneName, Action build) { builders[sceneName] = build; }
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { Queue(sceneName, new AsyncOperation { progress = 0.9f }); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(sceneName, new AsyncOperation()); }

        static AsyncOperation Queue(string sceneName, AsyncOperation op)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            pending.Add((sceneName, op));
            return op;
        }

        internal static void ResetState() { pending.Clear(); active = default(Scene); sceneLoaded = null; }

        internal static void Tick()
        {
            foreach (var p in pending.ToArray())
            {
                // Progress rises by a fixed 0.3 per Tick, not with real loading: 0, 0.3, 0.6, then
                // clamped to 0.9, so an async load activates on the fourth Tick at the earliest.
                if (p.op.progress < 0.9f) { p.op.progress = Math.Min(0.9f, p.op.progress + 0.3f); continue; }
                if (!p.op.allowSceneActivation) continue;
                pending.Remove(p);
                Load(p.name);
                p.op.progress = 1f;
                p.op.isDone = true;
            }
        }

        static void Load(string sceneName)
        {
            foreach (var go in Engine.objects.Where(o => o.transform.parent == null && !o.dontDestroy).ToArray()) Engine.DestroyNow(go);
            active = new Scene { name = sceneName };
            var before = new HashSet<GameObject>(Engine.objects);
            Engine.suspend++;
            try { builders[sceneName](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Engine.suspend--; }
            foreach (var go in Engine.objects.Where(o => o.transform.parent == null && !before.Contains(o)).ToArray()) Engine.Refresh(go);
            try { sceneLoaded?.Invoke(active, LoadSceneMode.Single); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
