// Stand-in for Unity's UnityEngine: Input (driven by state that the host sets per frame: keys, the mouse's buttons, position and wheel), KeyCode, Touch, sensors and the Cursor (not drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27, F = 102, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, Mouse0 = 323
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float trueHeading { get; set; }
    }

    public enum LocationServiceStatus { Stopped = 0, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    public class LocationService
    {
        public LocationServiceStatus status { get; set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get; set; }
        // no location service here
        public void Start() { status = LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    // Reads state that the host sets. "Down", "Up" and the wheel last one frame: they are cleared at the end of PlayerLoop.Frame().
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_ReleaseNextFrame = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static Vector3 acceleration { get; set; }
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Compass compass { get; } = new Compass();
        public static LocationService location { get; } = new LocationService();

        // ---- host side ----
        // Holds or releases a key (or mouse button as KeyCode.Mouse0..6); a press gives Down, a release Up for this frame.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) { if (s_Held.Add(key)) s_Down.Add(key); }
            else if (s_Held.Remove(key)) s_Up.Add(key);
        }
        // Presses a key for one frame: down and held now, released on the next frame.
        public static void SetKeyDown(KeyCode key)
        {
            SetKey(key, true);
            s_ReleaseNextFrame.Add(key);
        }
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (var k in s_ReleaseNextFrame) if (s_Held.Remove(k)) s_Up.Add(k);
            s_ReleaseNextFrame.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        public static void ResetAll()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_ReleaseNextFrame.Clear();
            s_Axes.Clear();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            acceleration = Vector3.zero;
        }

        // ---- game side ----
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => s_Up.Contains(KeyCode.Mouse0 + button);

        // the wheel's axis follows mouseScrollDelta at Unity's default sensitivity (0.1 a notch)
        public static float GetAxis(string axisName) => (s_Axes.TryGetValue(axisName, out var v) ? v : 0f) + (axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y * 0.1f : 0f);

        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
    }

    public enum CursorMode { Auto = 0 }

    // the pointer's visibility is kept; its image is not drawn
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
