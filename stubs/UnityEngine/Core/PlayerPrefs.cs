// Stand-in for the Unity engine: PlayerPrefs, kept in a JSON file (PLAYERPREFS_PATH, default playerprefs.json);
// changes are written by Save() and on quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static readonly object _lock = new object();

        internal static string FilePath
        {
            get { var p = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH"); return string.IsNullOrEmpty(p) ? "playerprefs.json" : p; }
        }

        static Dictionary<string, object> Values { get { lock (_lock) return _values ?? (_values = Read()); } }

        // The file holds {"int":{..},"float":{..},"string":{..}}.
        static Dictionary<string, object> Read()
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return d;
            using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (var section in doc.RootElement.EnumerateObject())
                    foreach (var p in section.Value.EnumerateObject())
                        d[p.Name] = section.Name == "int" ? p.Value.GetInt32() : section.Name == "float" ? (object)p.Value.GetSingle() : p.Value.GetString();
            }
            return d;
        }

        internal static void Reload() { lock (_lock) _values = null; }

        public static void Save()
        {
            lock (_lock)
            {
                if (_values == null) return;
                using (var stream = new MemoryStream())
                {
                    using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    {
                        w.WriteStartObject();
                        foreach (var section in new[] { "int", "float", "string" })
                        {
                            w.WriteStartObject(section);
                            foreach (var kv in _values)
                            {
                                if (kv.Value is int i && section == "int") w.WriteNumber(kv.Key, i);
                                else if (kv.Value is float f && section == "float") w.WriteNumber(kv.Key, f);
                                else if (kv.Value is string s && section == "string") w.WriteString(kv.Key, s);
                            }
                            w.WriteEndObject();
                        }
                        w.WriteEndObject();
                    }
                    var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                    Directory.CreateDirectory(dir);
                    File.WriteAllBytes(FilePath, stream.ToArray());
                }
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (_lock) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }
        static void Set(string key, object value) { lock (_lock) Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void DeleteAll() { lock (_lock) Values.Clear(); }
    }
}
