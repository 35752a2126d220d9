// Stand-ins for Unity's static services: Time, Debug, PlayerPrefs (in memory), Screen, Application, Input.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = unscaledDeltaTime = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Log("Log", message);
        public static void LogWarning(object message) => EngineHost.Log("Warning", message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(args.Length == 0 ? format : string.Format(format, args));
        public static void LogError(object message) => EngineHost.Log("Error", message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(args.Length == 0 ? format : string.Format(format, args));
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        /// <summary>
        /// Save does nothing and values live only in this static dictionary, whereas Unity writes
        /// PlayerPrefs to disk.
        /// </summary>
        public static void Save() { }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        private static Resolution current;
        public static Resolution currentResolution { get => current; set => current = value; }
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static Rect safeArea => new Rect(0, 0, width, height);

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            current = new Resolution { width = 1920, height = 1080 };
            width = 1080;
            height = 1920;
        }

        static Screen() => Reset();
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, Android, IPhonePlayer, WindowsPlayer, LinuxPlayer }

    public static class Application
    {
        public static string version { get; set; } = "1.0.0";
        /// <summary>
        /// The platform is fixed at LinuxEditor and persistentDataPath is the temp folder. Unity
        /// reports the real platform and an app folder.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
        public static string persistentDataPath => System.IO.Path.GetTempPath();
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public enum KeyCode { None, Escape, Return, Space, Backspace }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.IsKeyDown(key.ToString().ToLowerInvariant());
    }
}
