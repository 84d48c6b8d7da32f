// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): key/value prefs kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static Store store;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Store S { get { if (store == null) Load(); return store; } }

        internal static void Load() { store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented)); }

        public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { DeleteOther(key); Save(); }

        public static int GetInt(string key, int defaultValue = 0) { return S.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return S.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return S.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        /// <summary>
        /// Each setter and DeleteKey writes the file at once; Unity keeps changes in memory until
        /// Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { DeleteOther(key); S.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { DeleteOther(key); S.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { DeleteOther(key); S.strings[key] = value; Save(); }
        static void DeleteOther(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
    }
}
