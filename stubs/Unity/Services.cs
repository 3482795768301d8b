// Stand-in for the Unity engine: its static services (Debug, Time, Input, Screen, Application, SystemInfo,
// Resources, SceneManager).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool developerConsoleVisible { get; set; }

        /// <summary>Every log line also goes here (the player's tests read it).</summary>
        public static event Action<string> Logged;

        private static void Write(string line)
        {
            // Line breaks become spaces, so each message is a single console line, whereas Unity
            // keeps multi-line messages as they are.
            line = line.Replace("\r", "").Replace("\n", " ");
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }

        public static void Log(object message) => Write(Text(message));
        public static void Log(object message, Object context) => Write(Text(message));
        public static void LogWarning(object message) => Write("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => Write("Warning: " + Text(message));
        public static void LogError(object message) => Write("Error: " + Text(message));
        public static void LogError(object message, Object context) => Write("Error: " + Text(message));
        public static void LogException(Exception exception) => Write($"Exception: {exception.GetType().Name}: {exception.Message} {FirstFrame(exception)}");

        private static string FirstFrame(Exception e)
        {
            var trace = e.StackTrace ?? "";
            int end = trace.IndexOf('\n');
            return (end < 0 ? trace : trace.Substring(0, end)).Trim();
        }

        private static string Text(object message) => message is null ? "Null" : message.ToString();
    }

    public static class Time
    {
        private static System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = 1 / 60f;

        internal static void Begin() => clock.Restart();

        internal static void Tick()
        {
            float now = (float)clock.Elapsed.TotalSeconds;
            // deltaTime is the raw wall-clock time between ticks with no upper cap, unlike Unity,
            // which caps it at Time.maximumDeltaTime (a third of a second by default), so a stall
            // gives one long step here.
            deltaTime = Math.Max(now - time, 1e-4f);
            time = now;
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; private set; } = FullScreenMode.Windowed;

        /// <summary>
        /// The new size applies at once, while Unity applies a resolution change only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
            fullScreenMode = mode;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static string streamingAssetsPath
        {
            get
            {
                var path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fresh value on each run, unlike Unity's identifier, which stays the same on
        /// one device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; } = Guid.NewGuid().ToString("N");
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A ScriptableObject from Resources/PATH.json beside the game; a Sprite is a blank placeholder.</summary>
        public static T Load<T>(string path) where T : Object
        {
            lock (loaded)
            {
                if (loaded.TryGetValue(typeof(T).Name + ":" + path, out var cached)) return cached as T;
                Object asset = null;
                if (typeof(T) == typeof(Sprite)) asset = new Sprite { name = Path.GetFileName(path) };
                else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
                {
                    var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                    if (File.Exists(file))
                    {
                        var so = ScriptableObject.CreateInstance(typeof(T));
                        JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                        so.name = Path.GetFileName(path);
                        asset = so;
                    }
                }
                if (asset != null) loaded[typeof(T).Name + ":" + path] = asset;
                return asset as T;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string pending;

        /// <summary>The player registers how each scene is composed (no .unity files here).</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static string activeScene { get; private set; }

        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending()
        {
            var name = pending;
            if (name == null) return;
            pending = null;
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.Unload(false);
            activeScene = name;
            Engine.Build(build);
        }
    }
}
