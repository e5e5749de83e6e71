// Stand-in for Unity's services: Time, Input, PlayerPrefs, Debug, Application, Resources, TextAsset, Screen, Handheld, LayerMask, JsonUtility, SceneManager, Assert.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>Game time advanced by the host in fixed steps of 1/60 s.</summary>
    public static class Time
    {
        internal static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime => 1f / 60f;
        public static int frameCount { get; internal set; }
        internal static double exactTime => frameCount / 60.0;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    /// <summary>Input state set by the host; a key-up lasts one frame.</summary>
    public static class Input
    {
        private static HashSet<string> pendingKeys = new HashSet<string>();
        private static HashSet<string> keysUp = new HashSet<string>();
        private static readonly HashSet<int> mouseHeld = new HashSet<int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool multiTouchEnabled { get; set; } = true;

        private static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.LeftBracket: return "[";
                case KeyCode.RightBracket: return "]";
                default: return key.ToString().ToLowerInvariant();
            }
        }

        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(KeyName(key));
        /// <summary>
        /// An unknown name just reads false here; Unity throws an ArgumentException for a key name
        /// it does not know.
        /// </summary>
        public static bool GetKeyUp(string name) => keysUp.Contains(name.ToLowerInvariant());
        public static bool GetMouseButton(int button) => mouseHeld.Contains(button);
        /// <summary>
        /// An axis that was never set reads 0 here; Unity throws an ArgumentException for an axis
        /// not defined in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        /// <summary>Host: the key is released in the next frame (true during that frame only).</summary>
        public static void SetKeyUp(KeyCode key) => pendingKeys.Add(KeyName(key));

        /// <summary>Host: a key by Unity's name ("escape", "[") or by KeyCode name ("Escape").</summary>
        public static void SetKeyUp(string name) => pendingKeys.Add(Enum.TryParse(name, true, out KeyCode key) && name.Length > 1 ? KeyName(key) : name.ToLowerInvariant());

        /// <summary>Host: the axis holds the value until set again.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void SetMouseButton(int button, bool held)
        {
            if (held)
            {
                mouseHeld.Add(button);
            }
            else
            {
                mouseHeld.Remove(button);
            }
        }

        internal static void NextFrame()
        {
            keysUp = pendingKeys;
            pendingKeys = new HashSet<string>();
        }

        internal static void Clear()
        {
            pendingKeys.Clear();
            keysUp.Clear();
            mouseHeld.Clear();
            axes.Clear();
            multiTouchEnabled = true;
        }
    }

    /// <summary>Preferences kept in one JSON file (GAME_PREFS_PATH, default playerprefs.json), read lazily, written by Save.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath => Environment.GetEnvironmentVariable("GAME_PREFS_PATH") is string p && p.Length > 0 ? p : "playerprefs.json";

        private static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                }
                return store;
            }
        }

        internal static void Forget() => store = null;

        private static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.ints[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.strings[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) => Remove(key);

        /// <summary>
        /// Unity also writes preferences to disk when the application quits; here nothing reaches
        /// the file unless Save is called.
        /// </summary>
        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    /// <summary>Prints log lines to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        /// <summary>GAME_DATA_PATH, else the Assets folder found walking up from the current directory, then from the program's.</summary>
        public static string dataPath
        {
            get
            {
                var set = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(set))
                {
                    return set;
                }
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        var candidate = Path.Combine(dir.FullName, "Assets");
                        if (Directory.Exists(candidate))
                        {
                            return candidate;
                        }
                    }
                }
                return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// This only prints the address; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        /// <summary>
        /// This only sets Host.QuitRequested; Unity's player closes the application, and the Unity
        /// editor ignores Quit.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    /// <summary>A text or binary file loaded from Resources.</summary>
    public class TextAsset : Object
    {
        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
    }

    public static class Resources
    {
        /// <summary>The prefab registered under that name, else a TextAsset from dataPath/Resources/path(.bytes|.txt|.json).</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var prefab = Host.GetPrefab(path);
            if (prefab != null && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
            {
                return prefab;
            }
            if (prefab != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return prefab.GetComponent(systemTypeInstance);
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in new[] { ".bytes", ".txt", ".json" })
                {
                    var file = Path.Combine(Application.dataPath, "Resources", path + ext);
                    if (File.Exists(file))
                    {
                        return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                    }
                }
            }
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
    }

    public static class Screen
    {
        /// <summary>
        /// This is a fixed value; Unity reports the display's dpi, or 0 when it cannot tell.
        /// </summary>
        public static float dpi => 320f;
    }

    public static class Handheld
    {
        /// <summary>
        /// Both methods are empty here; on iOS and Android, Unity shows or hides a spinning
        /// activity indicator.
        /// </summary>
        public static void StartActivityIndicator()
        {
        }

        public static void StopActivityIndicator()
        {
        }
    }

    public struct LayerMask
    {
        /// <summary>Default is 0 and BG is 8; any other name is -1.</summary>
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "BG" ? 8 : -1;
    }

    /// <summary>Unity's JSON: public (or [SerializeField]) instance fields only, no properties.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = MakeOptions(false);
        private static readonly JsonSerializerOptions Pretty = MakeOptions(true);

        private static JsonSerializerOptions MakeOptions(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(FieldsOnly);
            return new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                WriteIndented = indented,
                NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
            };
        }

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            info.Properties.Clear();
            var stack = new List<Type>();
            for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
            {
                stack.Insert(0, t);
            }
            foreach (var t in stack)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        // Unity writes a null string as "".
                        p.Get = f.FieldType == typeof(string) ? o => f.GetValue(o) ?? "" : f.GetValue;
                        p.Set = f.SetValue;
                        info.Properties.Add(p);
                    }
                }
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Options);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, Options);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scene loads run the builder the host registered for the name.</summary>
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.QueueSceneLoad(sceneName, 3);
    }
}

namespace UnityEngine
{
    /// <summary>A scene load in progress: progress rises over a few frames, then the scene is built and isDone turns true.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal int framesLeft;

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// This has no members here; Unity's Assert offers checks such as IsTrue and AreEqual.
    /// </summary>
    public static class Assert
    {
    }
}
