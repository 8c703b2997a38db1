// Stand-in for Unity's Input System package: InputAction with its callbacks, raised only while the
// action is enabled, from what the host performs (UnityStandIn.Host.Perform / Release), at the start
// of the next frame as the package processes its events; Mouse.current.delta; MouseButton.
using System;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public class InputAction
    {
        [SerializeField] string m_Name;
        [NonSerialized] bool m_Enabled, m_InProgress;
        [NonSerialized] object m_Value;
        [NonSerialized] int m_PerformedFrame;

        public InputAction() { }
        public InputAction(string name = null) { m_Name = name; }

        public bool enabled => m_Enabled;
        /// <summary>True in the frame the action performed.</summary>
        public bool triggered => m_Enabled && m_PerformedFrame > 0 && m_PerformedFrame == Time.frameCount;

        public event Action<CallbackContext> started, performed, canceled;

        public void Enable() => m_Enabled = true;
        /// <summary>Disables the action; one in progress is canceled first.</summary>
        public void Disable()
        {
            if (!m_Enabled) return;
            Cancel();
            m_Enabled = false;
        }

        public T ReadValue<T>() where T : struct
        {
            switch (m_Enabled ? m_Value : null)
            {
                case null: return default;
                case T t: return t;
                default: throw new InvalidOperationException($"Cannot read value of type '{typeof(T).Name}' from action '{m_Name}' (its value is a {m_Value.GetType().Name})");
            }
        }

        // The host's input: a press or value change starts (once) and performs; a release cancels.
        internal void Actuate(object value)
        {
            if (!m_Enabled) return;
            m_Value = value;
            if (!m_InProgress) { m_InProgress = true; Raise(started); }
            m_PerformedFrame = Time.frameCount;
            Raise(performed);
        }
        internal void Cancel()
        {
            if (!m_Enabled || !m_InProgress) return;
            m_Value = null;
            m_InProgress = false;
            Raise(canceled);
        }
        static void Raise(Action<CallbackContext> callbacks)
        {
            if (callbacks == null) return;
            foreach (Action<CallbackContext> cb in callbacks.GetInvocationList())
            {
                try { cb(default); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>What a callback gets; the project's callbacks read nothing from it.</summary>
        public struct CallbackContext { }
    }

    public class Vector2Control
    {
        internal Vector2Control() { }
        /// <summary>The mouse's movement this frame, in pixels.</summary>
        public Vector2 ReadValue() => Input.frameDelta;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control delta { get; } = new Vector2Control();
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public enum MouseButton { Right = 1 }
}
