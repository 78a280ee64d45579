// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key-value preferences kept in a JSON file under
// Application.persistentDataPath, written on Save() and on Application.Quit().
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> s_Values;
        private static string s_Path;
        /// <summary>
        /// Calls are serialised with a lock and may come from any thread, whereas Unity allows
        /// PlayerPrefs calls only from the main thread.
        /// </summary>
        private static readonly object s_Lock = new object();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values != null && s_Path == FilePath) return s_Values;
                s_Path = FilePath;
                s_Values = new Dictionary<string, JsonElement>();
                try
                {
                    if (File.Exists(s_Path))
                        s_Values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(s_Path)) ?? s_Values;
                }
                catch (Exception e) { Debug.LogWarning($"PlayerPrefs: could not read {s_Path}: {e.Message}"); }
                return s_Values;
            }
        }

        private static void Set(string key, object value) { lock (s_Lock) Values[key] = JsonSerializer.SerializeToElement(value); }

        private static bool TryGet(string key, JsonValueKind kind, out JsonElement e)
        {
            lock (s_Lock) return Values.TryGetValue(key, out e) && (e.ValueKind == kind || (kind == JsonValueKind.Number && e.ValueKind == JsonValueKind.Number));
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => TryGet(key, JsonValueKind.Number, out var e) && e.TryGetInt32(out var v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => TryGet(key, JsonValueKind.Number, out var e) && e.TryGetSingle(out var v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => TryGet(key, JsonValueKind.String, out var e) ? e.GetString() : defaultValue;
        public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) Values.Remove(key); }
        public static void DeleteAll() { lock (s_Lock) Values.Clear(); }

        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Values == null) return;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
                    File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Values));
                }
                catch (Exception e) { Debug.LogWarning($"PlayerPrefs: could not write {s_Path}: {e.Message}"); }
            }
        }
    }
}
