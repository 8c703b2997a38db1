/*
 * Rotates this transform locally from mouse movement by adding scaled deltas into pitch and yaw
 * angles each frame and rebuilding the rotation from them with no roll. With the new Input System
 * the delta comes from lookAction, or from the current mouse when lookAction is absent, and a
 * right-click action sets isCameraActive through its started and canceled callbacks. With the
 * legacy system Update reads named axes and polls the right mouse button itself. When
 * EnableMouseDown is off, Update forces isCameraActive on every frame, so looking never pauses.
 */
using LanroBex.EditorTools;
using UnityEngine;
using UnityEngine.InputSystem;

namespace LanroBex.GameTools
{
    public class MouseLookCamera : MonoBehaviour
    {
        // =========================
        // DUMMY (used ONLY for styled header)
        // =========================
        [StyledBox(
            "🖱️ Mouse Look Camera",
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

        [Separator("🆕 New Input System")]
        [Tooltip("Enable this if you're using the new Input System.")]
        public bool useNewInputSystem;

        [ShowIf("useNewInputSystem", true)]
        [Header("🎮 Input Actions")]
        [Tooltip("🎯 InputAction used for mouse look.")]
        public InputAction lookAction;

        [ShowIf("useNewInputSystem", true)]
        [Tooltip(
            "🖱️ InputAction used to activate camera control (e.g., right-click)."
        )]
        public InputAction rightClickAction;

        [Tooltip("If true, requires right mouse button to be held to rotate camera.")]
        public bool EnableMouseDown = true;

        [Tooltip("Enable unlimited Y-axis rotation (horizontal).")]
        public bool unlimitedHorizontalRotation;

        [Separator("⌨️ Old Input System")]
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("➡️ Name of the input axis for horizontal mouse movement.")]
        public string mouseXInputName = "Mouse X";
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("⬆️ Name of the input axis for vertical mouse movement.")]
        public string mouseYInputName = "Mouse Y";

        [Separator("🎚️ Sensitivity Settings")]
        [Tooltip("Mouse look sensitivity multiplier.")]
        public float sensitivity = 2f;

        [ShowIf("unlimitedHorizontalRotation", false)]
        [Tooltip("Maximum vertical angle (X-axis) for look up/down.")]
        public float maxYAngle = 45f;

        [ShowIf("unlimitedHorizontalRotation", false)]
        [Tooltip("Maximum horizontal angle (Y-axis) for look left/right.")]
        public float maxZAngle = 80f;

        [Separator("🐞 Debug Settings")]
        [Tooltip("Enable this to display debug messages in the console.")]
        public bool showDebugLogs = false;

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

        /// <summary>
        /// Accumulated pitch and yaw in degrees; they start at 0, so the transform's starting
        /// rotation is overwritten on the first active frame.
        /// </summary>
        private float rotationX;
        private float rotationY;

        /// <summary>
        /// Gates rotation in both modes; set by the right-click callbacks, by the legacy button
        /// polling, or forced true when EnableMouseDown is off.
        /// </summary>
        private bool isCameraActive = false;

        private void OnEnable()
        {
            if (useNewInputSystem)
            {
                if (lookAction != null)
                    lookAction.Enable();

                // The right-click handlers are attached only if EnableMouseDown is on when the
                // component is enabled; turning it on later does not attach them.
                if (EnableMouseDown)
                {
                    if (rightClickAction != null)
                    {
                        rightClickAction.started += OnRightClickStarted;
                        rightClickAction.canceled += OnRightClickCanceled;
                        rightClickAction.Enable();
                    }
                }

                if (showDebugLogs)
                    Debug.Log("[MouseLookCamera] Input system actions enabled.");
            }
        }

        private void Update()
        {
            // The flag is never reset here, so after EnableMouseDown is switched off and back on,
            // the camera stays active until the next right-button release.
            if (!EnableMouseDown)
                isCameraActive = true;

            if (useNewInputSystem)
            {
                if (!isCameraActive)
                    return;

                Vector2 lookInput = Vector2.zero;

                // Without a lookAction the raw mouse delta is read directly; if neither exists,
                // input stays zero and the angles are only re-clamped.
                if (lookAction != null)
                {
                    lookInput = lookAction.ReadValue<Vector2>();
                }
                else if (Mouse.current != null)
                {
                    lookInput = Mouse.current.delta.ReadValue();
                }

                // Moving up gives positive y and lowers rotationX, tilting the view upward; with
                // sensitivity 2 a y of 3 subtracts 6, so -42 becomes -48 and is clamped to -45 at
                // the default maxYAngle.
                rotationX -= lookInput.y * sensitivity;
                rotationX = Mathf.Clamp(rotationX, -maxYAngle, maxYAngle);

                rotationY += lookInput.x * sensitivity;
                // With unlimitedHorizontalRotation set, rotationY grows without bound and Euler
                // wraps it; otherwise it stays within ±maxZAngle, 80 by default.
                if (!unlimitedHorizontalRotation)
                    rotationY = Mathf.Clamp(rotationY, -maxZAngle, maxZAngle);

                // Roll is always 0 and the rotation is local, so it is relative to any parent.
                transform.localRotation = Quaternion.Euler(rotationX, rotationY, 0f);

                if (showDebugLogs)
                    Debug.Log($"[MouseLookCamera] Look input (fallback): {lookInput}");
            }
            else
            {
                // Button 1 is the right mouse button; isCameraActive holds between the press and
                // release frames.
                if (EnableMouseDown)
                {
                    if (Input.GetMouseButtonDown(1))
                    {
                        isCameraActive = true;
                    }
                    else if (Input.GetMouseButtonUp(1))
                    {
                        isCameraActive = false;
                    }

                    if (!isCameraActive)
                        return;
                }

                // The axis names must exist in the legacy Input Manager settings.
                float mouseY = Input.GetAxis(mouseYInputName);
                float mouseX = Input.GetAxis(mouseXInputName);

                rotationX -= mouseY * sensitivity;
                rotationX = Mathf.Clamp(rotationX, -maxYAngle, maxYAngle);

                rotationY += mouseX * sensitivity;
                if (!unlimitedHorizontalRotation)
                    rotationY = Mathf.Clamp(rotationY, -maxZAngle, maxZAngle);

                transform.localRotation = Quaternion.Euler(rotationX, rotationY, 0f);

                if (showDebugLogs)
                    Debug.Log($"[MouseLookCamera] Mouse X: {mouseX}, Mouse Y: {mouseY}");
                // The null-conditional keeps this log from throwing when no mouse is present; the
                // value then prints as empty.
                if (showDebugLogs)
                    Debug.Log(
                        $"Mouse delta: {Mouse.current?.delta.ReadValue()}"
                    );
            }
        }

        private void OnDisable()
        {
            // Both actions are cleaned up whichever mode is set; removing a handler that was never
            // attached has no effect.
            if (lookAction != null)
                lookAction.Disable();

            if (rightClickAction != null)
            {
                rightClickAction.started -= OnRightClickStarted;
                rightClickAction.canceled -= OnRightClickCanceled;
                rightClickAction.Disable();
            }

            if (showDebugLogs)
                Debug.Log("[MouseLookCamera] Input system actions disabled.");
        }

        private void OnRightClickStarted(InputAction.CallbackContext ctx)
        {
            isCameraActive = true;
        }

        private void OnRightClickCanceled(InputAction.CallbackContext ctx)
        {
            isCameraActive = false;
        }
    }
}
