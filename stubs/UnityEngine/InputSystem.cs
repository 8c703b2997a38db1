// Stand-in for Unity's Input System package: InputAction with its phases and callbacks, raised only
// while the action is enabled, from what the host performs (UnityStandIn.Host.Perform / Release), at
// the start of the next frame as the package processes its events; Mouse.current.delta; MouseButton.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    [Serializable]
    public class InputAction
    {
        [SerializeField] string m_Name;
        [NonSerialized] bool m_Enabled;
        [NonSerialized] object m_Value;
        [NonSerialized] InputActionPhase m_Phase;
        [NonSerialized] int m_PerformedFrame;

        public InputAction(string name = null) { m_Name = name; }

        public string name => m_Name;
        public bool enabled => m_Enabled;
        /// <summary>True in the frame the action performed.</summary>
        public bool triggered => m_Enabled && m_PerformedFrame > 0 && m_PerformedFrame == Time.frameCount;

        public event Action<CallbackContext> started, performed, canceled;

        public void Enable() { if (m_Enabled) return; m_Enabled = true; m_Phase = InputActionPhase.Waiting; }
        /// <summary>Disables the action; one in progress is canceled first.</summary>
        public void Disable()
        {
            if (!m_Enabled) return;
            if (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed) Cancel();
            m_Enabled = false;
        }

        public T ReadValue<T>() where T : struct => m_Enabled ? Convert<T>(m_Value, this) : default;

        internal static T Convert<T>(object value, InputAction action) where T : struct
        {
            switch (value)
            {
                case null: return default;
                case T t: return t;
                default: throw new InvalidOperationException($"Cannot read value of type '{typeof(T).Name}' from action '{action.name}' (its value is a {value.GetType().Name})");
            }
        }

        // The host's input: a press or value change starts (once) and performs; a release cancels.
        internal void Actuate(object value)
        {
            if (!m_Enabled) return;
            m_Value = value;
            if (m_Phase == InputActionPhase.Waiting) Raise(started, InputActionPhase.Started);
            m_PerformedFrame = Time.frameCount;
            Raise(performed, InputActionPhase.Performed);
        }
        internal void Cancel()
        {
            if (!m_Enabled || m_Phase == InputActionPhase.Waiting) return;
            m_Value = null;
            Raise(canceled, InputActionPhase.Canceled);
            m_Phase = InputActionPhase.Waiting;
        }
        void Raise(Action<CallbackContext> callbacks, InputActionPhase phase)
        {
            m_Phase = phase;
            if (callbacks == null) return;
            var context = new CallbackContext(this, phase, m_Value);
            foreach (Action<CallbackContext> cb in callbacks.GetInvocationList())
            {
                try { cb(context); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public struct CallbackContext
        {
            readonly object m_Value;
            internal CallbackContext(InputAction action, InputActionPhase phase, object value) { this.action = action; this.phase = phase; m_Value = value; }
            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public T ReadValue<T>() where T : struct => Convert<T>(m_Value, action);
        }
    }

    public class Vector2Control
    {
        readonly Func<Vector2> m_Read;
        internal Vector2Control(Func<Vector2> read) { m_Read = read; }
        public Vector2 ReadValue() => m_Read();
    }

    public class Mouse
    {
        static readonly Mouse s_Mouse = new Mouse();
        public static Mouse current => s_Mouse;
        /// <summary>The mouse's movement this frame, in pixels.</summary>
        public Vector2Control delta { get; } = new Vector2Control(() => Input.frameDelta);
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public enum MouseButton { Left, Right, Middle, Forward, Back }
}
