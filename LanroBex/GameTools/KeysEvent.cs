/*
 * Turns one key into UnityEvents, reading either the legacy Input class each frame in Update or
 * three InputAction callbacks that OnEnable wires up and OnDisable removes. Key down, key up and
 * key held each map to their own event. With useToggle set, presses go through HandleKeyPress,
 * which flips toggleState and fires the ON or OFF event instead. The two modes differ: the legacy
 * path skips the up and held events while toggling, whereas the new-system down and up events fire
 * whatever the toggle setting.
 */
using LanroBex.EditorTools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace LanroBex.GameTools
{
    public class KeysEvent : MonoBehaviour
    {
        [StyledBox("🎛️ Keys Event System", "logo", "#008B8B", false, false, "#FFFFFF", TextAnchor.MiddleCenter, 36f, 32f, 16)]
        public string headerDummy;

        [Separator("⌨️ Old Input System Settings")]
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("🔘 Key used to trigger the event (Old Input System).")]
        public KeyCode key = KeyCode.Space;

        [Separator("🆕 New Input System Settings")]
        [Tooltip("Enable this if you're using the new Input System.")]
        public bool useNewInputSystem;

        [ShowIf("useNewInputSystem", true)]
        [Header("🎮 New Input System Actions")]
        [Tooltip("⏺️ Input action for 'key held'.")]
        public InputAction keypressEvent;

        [ShowIf("useNewInputSystem", true)]
        [Tooltip("⬇️ Input action for 'key down'.")]
        public InputAction keyDownEvent;

        [ShowIf("useNewInputSystem", true)]
        [Tooltip("⬆️ Input action for 'key up'.")]
        public InputAction keyUpEvent;

        [Separator("🔁 Toggle Settings")]
        [Tooltip("If true, pressing the key toggles between ON/OFF states.")]
        public bool useToggle = false;

        [Separator("🎬 Event Bindings")]
        [Tooltip("Event triggered while the key is held.")]
        public UnityEvent onKeypressEvent;

        [Tooltip("Event triggered when the key is pressed down.")]
        public UnityEvent onKeyDownEvent;

        [Tooltip("Event triggered when the key is released.")]
        public UnityEvent onKeyUpEvent;

        [ShowIf("useToggle", true)]
        [Tooltip("Event triggered when toggle is turned ON.")]
        public UnityEvent onToggleOnEvent;

        [ShowIf("useToggle", true)]
        [Tooltip("Event triggered when toggle is turned OFF.")]
        public UnityEvent onToggleOffEvent;

        [Separator("🐞 Debug Settings")]
        [Tooltip("Enable debug logs in the console.")]
        public bool showDebugLogs = false;

        [Separator("TEAM NORA & LEON")]
        [StyledBox("(c) LanroBex", backgroundColor: "#CCCCCC", height: 36f, textColor: "#000000", fontSize: 10)]
        [HideInInspector]
        public string teamDummy1;

        /// <summary>
        /// Not reset in OnEnable or OnDisable, so the ON/OFF state carries over when the component
        /// is re-enabled.
        /// </summary>
        private bool toggleState = false;

        private void OnEnable()
        {
            if (useNewInputSystem)
            {
                // All three actions are required; if any one is missing, none is subscribed or
                // enabled, and the component stays silent in new-system mode.
                if (keypressEvent == null || keyDownEvent == null || keyUpEvent == null)
                {
                    Debug.LogWarning("[KeysEvent] One or more InputActions are not assigned!");
                    return;
                }

                // Handlers are attached before Enable so that the first performed callback after
                // enabling already reaches them.
                keypressEvent.performed += OnKeypressPerformed;
                keyDownEvent.performed += OnKeyDownPerformed;
                keyUpEvent.performed += OnKeyUpPerformed;

                keypressEvent.Enable();
                keyDownEvent.Enable();
                keyUpEvent.Enable();

                if (showDebugLogs)
                    Debug.Log("[KeysEvent] InputActions enabled in OnEnable.");
            }
        }

        private void OnDisable()
        {
            // Removing exactly the handlers added in OnEnable keeps a re-enabled component from
            // running each callback twice.
            keypressEvent.performed -= OnKeypressPerformed;
            keyDownEvent.performed -= OnKeyDownPerformed;
            keyUpEvent.performed -= OnKeyUpPerformed;

            keypressEvent.Disable();
            keyDownEvent.Disable();
            keyUpEvent.Disable();

            if (showDebugLogs)
                Debug.Log("[KeysEvent] InputActions disabled in OnDisable.");
        }

        private void Update()
        {
            // Update drives only the legacy mode; the new-system mode reacts solely through the
            // performed callbacks.
            if (!useNewInputSystem)
            {
                if (Input.GetKeyDown(key))
                {
                    if (showDebugLogs)
                        Debug.Log($"[KeysEvent] KeyDown detected: {key}");

                    // The down event fires before the toggle flips, so listeners on onKeyDownEvent
                    // still see the previous toggle state.
                    onKeyDownEvent.Invoke();
                    if (useToggle) HandleKeyPress();
                }

                // While toggling, key-up and held events are skipped entirely in this mode.
                if (!useToggle)
                {
                    if (Input.GetKeyUp(key))
                    {
                        if (showDebugLogs)
                            Debug.Log($"[KeysEvent] KeyUp detected: {key}");

                        onKeyUpEvent.Invoke();
                    }

                    // GetKey is also true on the press frame, so one tap lasting one frame fires
                    // onKeyDownEvent and then onKeypressEvent in the same Update.
                    if (Input.GetKey(key))
                    {
                        if (showDebugLogs)
                            Debug.Log($"[KeysEvent] KeyHeld detected: {key}");

                        onKeypressEvent.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Gère le comportement de toggle ou déclenche l’event standard.
        /// Appelé par l’ancien système et par le nouveau système.
        /// </summary>
        private void HandleKeyPress()
        {
            // The legacy path calls this only when useToggle is set, so the else branch is reached
            // only through OnKeypressPerformed.
            if (useToggle)
            {
                // Starting from false, the first press turns the state true and fires
                // onToggleOnEvent; the second turns it false and fires onToggleOffEvent.
                toggleState = !toggleState;

                if (showDebugLogs)
                    Debug.Log($"[KeysEvent] Toggle state changed: {toggleState}");

                if (toggleState)
                    onToggleOnEvent.Invoke();
                else
                    onToggleOffEvent.Invoke();
            }
            else
            {
                if (showDebugLogs)
                    Debug.Log("[KeysEvent] KeypressEvent invoked.");

                onKeypressEvent.Invoke();
            }
        }

        // ---------- Nouveau système: callbacks ----------

        private void OnKeypressPerformed(InputAction.CallbackContext ctx)
        {
            if (showDebugLogs)
                Debug.Log("[KeysEvent] Keypress performed.");

            // With useToggle set, the held action toggles the state instead of firing
            // onKeypressEvent.
            HandleKeyPress();
        }

        private void OnKeyDownPerformed(InputAction.CallbackContext ctx)
        {
            if (showDebugLogs)
                Debug.Log("[KeysEvent] KeyDown performed.");

            // Unlike the legacy path, this fires even while useToggle is on.
            onKeyDownEvent.Invoke();
        }

        private void OnKeyUpPerformed(InputAction.CallbackContext ctx)
        {
            if (showDebugLogs)
                Debug.Log("[KeysEvent] KeyUp performed.");

            onKeyUpEvent.Invoke();
        }
    }
}
