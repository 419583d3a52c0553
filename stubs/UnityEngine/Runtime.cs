// Stand-in for UnityEngine's runtime services (Unity's engine): time, logging, input, application, settings, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unity measures deltaTime as the time the last frame took; here it is always one fixed
        /// step of 1 / Player.FramesPerSecond.
        /// </summary>
        public static float deltaTime => 1f / Player.FramesPerSecond;
        public static float time => (float)Player.now;
    }

    public static class Debug
    {
        static readonly object gate = new object();
        public static void Log(object message) => Write(message);
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception exception) => Write("Exception: " + exception);

        static void Write(object message)
        {
            lock (gate) Console.Error.WriteLine(message);
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Input
    {
        internal static KeyCode pressed;
        /// <summary>
        /// Unity's GetKeyDown is true only in the frame the key went down. Here it stays true for
        /// as long as pressed holds that key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == pressed;
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlayerData");
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Unity's Quit stops the player. Here Quit only saves the prefs and sets Player.HasQuit.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Player.HasQuit = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    // Kept in memory and written to playerprefs.json in Application.persistentDataPath on Save.
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : (string)p.Value;
                return values;
            }
        }

        internal static void Clear()
        {
            lock (gate) values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate) return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            lock (gate) Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (gate) return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            lock (gate) Values[key] = value ?? "";
        }

        public static bool HasKey(string key)
        {
            lock (gate) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate) Values.Remove(key);
        }

        public static void Save()
        {
            lock (gate)
            {
                if (values == null) return;
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }
}
