// Stand-in of Unity's static services (Time, Input, KeyCode, Application, Debug, PlayerPrefs): plain
// stand-in with the members that the client scripts call. Engine.Step drives Time; the host presses
// keys with Input.PressKey; PlayerPrefs live in memory only.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The length of the current Engine.Step.</summary>
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.clock;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>Stand-in only: the key counts as pressed down during the next Engine.Step.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }
    }

    public static class Application
    {
        public static string identifier => "ixs.standalone";

        /// <summary>IXS_DATA_PATH if set, else a folder under the system temp dir; made if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("IXS_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "ixs-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static bool HasKey(string key) => ints.ContainsKey(key);
        public static void DeleteAll() => ints.Clear();
    }
}
