// Stand-in for Unity's static services: Debug, Input, Screen, Application, PlayerPrefs, key and language enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        /// <summary>
        /// The context argument is ignored here. In Unity it links the message to that object in
        /// the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public enum KeyCode
    {
        A = 97,
        S = 115
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> _pressed = new Dictionary<KeyCode, int>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) => _pressed.TryGetValue(key, out int frame) && frame == Time.frameCount;

        // Stand-in's own setters for the host.
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        public static void PressKey(KeyCode key)
        {
            _pressed[key] = Time.frameCount + 1;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, where Unity reports the real screen or window size in pixels.
        /// </summary>
        public static int width => 750;
        public static int height => 1624;
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always English here, where Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
    }

    // Kept in <PLAYERPREFS_DIR or ~/.lanedrive>/prefs.json as {"key":{"int":1}|{"float":1.5}|{"string":"s"}}.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lanedrive");
                }
                return Path.Combine(dir, "prefs.json");
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            foreach (JsonProperty v in p.Value.EnumerateObject())
                            {
                                _values[p.Name] = v.Name switch
                                {
                                    "int" => v.Value.GetInt32(),
                                    "float" => v.Value.GetSingle(),
                                    _ => (object)v.Value.GetString(),
                                };
                            }
                        }
                    }
                }
                return _values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();

        /// <summary>
        /// The file is written only by this call. Unity also writes PlayerPrefs to disk by itself
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in Values)
                {
                    w.WriteStartObject(kv.Key);
                    switch (kv.Value)
                    {
                        case int i:
                            w.WriteNumber("int", i);
                            break;
                        case float f:
                            w.WriteNumber("float", f);
                            break;
                        default:
                            w.WriteString("string", (string)kv.Value);
                            break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, ms.ToArray());
        }
    }
}
