// Stand-in for UnityEngine.PlayerPrefs: kept in persistentDataPath/PlayerPrefs.json, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        // key -> int, float or string (a key holds one type, as in Unity)
        static Dictionary<string, object> s_Values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // File: {"key": {"int": 3}, "other": {"string": "x"}, ...}
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return s_Values;
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            foreach (JsonProperty v in p.Value.EnumerateObject())
                            {
                                if (v.Name == "int") s_Values[p.Name] = v.Value.GetInt32();
                                else if (v.Name == "float") s_Values[p.Name] = v.Value.GetSingle();
                                else if (v.Name == "string") s_Values[p.Name] = v.Value.GetString();
                            }
                }
                catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
                {
                    Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
                }
                return s_Values;
            }
        }

        /// <summary>
        /// No main-thread check is made here, unlike Unity, whose PlayerPrefs calls throw when made
        /// from another thread.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Dictionary<string, Dictionary<string, object>> file = new Dictionary<string, Dictionary<string, object>>();
            foreach (KeyValuePair<string, object> kv in Values)
                file[kv.Key] = new Dictionary<string, object> { { kv.Value is int ? "int" : kv.Value is float ? "float" : "string", kv.Value } };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
        }

        // Forget the cache (EngineHost.Reset); the file is read again on next use.
        internal static void ClearCache() => s_Values = null;
    }
}
