// Stand-in for Unity's legacy Input Manager (keys, mouse buttons, axes, mouse position) and Cursor,
// fed by the host (UnityStandIn.Host.Press, SetMouseButton, SetMouseDelta, SetAxis...). A change the
// host makes is seen from the next frame on; Down/Up hold for that frame only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, Space = 32, Minus = 45, Equals = 61,
        A = 97, B = 98, C = 99, D = 100, M = 109, S = 115, V = 118, W = 119,
        LeftShift = 304,
        Mouse0 = 323,   // mouse button n is Mouse0 + n
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Input
    {
        // Held keys as the host set them; the state this frame sees, and the last frame's.
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Now = new HashSet<KeyCode>(), s_Before = new HashSet<KeyCode>();
        // Axes set by the host, held until set again; a name first set there becomes defined.
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        // Mouse movement in pixels for the coming frame, and the one being played.
        internal static Vector2 pendingDelta, frameDelta;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => s_Now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Now.Contains(key) && !s_Before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Now.Contains(key) && s_Before.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => GetKeyUp(MouseKey(button));
        internal static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return KeyCode.Mouse0 + button;
        }

        /// <summary>An axis of the Input Manager: one the host set, else a mouse axis (the frame's movement times
        /// the default sensitivity 0.1); any other name is not set up.</summary>
        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out var v)) return v;
            switch (axisName)
            {
                case "Mouse X": return frameDelta.x * 0.1f;
                case "Mouse Y": return frameDelta.y * 0.1f;
                default: throw new ArgumentException($"Input Axis {axisName} is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
        }

        internal static void Reset()
        {
            held.Clear(); s_Now.Clear(); s_Before.Clear(); axes.Clear();
            pendingDelta = frameDelta = Vector2.zero; mousePosition = Vector3.zero;
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
        }
        internal static void BeginFrame()
        {
            s_Now.Clear(); s_Now.UnionWith(held);
            frameDelta = pendingDelta; pendingDelta = Vector2.zero;
        }
        internal static void EndFrame()
        {
            s_Before.Clear(); s_Before.UnionWith(s_Now);
            frameDelta = Vector2.zero;
        }
    }
}
