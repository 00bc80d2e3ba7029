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
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }

        private static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? "" : (type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ");
            var w = Writer ?? Console.Error;
            // an exception shows where it was thrown, as Unity's console does
            string at = type == LogType.Exception && !string.IsNullOrEmpty(stackTrace) ? "\n" + stackTrace.Split('\n')[0] : "";
            lock (w) w.WriteLine(prefix + message + at);
            Application.RaiseLog(message, stackTrace ?? "", type);
        }
        private static string Str(object message) => message == null ? "Null" : (message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString());

        public static void Log(object message) => Write(LogType.Log, Str(message), null);
        public static void Log(object message, Object context) => Write(LogType.Log, Str(message), null);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(CultureInfo.InvariantCulture, format, args), null);
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Str(message), null);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(CultureInfo.InvariantCulture, format, args), null);
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);
        public static void LogError(object message) => Write(LogType.Error, Str(message), null);
        public static void LogError(object message, Object context) => Write(LogType.Error, Str(message), null);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(CultureInfo.InvariantCulture, format, args), null);
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, Str(message), null);

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), null); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Str(message), null); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(CultureInfo.InvariantCulture, format, args), null); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Lumin = 33, Stadia = 34, CloudRendering = 35, PS5 = 44
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Hindi = 42, Unknown = 43, Hungarian = 18
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum ApplicationInstallMode { Unknown = 0, Store = 1, DeveloperBuild = 2, Adhoc = 3, Enterprise = 4, Editor = 5 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static bool isBatchMode => true;
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; } = true;
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2021.3.0f1";
        public static string productName { get; set; } = "Program";
        public static string companyName { get; set; } = "DefaultCompany";
        public static string identifier { get; set; } = "com.DefaultCompany.Program";
        public static string cloudProjectId => "";
        public static ApplicationInstallMode installMode => ApplicationInstallMode.DeveloperBuild;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static int backgroundLoadingPriority { get; set; }

        // The last URL passed to OpenURL, and whether Quit was called (hosts and tests read these).
        public static string LastOpenedURL { get; private set; }
        public static bool QuitRequested { get; private set; }
        public static int QuitExitCode { get; private set; }

        public static void OpenURL(string url) { LastOpenedURL = url; }
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            QuitRequested = true;
            QuitExitCode = exitCode;
            quitting?.Invoke();
        }
        internal static void ResetState() { LastOpenedURL = null; QuitRequested = false; QuitExitCode = 0; }

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-persistent", companyName, productName);
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath
        {
            get
            {
                string p = Path.Combine(Path.GetTempPath(), "unity-cache", companyName, productName);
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

        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.IsRegistered(levelName);
        public static bool HasUserAuthorization(UserAuthorization mode) => false;
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) => new AsyncOperation(true);
    }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceUniqueIdentifier => "00000000000000000000000000000000stand-in";
        public static string deviceModel => "PC";
        public static string deviceName => "stand-in";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => "Linux";
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
        public static string processorType => "x86_64";
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 2000;
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 2048;
        public static string graphicsDeviceName => "Stand-in Renderer";
        public static string graphicsDeviceVendor => "Stand-in";
        public static string graphicsDeviceVersion => "OpenGL 4.5";
        public static int graphicsDeviceID => 0;
        public static int graphicsDeviceVendorID => 0;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.OpenGLCore;
        public static int graphicsShaderLevel => 50;
        public static bool graphicsMultiThreaded => false;
        public static int maxTextureSize => 16384;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsLocationService => false;
        public static bool supportsVibration => false;
        public static bool supportsInstancing => true;
        public static bool supportsComputeShaders => true;
        public static bool supportsImageEffects => true;
        public static bool supportsShadows => true;
        public static bool supportsRenderTextures => true;
        public static int supportedRenderTargetCount => 8;
        public static float batteryLevel => -1f;
        public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
        public static bool SupportsTextureFormat(TextureFormat format) => true;
    }

    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }
    public enum BatteryStatus { Unknown = 0, Charging = 1, Discharging = 2, NotCharging = 3, Full = 4 }

    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3
    }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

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
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static bool showCursor { get; set; } = true;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
        public static void SetResolution(int width, int height, FullScreenMode mode) { SetResolution(width, height, mode != FullScreenMode.Windowed); fullScreenMode = mode; }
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
        public static void DeleteAll() { Values.Clear(); Save(); }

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
