// Stand-in for Unity's legacy Input Manager (keys, mouse buttons, axes, mouse position) and Cursor,
// fed by the host (UnityStandIn.Host.SetKey, SetMouseButton, SetMouseDelta, SetAxis...). A change the
// host makes is seen from the next frame on; Down/Up hold for that frame only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public enum CursorLockMode { None, Locked, Confined }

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
        static readonly HashSet<string> s_DefaultAxes = new HashSet<string>
            { "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel" };
        // Mouse movement in pixels for the coming frame, and the one being played.
        internal static Vector2 pendingDelta, frameDelta;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => s_Now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Now.Contains(key) && !s_Before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Now.Contains(key) && s_Before.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(MouseKey(button));
        public static bool GetMouseButtonDown(int button) => GetKeyDown(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => GetKeyUp(MouseKey(button));
        internal static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return KeyCode.Mouse0 + button;
        }

        /// <summary>An axis of the Input Manager; the mouse axes are the frame's movement times the default sensitivity 0.1.</summary>
        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out var v)) return v;
            if (!s_DefaultAxes.Contains(axisName)) throw new ArgumentException($"Input Axis {axisName} is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            switch (axisName)
            {
                case "Mouse X": return frameDelta.x * 0.1f;
                case "Mouse Y": return frameDelta.y * 0.1f;
                case "Horizontal": return Pair(KeyCode.D, KeyCode.A, KeyCode.RightArrow, KeyCode.LeftArrow);
                case "Vertical": return Pair(KeyCode.W, KeyCode.S, KeyCode.UpArrow, KeyCode.DownArrow);
                default: return 0f;
            }
        }
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        static float Pair(KeyCode pos, KeyCode neg, KeyCode altPos, KeyCode altNeg)
            => (GetKey(pos) || GetKey(altPos) ? 1f : 0f) - (GetKey(neg) || GetKey(altNeg) ? 1f : 0f);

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
