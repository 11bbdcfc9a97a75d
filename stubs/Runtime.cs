// Stand-in for the Unity engine: Time, Debug, Input, PlayerPrefs, Application and SceneManager,
// each doing its plain work for the host's frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Read-only here and fixed at 0.02, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        private static void Write(string mark, string format, object[] args) =>
            Console.WriteLine(mark + string.Format(CultureInfo.InvariantCulture, format, args));

        public static void LogFormat(string format, params object[] args) => Write("", format, args);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", format, args);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", format, args);

        public static void Assert(bool condition, string message)
        {
            if (!condition)
                Write("Assertion failed: ", "{0}", new object[] {message});
        }

        /// <summary>
        /// Draws nothing here; in Unity the ray shows in the Scene view for the given duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    /// <summary>
    /// These members number from 0 in declaration order here, unlike Unity's KeyCode, whose values
    /// differ, so casts between keys and integers give other results.
    /// </summary>
    public enum KeyCode
    {
        Space,
        A,
        D,
        S,
        W,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        Mouse0,
        Mouse1
    }

    /// <summary>Fed by the host each frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();

        public static Vector2 mouseScrollDelta { get; internal set; }
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
            mouseScrollDelta = default;
        }
    }

    /// <summary>Kept in memory and written to the host's file by Save() and when the host stops.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null)
                    return _values;
                var path = UnityStandIn.Host.PlayerPrefsPath;
                return _values = path != null && File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
            }
        }

        internal static void Forget() => _values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            var path = UnityStandIn.Host.PlayerPrefsPath;
            if (path != null)
                File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }

    public static class Application
    {
        /// <summary>Stops the host's loop.</summary>
        public static void Quit() => UnityStandIn.Host.QuitRequested = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly bool _valid;

        internal Scene(int buildIndex)
        {
            this.buildIndex = buildIndex;
            _valid = true;
        }

        public int buildIndex { get; }
        public bool IsValid() => _valid;
    }

    public static class SceneManager
    {
        internal static Scene Active = new Scene(0);
        internal static int? Pending;

        public static Scene GetActiveScene() => Active;

        /// <summary>At the end of the frame, destroys the scene and builds the one the host registered for that index.</summary>
        public static void LoadScene(int sceneBuildIndex) => Pending = sceneBuildIndex;
    }
}
