/*
 * Locks and hides the cursor on one input and frees it on another, in one of two modes. In legacy
 * mode Update polls a mouse button to lock and a key to unlock, but only when enableMouseLock is
 * set. In new-system mode OnEnable ties two InputActions to the same LockCursor and UnlockCursor
 * helpers. Both helpers keep _isLocked in step with the cursor state.
 */
using LanroBex.EditorTools;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

namespace LanroBex.GameTools
{
    public class MouseLockToggle : MonoBehaviour
    {
        // =========================
        // DUMMY (used ONLY for styled header)
        // =========================
        [StyledBox(
            "🖱️ Mouse Lock Toggle",
            "logo",
            "#008B8B",
            false,
            false,
            "#FFFFFF",
            TextAnchor.MiddleCenter,
            36f,
            32f,
            16
        )]
        public string headerDummy;

        [Separator("🆕 New Input System Settings")]
        [Tooltip("Enable the new Input System (InputAction).")]
        public bool useNewInputSystem;

        [ShowIf("useNewInputSystem", true)]
        [Tooltip("Action to lock the cursor.")]
        public InputAction lockAction;

        [ShowIf("useNewInputSystem", true)]
        [Tooltip("Action to unlock the cursor.")]
        public InputAction unlockAction;

        [Separator("⌨️ Old Input System Settings")]
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("🔘 Key used to trigger the event (Old Input System).")]
        public MouseButton mouseLockAction = MouseButton.Right;

        [ShowIf("useNewInputSystem", false)]
        [Tooltip("🔘 Key used to trigger the event (Old Input System).")]
        public KeyCode keyUnLockAction = KeyCode.Escape;

        [Separator("🔐 Lock Settings")]
        [Tooltip("If true, enables mouse lock system.")]
        public bool enableMouseLock = true;

        /// <summary>
        /// Read only by the legacy path, so a lock press is ignored while already locked and an
        /// unlock press is ignored while free.
        /// </summary>
        private bool _isLocked = false;

        private void OnEnable()
        {
            if (useNewInputSystem)
            {
                // Handlers are attached before the actions are enabled, so the first performed
                // callback reaches them.
                lockAction.performed += OnLockPerformed;
                unlockAction.performed += OnUnlockPerformed;
                lockAction.Enable();
                unlockAction.Enable();
            }
        }

        private void OnDisable()
        {
            lockAction.performed -= OnLockPerformed;
            unlockAction.performed -= OnUnlockPerformed;
            lockAction.Disable();
            unlockAction.Disable();
        }

        /// <summary>
        /// This and OnUnlockPerformed check neither enableMouseLock nor _isLocked, so in new-system
        /// mode every performed callback applies.
        /// </summary>
        private void OnLockPerformed(InputAction.CallbackContext ctx)
        {
            LockCursor();
        }

        private void OnUnlockPerformed(InputAction.CallbackContext ctx)
        {
            UnlockCursor();
        }

        private void Update()
        {
            // Returning here for the new system leaves those actions to their callbacks, so
            // enableMouseLock gates only the legacy mode.
            if (!enableMouseLock || useNewInputSystem)
                return;

            // The MouseButton value is cast to its integer and passed as the legacy mouse-button
            // index.
            if (Input.GetMouseButtonDown((int)mouseLockAction) && !_isLocked)
                LockCursor();

            if (Input.GetKeyDown(keyUnLockAction) && _isLocked)
                UnlockCursor();
        }

        private void LockCursor()
        {
            // Locked also pins the cursor to the view centre; the cursor is hidden as well, and
            // UnlockCursor reverses both.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            _isLocked = true;
        }

        private void UnlockCursor()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            _isLocked = false;
        }

        [Separator("TEAM NORA & LEON")]
        [StyledBox(
            "(c) LanroBex",
            backgroundColor: "#CCCCCC",
            height: 36f,
            textColor: "#000000",
            fontSize: 10
        )]
        [HideInInspector]
        public string teamDummy1;
    }
}
