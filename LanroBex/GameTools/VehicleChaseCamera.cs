/*
 * Positions a camera behind and above a target in each LateUpdate, following one of several view
 * presets that the user cycles with legacy keys or Input System actions. Each frame, height, yaw
 * and distance are smoothed toward the active preset's pivot. A position and look rotation are
 * built from them, and the camera can be pulled in along a spherecast from the look point. The
 * result is then applied directly or blended from the pose captured at the last view switch.
 * Collision distance persists between frames and is reset to -1 on every switch, and a mask of the
 * target's own layers is rebuilt on start, enable, validate and parent change so those layers are
 * removed from collision checks.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace LanroBex.GameTools
{
    [AddComponentMenu("LanroBex/Game Tools/Camera/🏍️ Vehicle Chase Camera", 13)]
    public class VehicleChaseCamera : MonoBehaviour
    {
        [LanroBex.EditorTools.StyledBox(
            "🏍️ Vehicle Chase Camera (Multi-View)",
            "logo",
            "#008B8B",
            false,
            false,
            "#FFFFFF",
            TextAnchor.MiddleCenter,
            34f,
            28f,
            16
        )]
        public string headerDummy;

        [LanroBex.EditorTools.Separator("🎯 Target", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Transform to follow (vehicle/player root).")]
        public Transform target;

        [Tooltip("Global default mount point (child on the vehicle). Each View can override with its own pivot.")]
        public Transform mountPoint;

        [LanroBex.EditorTools.ShowIf("autoFindTarget", true)]     
        [LanroBex.EditorTools.TagSelector(false)]  
        [Tooltip("Unity Tag used by Auto-Find.")]
        public string targetTag = "Player";

        [Tooltip("Auto-find target at Start() if Target is null.")]
        public bool autoFindTarget;

        [LanroBex.EditorTools.Separator("🎛 Views", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("List of camera views you can cycle through.")]
        public ViewPreset[] views;

        [Tooltip("Index of initial view on Start.")]
        public int startViewIndex;

        [LanroBex.EditorTools.Separator("🔁 Switching", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Blend duration (seconds) when switching views. 0 = instant.")]
        [Min(0f)]
        public float switchBlendTime = 0.25f;

        [Tooltip("Easing curve used for switching blend (position & rotation).")]
        public AnimationCurve switchEase = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        [Tooltip("Use New Input System actions for switching.")]
        public bool useNewInputSystem;

        [LanroBex.EditorTools.ShowIf("useNewInputSystem", false)]
        [Tooltip("Key (Old Input System) to go to next view.")]
        public KeyCode keyNextView = KeyCode.V;

        [LanroBex.EditorTools.ShowIf("useNewInputSystem", false)]
        [Tooltip("Key (Old Input System) to go to previous view.")]
        public KeyCode keyPrevView = KeyCode.B;

        [LanroBex.EditorTools.ShowIf("useNewInputSystem", true)]
        [Tooltip("InputAction to go to next view (performed).")]
        public InputAction nextViewAction;

        [LanroBex.EditorTools.ShowIf("useNewInputSystem", true)]
        [Tooltip("InputAction to go to previous view (performed).")]
        public InputAction prevViewAction;

        // State
        float _yawVel;
        /// <summary>
        /// Velocity state that SmoothDamp and SmoothDampAngle update by ref; it must persist
        /// between frames for the damping to stay continuous.
        /// </summary>
        float _distVel;
        float _smoothedDistance;
        /// <summary>
        /// A world-space y value, not an offset above the pivot.
        /// </summary>
        float _currentHeight;
        float _currentYaw;
        /// <summary>
        /// Kept inside the views bounds by the clamps in Start and SetView, and by the modular wrap
        /// in NextView and PrevView.
        /// </summary>
        int _viewIndex;

        // Blend
        bool _isBlending;
        /// <summary>
        /// Blend progress measured in units of switchBlendTime; the blend ends once it reaches 1.
        /// </summary>
        float _blendT;
        /// <summary>
        /// The camera pose frozen at the moment SetView switched views; the blend runs from here
        /// toward the live target pose.
        /// </summary>
        Vector3 _blendStartPos;
        Quaternion _blendStartRot;

        [Tooltip("When false, yaw is not forced to the pivot (external scripts can control it).")]
        public bool lockYawToTarget = true;

        [LanroBex.EditorTools.Separator("⏱ Update", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("When true, uses Time.fixedDeltaTime for smoothing (nice if vehicle body has no interpolation).")]
        public bool physicsDelta;

        [LanroBex.EditorTools.Separator("🧱 Collision", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Enable camera collision to avoid clipping through walls/props.")]
        public bool collisionEnabled = true;

        [LanroBex.EditorTools.ShowIf("collisionEnabled", true)]
        [Tooltip("Layers considered obstacles for the camera (vehicle layers are auto-excluded if ignoreTargetColliders = true).")]
        public LayerMask collisionLayers = ~0;

        [LanroBex.EditorTools.ShowIf("collisionEnabled", true)]
        [Tooltip("Sphere radius used for collision checking.")]
        [Min(0f)]
        public float collisionRadius = 0.3f;

        [LanroBex.EditorTools.ShowIf("collisionEnabled", true)]
        [Tooltip("Minimal distance between look origin and camera when obstructed.")]
        [Min(0f)]
        public float minCollisionDistance = 0.5f;

        [LanroBex.EditorTools.ShowIf("collisionEnabled", true)]
        [Tooltip("Extra offset from the hit surface so the camera doesn't hug the wall.")]
        [Min(0f)]
        public float surfaceOffset = 0.1f;

        [LanroBex.EditorTools.ShowIf("collisionEnabled", true)]
        [Tooltip("How fast the camera returns to full distance after obstruction clears (units/sec).")]
        [Min(0f)]
        public float collisionReturnSpeed = 10f;

        [LanroBex.EditorTools.ShowIf("collisionEnabled", true)]
        [Tooltip("If true, automatically excludes the target's layers (target + children) from collision checks.")]
        public bool ignoreTargetColliders = true;

        [LanroBex.EditorTools.Separator("🧪 Debug & Gizmos", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Draw debug gizmos for collision (look line, spherecast radius, final vs desired positions).")]
        public bool drawCollisionGizmos;

        [Tooltip("Logs internal values each frame.")]
        public bool showDebugLogs;

        [LanroBex.EditorTools.Separator("⚓💪TEAM NORTH & SOUTH", "#000000", TextAnchor.MiddleLeft, 12)]
        [LanroBex.EditorTools.StyledBox("(c) LanroBex", null, "#CCCCCC", false, false, "#000000", TextAnchor.MiddleLeft, 36f, 0f, 10)]
        [HideInInspector]
        public string teamDummy1;

        // Runtime collision state
        float _collisionDistance = -1f;
        /// <summary>
        /// Captured at the end of each LateUpdate only so OnDrawGizmosSelected can draw the last
        /// frame.
        /// </summary>
        Vector3 _lastDesiredNoCol;
        Vector3 _lastFinalPos;
        Vector3 _lastLookOrigin;

        /// <summary>
        /// One bit per layer used by the target's colliders, the target itself and the mount point.
        /// </summary>
        int _targetLayersMask;

        void Start()
        {
            if (target == null && autoFindTarget && !string.IsNullOrWhiteSpace(targetTag))
            {
                GameObject go = GameObject.FindGameObjectWithTag(targetTag);
                // If nothing carries the tag, target stays null and LateUpdate returns early every
                // frame.
                if (go) target = go.transform;
            }

            if (views == null || views.Length == 0)
                views = new[] { new ViewPreset() };

            _viewIndex = Mathf.Clamp(startViewIndex, 0, views.Length - 1);

            // Smoothing starts from wherever the camera was placed, so the first frames ease in
            // instead of jumping; distance starts at the preset value and needs no easing.
            _currentYaw = transform.eulerAngles.y;
            _currentHeight = transform.position.y;
            _smoothedDistance = views[_viewIndex].distance;

            // -1 tells ResolveCollision to start from the full unobstructed distance.
            _collisionDistance = -1f;
            // Needed here as well as in OnEnable, because OnEnable runs before Start and cannot
            // yet see a target found by auto-find.
            RebuildTargetLayersMask();
        }

        void OnValidate()
        {
            // Runs in the editor when inspector values change, so the mask follows edits to target
            // and mountPoint.
            RebuildTargetLayersMask();
        }

        void OnTransformParentChanged()
        {
            // Runs when this camera's own parent changes.
            RebuildTargetLayersMask();
        }

        void OnEnable()
        {
            if (useNewInputSystem)
            {
                // Bound only if useNewInputSystem is true when enabled; OnDisable unbinds them
                // whatever the flag holds then.
                if (nextViewAction != null) { nextViewAction.performed += OnNextView; nextViewAction.Enable(); }
                if (prevViewAction != null) { prevViewAction.performed += OnPrevView; prevViewAction.Enable(); }
            }
            RebuildTargetLayersMask();
        }

        void OnDisable()
        {
            // Removing a handler that was never added leaves the event unchanged, so this holds
            // even when OnEnable bound nothing.
            if (nextViewAction != null) { nextViewAction.performed -= OnNextView; nextViewAction.Disable(); }
            if (prevViewAction != null) { prevViewAction.performed -= OnPrevView; prevViewAction.Disable(); }
        }

        void LateUpdate()
        {
            if (target == null || views == null || views.Length == 0) return;

            if (!useNewInputSystem)
            {
                // A switch made here already applies this frame, because _viewIndex is read below.
                if (Input.GetKeyDown(keyNextView)) NextView();
                if (Input.GetKeyDown(keyPrevView)) PrevView();
            }

            float dt = physicsDelta ? Time.fixedDeltaTime : Time.deltaTime;

            ViewPreset v = views[_viewIndex];
            // The view's own pivot comes first, then the global mount point, then the target
            // itself.
            Transform pivot = v.pivot != null ? v.pivot : (mountPoint != null ? mountPoint : target);

            // --- Height smoothing (toward pivot.y + v.height)
            float desiredHeight = pivot.position.y + v.height;
            // A negative damping is treated as zero, which snaps the height.
            float hDamping = Mathf.Max(0f, v.heightDamping);
            // The blend fraction 1 - exp(-k*dt) makes the decay independent of frame rate: with k
            // = 2 and dt = 0.02, about 3.9% of the gap closes per frame and about 86% after one
            // second.
            _currentHeight = hDamping <= 0f
                ? desiredHeight
                : Mathf.Lerp(_currentHeight, desiredHeight,
                             1f - Mathf.Exp(-hDamping * dt));

            // --- Yaw follow (optional)
            float targetYaw = pivot.eulerAngles.y;
            if (lockYawToTarget)
                _currentYaw = Mathf.SmoothDampAngle(_currentYaw, targetYaw, ref _yawVel, v.rotationSnapTime);

            // --- Distance smoothing
            _smoothedDistance = Mathf.SmoothDamp(_smoothedDistance, v.distance, ref _distVel, v.distanceSmoothTime);

            // --- Base look-at
            Vector3 lookOrigin = pivot.position + new Vector3(0f, v.lookAtHeight, 0f);

            // --- Camera position & desired rotation
            Vector3 camPos = pivot.position;
            // The horizontal position follows the pivot exactly, while the height is the smoothed
            // value.
            camPos.y = _currentHeight;
            // Rotating (0, 0, -distance) by the yaw puts the camera behind the pivot: yaw 90 with
            // distance 20 gives an offset of (-20, 0, 0).
            Vector3 desiredCamPos = camPos + Quaternion.Euler(0f, _currentYaw, 0f) * new Vector3(0f, 0f, -_smoothedDistance);
            // ResolveCollision keeps the camera on the line from lookOrigin through this position,
            // so the same rotation still aims at lookOrigin after the camera is pulled in.
            Quaternion desiredRot = Quaternion.LookRotation((lookOrigin - desiredCamPos).normalized, Vector3.up);

            // --- Collision
            Vector3 finalPos = collisionEnabled ? ResolveCollision(lookOrigin, desiredCamPos, dt) : desiredCamPos;

            // --- Blending or instant
            if (_isBlending && switchBlendTime > 0f)
            {
                // With a blend time of 0.25 s and dt = 0.02, progress grows by 0.08 per frame, so
                // the blend ends in about 13 frames.
                _blendT += dt / switchBlendTime;
                float t = switchEase != null ? Mathf.Clamp01(switchEase.Evaluate(_blendT)) : Mathf.Clamp01(_blendT);

                // The end pose is recomputed every frame, so a moving vehicle is tracked during
                // the blend rather than a stale pose.
                transform.position = Vector3.Lerp(_blendStartPos, finalPos, t);
                transform.rotation = Quaternion.Slerp(_blendStartRot, desiredRot, t);

                if (_blendT >= 1f) _isBlending = false;
            }
            else
            {
                transform.position = finalPos;
                transform.rotation = desiredRot;
            }

            // Debug gizmos support
            _lastDesiredNoCol = desiredCamPos;
            _lastFinalPos = finalPos;
            _lastLookOrigin = lookOrigin;

            if (showDebugLogs)
                Debug.Log($"[CameraFollow] view={_viewIndex} yaw={_currentYaw:F1} h={_currentHeight:F2} dist={_smoothedDistance:F2} colDist={_collisionDistance:F2} maskEff=0x{GetEffectiveMask():X8} blending={_isBlending}");
        }

        Vector3 ResolveCollision(Vector3 lookOrigin, Vector3 desiredCamPos, float dt)
        {
            Vector3 dir = (desiredCamPos - lookOrigin);
            // Never shorter than minCollisionDistance: with a minimum of 0.5 and a real span of
            // 0.3, the ray still covers 0.5.
            float fullDist = Mathf.Max(minCollisionDistance, dir.magnitude);
            // Reached only when both the minimum and the span are about zero; it also avoids
            // normalizing a zero vector.
            if (fullDist <= 0.0001f) return desiredCamPos;

            dir = dir.normalized;

            // Initialize from full distance if needed
            if (_collisionDistance < 0f)
                _collisionDistance = fullDist;

            int mask = GetEffectiveMask();

            // Try spherecast from the look origin towards the desired camera position
            if (Physics.SphereCast(lookOrigin, collisionRadius, dir, out RaycastHit hit, fullDist, mask, QueryTriggerInteraction.Ignore))
            {
                // A hit at 5 with surfaceOffset 0.1 gives 4.9; a hit at 0.4 gives max(0.5, 0.3) =
                // 0.5, the floor.
                float safeDist = Mathf.Max(minCollisionDistance, hit.distance - surfaceOffset);
                // Min lets the camera jump inward at once but never outward while something is
                // hit.
                _collisionDistance = Mathf.Min(_collisionDistance, safeDist);
            }
            else
            {
                // With nothing hit, the distance grows back at collisionReturnSpeed (10 * 0.02 =
                // 0.2 per frame) and is capped at fullDist, which also pulls it in at once when
                // the desired distance shrinks.
                _collisionDistance = Mathf.Min(fullDist, _collisionDistance + collisionReturnSpeed * dt);
            }

            return lookOrigin + dir * _collisionDistance;
        }

        int GetEffectiveMask()
        {
            if (!ignoreTargetColliders) return collisionLayers.value;
            // With all layers set and the target on layer 8, bit 0x100 is cleared and every other
            // layer stays.
            return collisionLayers.value & ~_targetLayersMask;
        }

        void RebuildTargetLayersMask()
        {
            _targetLayersMask = 0;
            if (target == null) return;

            // Collect all colliders on target and children and OR their layers
            var cols = target.GetComponentsInChildren<Collider>(true);
            for (int i = 0; i < cols.Length; i++)
            {
                int layer = cols[i].gameObject.layer;
                _targetLayersMask |= (1 << layer);
            }

            // Added even when the target has no collider of its own.
            _targetLayersMask |= (1 << target.gameObject.layer);

            if (mountPoint != null)
                _targetLayersMask |= (1 << mountPoint.gameObject.layer);
        }

        public void NextView() => SetView((_viewIndex + 1) % views.Length);
        /// <summary>
        /// Adding views.Length keeps the operand non-negative: with three views, going back from 0
        /// gives (0 - 1 + 3) % 3 = 2.
        /// </summary>
        public void PrevView() => SetView((_viewIndex - 1 + views.Length) % views.Length);

        public void SetView(int index)
        {
            index = Mathf.Clamp(index, 0, views.Length - 1);
            // Choosing the current view changes nothing, so with a single view Next and Prev start
            // no blend and reset no collision state.
            if (index == _viewIndex) return;

            _viewIndex = index;

            // Reset collision so new view re-evaluates from its own distance
            _collisionDistance = -1f;

            if (switchBlendTime > 0f)
            {
                _isBlending = true;
                _blendT = 0f;
                // The start pose is the camera's actual pose, which may itself be mid-blend.
                _blendStartPos = transform.position;
                _blendStartRot = transform.rotation;
            }
            else
            {
                _isBlending = false;
            }
        }

        /// <summary>
        /// Adapters that match the performed callback signature; the context is ignored.
        /// </summary>
        void OnNextView(InputAction.CallbackContext _) => NextView();
        void OnPrevView(InputAction.CallbackContext _) => PrevView();

        /// <summary>
        /// Start's fallback new ViewPreset() uses the initializer values below.
        /// </summary>
        [Serializable]
        public class ViewPreset
        {
            // Optional per-view pivot (child on vehicle). Falls back to global Mount Point, then Target.
            [Tooltip("Optional mount point for this view (child on the vehicle). If null, uses global Mount Point then Target.")]
            public Transform pivot;

            [Tooltip("Chase distance behind the pivot.")]
            public float distance = 20f;

            [Tooltip("Vertical offset above the pivot.")]
            public float height = 5f;

            [Tooltip("Height added to pivot for LookAt point.")]
            public float lookAtHeight = 1.5f;

            [Tooltip("Time (seconds) for yaw to reach the pivot angle.")]
            public float rotationSnapTime = 0.3f;

            [Tooltip("Height lerp speed (1/s). 0 = instant snap.")]
            public float heightDamping = 2f;

            [Tooltip("Time (seconds) to smooth distance changes.")]
            public float distanceSmoothTime = 0.1f;
        }

        void OnDrawGizmosSelected()
        {
            if (!drawCollisionGizmos) return;

            // Draw look origin -> final camera pos
            Gizmos.color = new Color(0.15f, 0.8f, 1f, 0.9f);
            // Until the first LateUpdate these fields are all zero, so the gizmos draw at the
            // world origin.
            Gizmos.DrawLine(_lastLookOrigin, _lastFinalPos);

            // Draw desired spherecast path
            Gizmos.color = new Color(1f, 0.7f, 0.1f, 0.8f);
            // Drawn at 0.9 times the radius, so when nothing moves the camera it shows just inside
            // the green sphere.
            Gizmos.DrawWireSphere(_lastDesiredNoCol, collisionRadius * 0.9f);

            // Draw final camera position and a sphere of collisionRadius
            Gizmos.color = new Color(0.2f, 1f, 0.2f, 0.9f);
            Gizmos.DrawWireSphere(_lastFinalPos, collisionRadius);

            // Draw current look origin sphere
            Gizmos.color = new Color(1f, 1f, 1f, 0.6f);
            Gizmos.DrawWireSphere(_lastLookOrigin, collisionRadius * 0.5f);
        }
    }
}
