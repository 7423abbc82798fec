// Stand-in for Unity's Application, Time, Debug, PlayerPrefs, Screen, SystemInfo and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1f; }
        /// <summary>
        /// The clock moves only here, by the step given, not from real frame time as in Unity, and
        /// deltaTime is not clamped to a maximum.
        /// </summary>
        internal static void Advance(float dt) {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
            frameCount++;
        }
    }

    public static class Debug {
        static readonly object lk = new object();
        /// <summary>
        /// Always true, whereas Unity gives false in a release player.
        /// </summary>
        public static bool isDebugBuild => true;
        static void Write(LogType type, string msg, string stack, Exception e = null) {
            lock (lk) Console.WriteLine(e != null ? "Exception: " + e : type == LogType.Log ? msg : type + ": " + msg);
            try { Application.RaiseLog(msg, stack, type); } catch (Exception ex) { lock (lk) Console.WriteLine("logMessageReceived handler failed: " + ex); }
        }
        static string S(object o) => o?.ToString() ?? "Null";
        public static void Log(object message) => Write(LogType.Log, S(message), "");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, S(message), "");
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, S(message), "");
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, S(message), ""); }
    }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string msg, string stack, LogType type) {
            logMessageReceived?.Invoke(msg, stack, type);
        }

        static string persistent;
        public static string persistentDataPath {
            // Taken from UNITY_PERSISTENT_DATA_PATH when it is set and not empty, else a
            // PersistentData folder under the working directory, created on first read; Unity
            // picks its own per-platform folder.
            get { if (persistent == null) SetPersistentDataPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p.Length > 0 ? p : Path.Combine(Environment.CurrentDirectory, "PersistentData")); return persistent; }
        }
        internal static void SetPersistentDataPath(string path) { persistent = Path.GetFullPath(path); Directory.CreateDirectory(persistent); }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        /// <summary>
        /// Fixed here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }
    }

    public static class Screen {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 440f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    // Kept as JSON in <persistentDataPath>/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs {
        static Dictionary<string, JsonElement> data;
        static readonly object lk = new object();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Unload() { lock (lk) data = null; }
        static Dictionary<string, JsonElement> Data {
            get {
                if (data == null)
                    data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return data;
            }
        }
        /// <summary>
        /// Rewrites the whole file on each set, while Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Put(string key, object value) { lock (lk) { Data[key] = JsonSerializer.SerializeToElement(value); Save(); } }
        static JsonElement? Get(string key) { lock (lk) return Data.TryGetValue(key, out var v) ? v : (JsonElement?)null; }

        public static void SetInt(string key, int value) => Put(key, value);
        public static void SetFloat(string key, float value) => Put(key, new[] { value }); // a one-element array tells floats from ints
        public static void SetString(string key, string value) => Put(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is JsonElement e && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key) is JsonElement e && e.ValueKind == JsonValueKind.Array ? e[0].GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key) is JsonElement e && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static bool HasKey(string key) { lock (lk) return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (lk) { if (Data.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (lk) { Data.Clear(); Save(); } }
        public static void Save() { lock (lk) File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
    }
}
