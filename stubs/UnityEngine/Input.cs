// Stand-in for Unity's UnityEngine: Input (driven by state that the host sets per frame), KeyCode, Touch, sensors and the Cursor (kept, not drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311,
        RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
    }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 rotationRate { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0f, -1f, 0f);
        public Vector3 userAcceleration { get; set; }
        public float updateInterval { get; set; } = 0.1f;
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float magneticHeading { get; set; }
        public float trueHeading { get; set; }
        public float headingAccuracy { get; set; }
        public Vector3 rawVector { get; set; }
        public double timestamp { get; set; }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
        public float altitude { get; set; }
        public float horizontalAccuracy { get; set; }
        public float verticalAccuracy { get; set; }
        public double timestamp { get; set; }
    }

    public class LocationService
    {
        public bool isEnabledByUser { get; set; }
        public LocationServiceStatus status { get; set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get; set; }
        public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        public void Start(float desiredAccuracyInMeters) => Start();
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) => Start();
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    // Reads state that the host sets. "Down" and "Up" last one frame: they are cleared at the end of PlayerLoop.Frame().
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_ReleaseNextFrame = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static readonly HashSet<string> s_ButtonsHeld = new HashSet<string>();
        private static readonly HashSet<string> s_ButtonsDown = new HashSet<string>();
        private static readonly HashSet<string> s_ButtonsUp = new HashSet<string>();
        private static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool mousePresent { get; set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool touchSupported { get; set; }
        public static string inputString { get; set; } = "";
        public static Vector3 acceleration { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Unknown;
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Compass compass { get; } = new Compass();
        public static LocationService location { get; } = new LocationService();
        public static bool compensateSensors { get; set; } = true;
        public static bool backButtonLeavesApp { get; set; }
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString => "";
        public static Vector2 compositionCursorPos { get; set; }

        // ---- host side ----
        // Holds or releases a key (or mouse button as KeyCode.Mouse0..6); transitions give Down/Up for this frame.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held && s_Held.Add(key)) s_Down.Add(key);
            else if (!held && s_Held.Remove(key)) s_Up.Add(key);
        }
        // Presses a key for one frame: down and held now, released (Up) on the next frame.
        public static void SetKeyDown(KeyCode key)
        {
            SetKey(key, true);
            s_ReleaseNextFrame.Add(key);
        }
        public static void SetKeyUp(KeyCode key) => SetKey(key, false);
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);
        public static void SetMouseButtonDown(int button) => SetKeyDown(KeyCode.Mouse0 + button);
        public static void SetMouseButtonUp(int button) => SetKey(KeyCode.Mouse0 + button, false);
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;
        public static void SetButton(string buttonName, bool held)
        {
            if (held && s_ButtonsHeld.Add(buttonName)) s_ButtonsDown.Add(buttonName);
            else if (!held && s_ButtonsHeld.Remove(buttonName)) s_ButtonsUp.Add(buttonName);
        }
        public static void SetTouches(params Touch[] touches) => s_Touches = touches ?? new Touch[0];

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_ButtonsDown.Clear();
            s_ButtonsUp.Clear();
            foreach (var k in s_ReleaseNextFrame) if (s_Held.Remove(k)) s_Up.Add(k);
            s_ReleaseNextFrame.Clear();
            mouseScrollDelta = Vector2.zero;
            inputString = "";
        }

        public static void ResetAll()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_ReleaseNextFrame.Clear();
            s_Axes.Clear(); s_ButtonsHeld.Clear(); s_ButtonsDown.Clear(); s_ButtonsUp.Clear();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            inputString = "";
            acceleration = Vector3.zero;
        }

        // ---- game side ----
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(string name) => TryKey(name, out var k) && GetKey(k);
        public static bool GetKeyDown(string name) => TryKey(name, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => TryKey(name, out var k) && GetKeyUp(k);
        private static bool TryKey(string name, out KeyCode key)
        {
            key = KeyCode.None;
            if (string.IsNullOrEmpty(name)) return false;
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
            if (n == "enter") n = "Return";
            if (n == "up") n = "UpArrow"; else if (n == "down") n = "DownArrow"; else if (n == "left") n = "LeftArrow"; else if (n == "right") n = "RightArrow";
            return Enum.TryParse(n, true, out key);
        }

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;

        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName)
        {
            float v = GetAxis(axisName);
            return v > 0f ? 1f : (v < 0f ? -1f : 0f);
        }
        public static bool GetButton(string buttonName) => s_ButtonsHeld.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => s_ButtonsDown.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => s_ButtonsUp.Contains(buttonName);

        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];
        public static void ResetInputAxes() { s_Axes.Clear(); }
        public static string[] GetJoystickNames() => new string[0];
    }

    public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    // the pointer's image and visibility are kept; nothing is drawn
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; Cursor.hotspot = hotspot; }
    }
}
