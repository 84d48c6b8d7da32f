// Stand-in for the Unity engine (UnityEngine.Resources): text files beside the program, prefabs from registered builders, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), Object> assets = new Dictionary<(Type, string), Object>();

        public static void AddPrefab(string path, Func<GameObject> build) { builders[path] = build; prefabs.Remove(path); }

        internal static void ClearCache() { prefabs.Clear(); }

        public static Object Load(string path) { return Load<Object>(path); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (var ext in new[] { ".json", ".txt", ".bytes" })
                {
                    var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(f)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f) };
                }
                // Unity's Resources.Load returns null without logging; this warning and the prefab
                // one are extra.
                if (type == typeof(TextAsset)) { Debug.LogWarning("Resources.Load: no text asset '" + path + "'"); return null; }
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                if (!prefabs.TryGetValue(path, out var go) && builders.TryGetValue(path, out var build))
                {
                    bool outer = Engine.buildingPrefab;
                    Engine.buildingPrefab = true;
                    try { go = build(); } finally { Engine.buildingPrefab = outer; }
                    prefabs[path] = go;
                }
                if (go == null) { Debug.LogWarning("Resources.Load: no prefab '" + path + "'"); return null; }
                return type == typeof(Component) || typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            // Any other asset type is a blank placeholder made on first request, so such loads
            // never give null, unlike Unity for a missing path.
            if (!assets.TryGetValue((type, path), out var a))
            {
                a = (Object)Activator.CreateInstance(type, true);
                a.name = Path.GetFileName(path);
                assets[(type, path)] = a;
            }
            return a;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest { asset = Load<T>(path), progress = 1f, isDone = true };
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { progress = 1f, isDone = true }; }
    }
}
