// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file in $UNITY_PLAYERPREFS_DIR (default ~/.unity-standin/playerprefs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// All keys live in one in-memory Store, read from the JSON file on first use or again when the
    /// folder changes, and each setter or delete rewrites the whole file under one lock.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string loadedFrom;
        static readonly object sync = new object();

        /// <summary>The folder: $UNITY_PLAYERPREFS_DIR, or ~/.unity-standin/playerprefs. Created if missing.</summary>
        internal static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "playerprefs");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }

        static Store Loaded
        {
            get
            {
                var file = FilePath;
                if (store == null || loadedFrom != file)
                {
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
                    loadedFrom = file;
                }
                return store;
            }
        }
        static void Write() { File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store)); }

        /// <summary>
        /// Unity holds changes until Save or quit; this stub writes the file on every set.
        /// </summary>
        public static void SetInt(string key, int value) { lock (sync) { var s = Loaded; Remove(s, key); s.ints[key] = value; Write(); } }
        public static void SetFloat(string key, float value) { lock (sync) { var s = Loaded; Remove(s, key); s.floats[key] = value; Write(); } }
        public static void SetString(string key, string value) { lock (sync) { var s = Loaded; Remove(s, key); s.strings[key] = value ?? ""; Write(); } }
        public static int GetInt(string key, int defaultValue = 0) { lock (sync) return Loaded.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { lock (sync) return Loaded.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (sync) return Loaded.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static bool HasKey(string key) { lock (sync) { var s = Loaded; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); } }
        public static void DeleteKey(string key) { lock (sync) { Remove(Loaded, key); Write(); } }
        public static void DeleteAll() { lock (sync) { var s = Loaded; s.ints.Clear(); s.floats.Clear(); s.strings.Clear(); Write(); } }
        public static void Save() { lock (sync) { _ = Loaded; Write(); } }
        static void Remove(Store s, string key) { s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }
    }
}
