// Stand-in for the player's input devices: the host presses keys and mouse buttons, moves the mouse,
// sets axes and performs Input System actions; each takes effect at the start of the next frame.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UnityStandIn
{
    public static partial class Host
    {
        static readonly List<(InputAction action, object value)> s_ActionQueue = new List<(InputAction, object)>();

        static partial void InputReset() { Input.Reset(); s_ActionQueue.Clear(); }
        static partial void InputBeginFrame()
        {
            Input.BeginFrame();
            var queue = s_ActionQueue.ToArray();
            s_ActionQueue.Clear();
            foreach (var (action, value) in queue)
                if (value == null) action.Cancel(); else action.Actuate(value);
        }
        static partial void InputEndFrame() => Input.EndFrame();

        /// <summary>Holds the key down (or lets it go) until told otherwise.</summary>
        static void SetKey(KeyCode key, bool down) { if (down) Input.held.Add(key); else Input.held.Remove(key); }
        public static void Press(KeyCode key) => SetKey(key, true);
        public static void Release(KeyCode key) => SetKey(key, false);
        /// <summary>Holds mouse button 0 (left), 1 (right) or 2 (middle) down or lets it go.</summary>
        public static void SetMouseButton(int button, bool down) => SetKey(Input.MouseKey(button), down);
        /// <summary>Moves the mouse by the given pixels during the next frame (Mouse X/Y, Mouse.current.delta, mousePosition).</summary>
        public static void SetMouseDelta(Vector2 pixels)
        {
            Input.pendingDelta += pixels;
            Input.mousePosition += (Vector3)pixels;
        }
        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
        /// <summary>Sets a named axis of the Input Manager (defining it if new); it keeps the value until set again.</summary>
        public static void SetAxis(string name, float value) => Input.axes[name] = value;

        /// <summary>Actuates an action (a button press is 1): started if it was waiting, then performed; only an enabled action reacts.</summary>
        public static void Perform(InputAction action) => s_ActionQueue.Add((action, 1f));
        public static void Perform(InputAction action, Vector2 value) => s_ActionQueue.Add((action, value));
        /// <summary>Lets the action's control go: canceled, and its value back to default.</summary>
        public static void Release(InputAction action) => s_ActionQueue.Add((action, null));
    }
}
