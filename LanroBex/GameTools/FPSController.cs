/*
 * Drives a first-person character each frame through the required CharacterController, reading
 * look, move, run, jump and crouch either from Input System actions or from legacy key and axis
 * polling, as one flag selects. Start caches the controller, its standing height and the camera
 * pivot's rest position, and disables the component if the camera references are missing. Update
 * yaws the body, then pitches, bobs and rolls the camera pivot, then reads input, builds
 * horizontal speed plus vertical velocity from gravity and jumps, and moves once. OnEnable and
 * OnDisable enable and disable the actions.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    /// <summary>
    /// FPSController
    /// FPS Controller for Unity with support for New Input System.
    /// Provides movement, camera look, crouching, running, jumping, and configurable headbob/roll effects.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
    public class FPSController : MonoBehaviour
    {
        #region Styled Header
        [StyledBox("🕹️ FPS Controller System", "logo", "#008B8B", textColor: "#FFFFFF", alignment: TextAnchor.MiddleCenter, height: 36, iconSize: 32, fontSize: 16)]
        public string headerDummy;
        #endregion

        #region Input Settings
        [Separator("🆕 New Input System Settings")]
        [Tooltip("Enable this if using the new Input System.")]
        public bool useNewInputSystem = false;

        [ShowIf("useNewInputSystem", true)]
        [Header("🎮 New Input System Actions")]
        [Tooltip("🕹️ Input action for movement (New Input System).")]
        public InputAction moveAction;
        [ShowIf("useNewInputSystem", true)]
        [Tooltip("⏫ Input action for jumping (New Input System).")]
        public InputAction jumpAction;
        [ShowIf("useNewInputSystem", true)]
        [Tooltip("🔻 Input action for crouching (New Input System).")]
        public InputAction crouchAction;
        [ShowIf("useNewInputSystem", true)]
        [Tooltip("🏃 Input action for running (New Input System).")]
        public InputAction runAction;
        #endregion

        #region Camera Components
        [Separator("🎥 Camera & Mouse Look")]
        [Tooltip("Reference to the camera pivot (for pitch/headbob/roll).")]
        public Transform cameraPivot;
        [Tooltip("Camera component (child of cameraPivot).")]
        public Camera mainCamera;
        #endregion

        #region Old Input System Keys
        [Separator("⌨️ Old Input System Settings")]
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("⬆️ Key for moving forward (Old Input System).")]
        public KeyCode forwardKey = KeyCode.W;
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("⬇️ Key for moving backward (Old Input System).")]
        public KeyCode backwardKey = KeyCode.S;
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("⬅️ Key for moving left (Old Input System).")]
        public KeyCode leftKey = KeyCode.A;
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("➡️ Key for moving right (Old Input System).")]
        public KeyCode rightKey = KeyCode.D;
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("⏫ Key for jumping (Old Input System).")]
        public KeyCode jumpKey = KeyCode.Space;
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("🔻 Key for crouching (Old Input System).")]
        public KeyCode crouchKey = KeyCode.C;
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("🏃 Key for running (Old Input System).")]
        public KeyCode runKey = KeyCode.LeftShift;
        #endregion

        #region Movement Settings
        [Separator("🚶 Movement Settings")]
        [Tooltip("Walking speed of the player.")]
        public float speed = 5f;
        [Tooltip("Running speed when holding the run key.")]
        public float runSpeed = 8f;
        [Tooltip("Gravity applied to the character.")]
        public float gravity = -9.81f;
        [Separator("⏫ Jump & 🔻 Crouch Settings")]
        [Tooltip("Enable or disable jumping.")]
        public bool canJump = true;
        [ShowIf("canJump", true)]
        [Tooltip("Force applied when jumping.")]
        public float jumpForce = 5f;
        [Tooltip("Enable or disable crouching.")]
        public bool canCrouch = true;
        [ShowIf("canCrouch", true)]
        [Tooltip("Height of the character when crouching.")]
        public float crouchHeight = 1f;
        #endregion

        #region Mouse Look Settings
        [Tooltip("Mouse look sensitivity.")]
        public float mouseSensitivity = 2f;
        [Tooltip("Clamp look up/down (pitch).")]
        public float pitchClamp = 85f;
        #endregion

        #region Headbob/Roll Settings
        [Separator("🎵 Headbob Settings")]
        [Tooltip("Enable camera headbob while walking/running.")]
        public bool enableHeadBob = true;
        [ShowIf("enableHeadBob", true)]
        [Tooltip("Amplitude of the headbob movement.")]
        public float headBobAmplitude = 0.1f;
        [ShowIf("enableHeadBob", true)]
        [Tooltip("Frequency of the headbob movement.")]
        public float headBobFrequency = 8f;
        [ShowIf("enableHeadBob", true)]
        [Tooltip("Headbob multiplier when running.")]
        public float runHeadBobMultiplier = 1.5f;
        [ShowIf("enableHeadBob", true)]
        [Tooltip("Maximum roll Z (degrees).")]
        [Range(0f, 10f)]
        public float headBobRollAmplitude = 0.5f;
        #endregion

        #region Private References
        private CharacterController controller;
        /// <summary>
        /// Only the y component is used; horizontal motion is rebuilt from input every frame.
        /// </summary>
        private Vector3 velocity;
        private float originalHeight;
        private bool isCrouching = false;
        private bool isRunning = false;
        /// <summary>
        /// Also read by the headbob test before it is refreshed, so the bob follows the previous
        /// frame's input and run state.
        /// </summary>
        private Vector2 moveInput;
        /// <summary>
        /// Accumulated degrees; yaw is never wrapped or clamped, pitch is clamped each frame.
        /// </summary>
        private float yaw, pitch;
        private Vector3 pivotInitialPos;
        /// <summary>
        /// Reset to 0 whenever bobbing stops, so each bob starts at zero phase with no offset jump.
        /// </summary>
        private float headBobTimer = 0f;
        #endregion

        #region Debug Settings
        [Separator("🐞 Debug Settings")]
        [Tooltip("Enable debug logs in the console.")]
        public bool showDebugLogs = false;
        #endregion

        #region Core Lifecycles
        private void OnEnable()
        {
            if (useNewInputSystem)
            {
                // Null-conditional calls skip actions left unassigned.
                moveAction?.Enable();
                jumpAction?.Enable();
                crouchAction?.Enable();
                runAction?.Enable();
            }
        }

        private void Start()
        {
            controller = GetComponent<CharacterController>();
            // Captured before any crouch, so ToggleCrouch can restore the standing height.
            originalHeight = controller.height;

            if (cameraPivot == null || mainCamera == null)
            {
                Debug.LogError("[FPSController] CameraPivot and/or MainCamera not assigned!");
                // Disabling stops Update, which would otherwise dereference the missing pivot
                // every frame; OnDisable then runs and disables any actions.
                enabled = false;
                return;
            }

            pivotInitialPos = cameraPivot.localPosition;

            // Locking keeps mouse deltas flowing at screen edges, so the view can keep turning.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        private void Update()
        {
            // --- Mouse look ---
            float mouseX = 0f, mouseY = 0f;

            if (useNewInputSystem)
            {
                if (Mouse.current != null)
                {
                    var mouseDelta = Mouse.current.delta.ReadValue();
                    mouseX = mouseDelta.x * mouseSensitivity * 0.02f;
                    mouseY = mouseDelta.y * mouseSensitivity * 0.02f;
                }
            }
            else
            {
                mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
                mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity;
            }

            yaw += mouseX;
            // Subtracted so moving the mouse up gives negative X rotation, which tilts the view
            // upward.
            pitch -= mouseY;
            pitch = Mathf.Clamp(pitch, -pitchClamp, pitchClamp);

            // Yaw goes on the body so transform.forward and right follow the view horizontally;
            // pitch stays on the pivot, so looking up or down does not tilt movement.
            transform.localRotation = Quaternion.Euler(0f, yaw, 0f);

            // --- Headbob/sway and roll ---
            float rollZ = 0f;
            if (enableHeadBob && controller.isGrounded && moveInput.magnitude > 0.1f)
            {
                float effectiveBob = isRunning ? runHeadBobMultiplier : 1f;
                headBobTimer += Time.deltaTime * headBobFrequency * effectiveBob;
                // At 60 fps walking, the phase advances 8 / 60 ≈ 0.13 rad per frame. Running at
                // 1.5 gives a cycle of 2π / 12 ≈ 0.52 s, with vertical peaks of 0.15 and sideways
                // peaks of 0.075.
                float yOffset = Mathf.Sin(headBobTimer) * headBobAmplitude * effectiveBob;
                float xOffset = Mathf.Sin(headBobTimer * 0.5f) * headBobAmplitude * 0.5f * effectiveBob;
                rollZ = Mathf.Sin(headBobTimer) * headBobRollAmplitude;
                cameraPivot.localPosition = pivotInitialPos + new Vector3(xOffset, yOffset, 0f);
            }
            else
            {
                // A fraction of the remaining distance is covered each frame, about one sixth at
                // 60 fps, so the pivot eases back to rest.
                cameraPivot.localPosition = Vector3.Lerp(cameraPivot.localPosition, pivotInitialPos, Time.deltaTime * 10f);
                // Starts from the current roll, so it decays over frames. LerpAngle handles the
                // 0–360 wrap of localEulerAngles, so 359.5 moves toward 0 by the short way.
                rollZ = Mathf.LerpAngle(cameraPivot.localEulerAngles.z, 0f, Time.deltaTime * 10f);
                headBobTimer = 0f;
            }

            // --- Pitch + roll on the camera pivot ---
            cameraPivot.localRotation = Quaternion.Euler(pitch, 0f, rollZ);

            // --- Player movement (controller) ---
            if (useNewInputSystem && moveAction != null)
            {
                moveInput = moveAction.ReadValue<Vector2>();
            }
            else
            {
                // Each axis ends up in -1..1; opposite keys cancel, and a diagonal gives magnitude
                // √2 until the clamp below.
                moveInput = Vector2.zero;
                if (Input.GetKey(forwardKey)) moveInput.y += 1f;
                if (Input.GetKey(backwardKey)) moveInput.y -= 1f;
                if (Input.GetKey(rightKey)) moveInput.x += 1f;
                if (Input.GetKey(leftKey)) moveInput.x -= 1f;
            }

            // --- Running ---
            if (useNewInputSystem && runAction != null)
            {
                isRunning = runAction.ReadValue<float>() > 0.1f;
            }
            else
            {
                isRunning = Input.GetKey(runKey);
            }

            // --- Gravity and jumping ---
            if (controller.isGrounded && velocity.y < 0)
                velocity.y = -2f;

            // velocity.y has just been reset to -2 when grounded and falling, so the jump value
            // set here replaces it. Gravity is still subtracted in the same frame, giving 5 - 9.81
            // × dt on the first step.
            if (useNewInputSystem && jumpAction != null)
            {
                if (canJump && jumpAction.triggered && controller.isGrounded)
                    velocity.y = jumpForce;
            }
            else if (!useNewInputSystem)
            {
                if (canJump && Input.GetKeyDown(jumpKey) && controller.isGrounded)
                    velocity.y = jumpForce;
            }

            // --- Crouching ---
            if (useNewInputSystem && crouchAction != null)
            {
                // Each trigger flips the state. canCrouch is checked only when toggling, so
                // clearing it while crouched leaves the character crouched.
                if (crouchAction.triggered && canCrouch)
                    ToggleCrouch();
            }
            else if (!useNewInputSystem)
            {
                if (canCrouch && Input.GetKeyDown(crouchKey))
                    ToggleCrouch();
            }

            // While grounded, the -2 reset keeps a small downward move each frame instead of
            // letting fall speed build up.
            velocity.y += gravity * Time.deltaTime;

            // --- Movement calculation ---
            float currentSpeed = isRunning ? runSpeed : speed;
            // Turns (1, 1) into about (0.707, 0.707), so diagonal keys are no faster than straight
            // ones.
            moveInput = Vector2.ClampMagnitude(moveInput, 1f);
            Vector3 move = transform.right * moveInput.x + transform.forward * moveInput.y;
            Vector3 finalMove = move * currentSpeed;
            // Vertical motion comes only from velocity.y, replacing whatever y the input direction
            // carried.
            finalMove.y = velocity.y;
            // One Move per frame; multiplying by deltaTime turns units per second into this
            // frame's distance.
            controller.Move(finalMove * Time.deltaTime);

            // --- Debug logs ---
            if (showDebugLogs)
            {
                Debug.Log($"[FPSController] MoveInput: {moveInput}, Running: {isRunning}, Crouching: {isCrouching}, VelocityY: {velocity.y}, Grounded: {controller.isGrounded}, Pitch: {pitch}, Yaw: {yaw}, RollZ: {rollZ}");
            }
        }
        #endregion

        #region Crouch Logic
        private void ToggleCrouch()
        {
            isCrouching = !isCrouching;
            // Restores the height cached in Start when standing up.
            controller.height = isCrouching ? crouchHeight : originalHeight;
            if (showDebugLogs)
            {
                Debug.Log($"[FPSController] Crouch toggled: {isCrouching}");
            }
        }
        #endregion

        #region Enable/Disable
        private void OnDisable()
        {
            // Disabled whatever the flag holds now, so switching useNewInputSystem while enabled
            // leaves no action enabled.
            moveAction?.Disable();
            // Called even when the flag is false, since disabling an action that was never enabled
            // is harmless here.
            jumpAction?.Disable();
            crouchAction?.Disable();
            runAction?.Disable();
        }
        #endregion

        #region Footer
        [Separator("TEAM ALPHA & OMEGA")]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", textColor: "#000000", height: 36, fontSize: 10)]
        [HideInInspector]
        public string teamDummy1;
        #endregion
    }
}
