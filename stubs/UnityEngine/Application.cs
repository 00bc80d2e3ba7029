// Stand-in for Unity's UnityEngine: Debug, Application, SystemInfo, Screen and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        // Where logs go; Console.Error unless a host sets another writer.
        public static TextWriter Writer { get; set; }

        private static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? "" : (type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ");
            var w = Writer ?? Console.Error;
            // an exception shows where it was thrown, as Unity's console does
            string at = type == LogType.Exception && !string.IsNullOrEmpty(stackTrace) ? "\n" + stackTrace.Split('\n')[0] : "";
            lock (w) w.WriteLine(prefix + message + at);
        }
        private static string Str(object message) => message == null ? "Null" : (message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString());

        public static void Log(object message) => Write(LogType.Log, Str(message), null);
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), null);
        public static void LogError(object message) => Write(LogType.Error, Str(message), null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1, IPhonePlayer = 8, LinuxPlayer = 13
    }

    public enum NetworkReachability { ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>
        /// Fixed in this stub, while Unity reports the platform the game really runs on, and
        /// isEditor and isPlaying follow whether it runs in the editor and in play mode.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; } = true;
        /// <summary>
        /// These can be set in this stub, while Unity's are read-only and come from the player
        /// settings.
        /// </summary>
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Program";
        public static string companyName { get; set; } = "DefaultCompany";

        // no browser here: the user sees where the link goes
        public static void OpenURL(string url) => Debug.Log("open url: " + url);
        // the program ends as Unity's player ends it: after this frame the player loop runs no more (PlayerLoop.hasQuit)
        public static void Quit() => PlayerLoop.s_QuitAsked = true;

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from an environment variable or the temp folder in this stub,
                // unlike Unity, which uses its own location for each platform.
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-persistent", companyName, productName);
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath
        {
            get
            {
                string root = RepoRoot;
                return root != null ? Path.Combine(root, "src", "Assets") : Path.Combine(AppContext.BaseDirectory, "Data");
            }
        }
        public static string streamingAssetsPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
                if (!string.IsNullOrEmpty(p)) return p;
                string root = RepoRoot;
                return root != null ? Path.Combine(root, "src", "Assets", "StreamingAssets") : Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            }
        }

        private static string s_RepoRoot;
        private static bool s_RepoRootSearched;
        // The repository root: the first folder upward holding Directory.Build.props beside a src folder.
        internal static string RepoRoot
        {
            get
            {
                if (s_RepoRootSearched) return s_RepoRoot;
                s_RepoRootSearched = true;
                foreach (var start in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
                {
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        if (File.Exists(Path.Combine(d.FullName, "Directory.Build.props")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                        {
                            s_RepoRoot = d.FullName;
                            return s_RepoRoot;
                        }
                    }
                }
                return null;
            }
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports the device's sensors.
        /// </summary>
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable in this stub, whereas Unity's Screen.width and height are read-only and give
        /// the window's size.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        // the stand-in display's full-screen modes, smallest first as Unity lists them
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        /// <summary>
        /// Applies at once in this stub, while Unity switches the resolution when the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    // Kept in a JSON file under Application.persistentDataPath, loaded on first use.
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> s_Values;
        private static string s_Path;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values == null || s_Path != path)
                {
                    s_Path = path;
                    s_Values = new Dictionary<string, JsonElement>();
                    if (File.Exists(path))
                    {
                        try
                        {
                            using var doc = JsonDocument.Parse(File.ReadAllText(path));
                            foreach (var p in doc.RootElement.EnumerateObject()) s_Values[p.Name] = p.Value.Clone();
                        }
                        catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message); }
                    }
                }
                return s_Values;
            }
        }

        internal static void ResetCache() { s_Values = null; s_Path = null; }

        private static void Put(string key, object value)
        {
            // Each set writes the file at once in this stub, whereas Unity keeps changes in memory
            // until Save is called or the application quits.
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value) => Put(key, new Dictionary<string, object> { { "int", value } });
        public static void SetFloat(string key, float value) => Put(key, new Dictionary<string, object> { { "float", value } });
        public static void SetString(string key, string value) => Put(key, new Dictionary<string, object> { { "string", value ?? "" } });

        private static bool TryGet(string key, string kind, out JsonElement v)
        {
            v = default;
            return key != null && Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Object && e.TryGetProperty(kind, out v);
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => TryGet(key, "int", out var v) ? v.GetInt32() : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => TryGet(key, "float", out var v) ? v.GetSingle() : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => TryGet(key, "string", out var v) ? v.GetString() : defaultValue;

        public static bool HasKey(string key) => key != null && Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (key != null && Values.Remove(key)) Save(); }

        public static void Save()
        {
            var values = Values;
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }
    }
}
