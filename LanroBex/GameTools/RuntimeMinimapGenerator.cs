/*
 * Builds a minimap at startup. A child orthographic camera looks straight down from above a
 * followed transform and renders into a 512x512 RenderTexture. A RawImage shows that texture
 * inside a screen-space canvas made of a frame, a masked clip area and an icon layer. Each
 * LateUpdate moves and turns the camera with the target, then turns every tracked object's world
 * offset into a UI position using the same orthographic size, so icons line up with the rendered
 * map. Tracked objects come from tag lookups, which can repeat on a timer, and zoom input changes
 * orthographicSize within zoomRange, while RenderSettings fog is switched off only during the
 * minimap camera's own render and restored afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using System.Collections.Generic;
using LanroBex.EditorTools;
using System.Linq;
using System.Reflection;
using System;

namespace LanroBex.GameTools
{
    /// <summary>
    /// Runs in edit mode too, so Start and OnEnable build and refresh the camera and canvas
    /// children while the scene is being edited; the timed rescan in Update is limited to play
    /// mode.
    /// </summary>
    [ExecuteAlways]
    public class RuntimeMinimapGenerator : MonoBehaviour
    {
        [StyledBox("🎯 Runtime Minimap Generator", "logo", "#008B8B", false, false, "#FFFFFF", TextAnchor.MiddleCenter, 36f, 32f, 16)]
        public string headerDummy;

        // -------------------------
        // UI ANCHORING
        // -------------------------
        [Separator("🖼️ Anchor", "#000000")]

        [Tooltip("Choose minimap screen corner (auto anchor & pivot).")]
        public MinimapAnchor anchor = MinimapAnchor.BottomRight;

        // -------------------------
        // TARGET & SETTINGS
        // -------------------------
        [Separator("⚖️ Target & Settings", "#000000")]

        [Tooltip("Transform to follow for the minimap center (usually the player).")]
        public Transform targetToFollow;

        /// <summary>
        /// The culling mask is copied to the camera only when CreateMinimapCamera runs; ~0 renders
        /// every layer.
        /// </summary>
        [Separator("📷 Camera Settings", "#FFD700")]
        [Tooltip("Layers to render on the minimap (Culling Mask).")]
        public LayerMask minimapCullingMask = ~0;

        /// <summary>
        /// Added to the target's y each LateUpdate; with an orthographic camera it does not change
        /// the map scale, which comes from orthographicSize alone.
        /// </summary>
        [Tooltip("Height offset of the minimap camera above the target.")]
        public float height = 30f;

        /// <summary>
        /// Half of the vertical world extent shown; LateUpdate and icon placement both use it with
        /// a floor of 1, and zoom input rewrites it within zoomRange.
        /// </summary>
        [Tooltip("Minimap orthographic size (world units shown vertically).")]
        public float orthographicSize = 20f;

        /// <summary>
        /// When off, the camera yaw stays 0, so world +Z is always up on the map and icon offsets
        /// are not rotated.
        /// </summary>
        [Tooltip("Rotate the minimap with the target yaw (player facing).")]
        public bool rotateWithPlayer = true;

        /// <summary>
        /// Applied as the frame's sizeDelta in pixels; the map inside shrinks by the border padding
        /// instead of the frame growing.
        /// </summary>
        [Tooltip("Minimap outer size on screen (in pixels), including border.")]
        public Vector2 minimapSize = new Vector2(150, 150);

        // -------------------------
        // BORDER
        // -------------------------
        [Separator("🖼️ Minimap Border", "#000000")]

        [Tooltip("Show a visible colored frame around the minimap.")]
        public bool showBorder = true;

        /// <summary>
        /// Negative values are treated as 0 when the padding is computed.
        /// </summary>
        [ShowIf(nameof(showBorder), true)]
        [Tooltip("Border thickness in pixels (inner content will be padded by this amount).")]
        [Min(0f)] public float borderThickness = 6f;

        [ShowIf(nameof(showBorder), true)]
        [Tooltip("Frame color (only visible if 'Show Border' is ON).")]
        public Color borderColor = Color.white;

        // -------------------------
        // UI RESOURCES
        // -------------------------
        [Separator("🎨 UI Settings", "#000000")]

        [Tooltip("Sprite mask used to shape the minimap (circle, diamond, etc.).")]
        public Sprite minimapMask;

        // -------------------------
        // ICONS
        // -------------------------
        [Separator("📍 Icon Tracking", "#000000")]

        [Tooltip("Default icon for tracked targets (non-player). UI prefab with RectTransform required.")]
        public GameObject iconPrefab;

        /// <summary>
        /// The fallback works both ways: the player icon uses iconPrefab if this is null, and
        /// tracked targets use this if iconPrefab is null.
        /// </summary>
        [Tooltip("Optional player icon prefab. If null, will reuse 'iconPrefab'.")]
        public GameObject playerIconPrefab;

        /// <summary>
        /// When on, the followed transform is skipped during tag scanning and gets only the
        /// centered player icon; when off, it is tracked like any other tagged object.
        /// </summary>
        [Tooltip("Include a dedicated icon for the player at the minimap center.")]
        public bool includePlayer = true;

        /// <summary>
        /// Clamping limits each icon to the map rectangle's half width and half height, each axis
        /// on its own.
        /// </summary>
        [Tooltip("Clamp target icons to the minimap edge when they go out of range.")]
        public bool clampToEdge = true;

        /// <summary>
        /// Applies only with clampToEdge on: an icon is hidden once its unclamped position is
        /// beyond twice the half extent on either axis, that is more than 2 × orthographicSize
        /// world units along that axis.
        /// </summary>
        [Tooltip("Hide icons that are very far outside (avoids stacks at the edge).")]
        public bool hideWhenFarOutside = true;

        /// <summary>
        /// Measured in unscaled time, so a timescale of 0 does not stop rescans; each rescan
        /// destroys and rebuilds every tracked icon.
        /// </summary>
        [Tooltip("Rescan tags automatically (seconds). 0 = no auto-rescan.")]
        [Min(0f)] public float rescanInterval = 0f;

        // -------------------------
        // TAG SELECTION
        // -------------------------
        [Separator("🏷️ Tag Filtering", "#000000")]

        [TagSelector(false)]
        [Tooltip("Tags of objects to display on the minimap.")]
        public List<string> trackedTags = new List<string>();

        // -------------------------
        // ZOOM SETTINGS
        // -------------------------
        [Separator("🔍 Zoom Settings", "#000000")]

        [Tooltip("Enable zoom functionality for the minimap.")]
        public bool enableZoom = false;

        /// <summary>
        /// Used by AdjustZoom as clamp bounds; the starting orthographicSize is not clamped until
        /// the first zoom input.
        /// </summary>
        [ShowIf(nameof(enableZoom), true)]
        [Tooltip("Min and Max orthographic size for zooming.")]
        [MinMaxSlider(5f, 100f)]
        public Vector2 zoomRange = new Vector2(10f, 40f);

        /// <summary>
        /// Added to or subtracted from orthographicSize once per key press or action trigger, not
        /// once per frame while held.
        /// </summary>
        [ShowIf(nameof(enableZoom), true)]
        [Tooltip("Zoom speed when using inputs.")]
        public float zoomStep = 2f;

        // Separate into Old and New Input Systems
        [ShowIf(nameof(enableZoom), true)]
        [Separator("🆕 New Input System Settings", "#000000")]
        [Tooltip("Use the New Input System for zoom input.")]
        public bool useNewInputSystem = false;

        /// <summary>
        /// The actions are enabled in OnEnable only if useNewInputSystem and enableZoom are both
        /// set at that moment; changing those flags later takes effect on the next disable and
        /// enable.
        /// </summary>
        [ShowIf(nameof(enableZoom), true)]
        [Tooltip("Input Action to zoom in (New Input System).")]
        public InputAction zoomInAction;

        [ShowIf(nameof(enableZoom), true)]
        [Tooltip("Input Action to zoom out (New Input System).")]
        public InputAction zoomOutAction;

        [ShowIf(nameof(enableZoom), true)]
        [Separator("⌨️ Old Input System Settings", "#000000")]
        [Tooltip("Key used to zoom in (Old Input System).")]
        public KeyCode zoomInKey = KeyCode.Equals;

        [ShowIf(nameof(enableZoom), true)]
        [Tooltip("Key used to zoom out (Old Input System).")]
        public KeyCode zoomOutKey = KeyCode.Minus;

        // -------------------------
        // URP FOG BLOCKER
        // -------------------------
        [Separator("🌫️ Minimap Fog Blocker", "#000000")]

        [Tooltip("Turn OFF URP PostProcessing on the minimap camera (extra safety).")]
        public bool disableURPPostProcessing = true;

        /// <summary>
        /// Read only in ApplyMinimapCameraOverrides, which runs when the camera is created; with
        /// URP loaded it sets the camera's volume layer mask to nothing or to minimapVolumeLayer.
        /// </summary>
        [Tooltip("Ignore all Volume layers for this camera (prevents URP Fog override).")]
        public bool ignoreVolumeLayers = true;

        [ShowIf(nameof(ignoreVolumeLayers), false)]
        [Tooltip("If you prefer selecting some Volume layers instead of ignoring all, set them here and uncheck 'ignoreVolumeLayers'.")]
        public LayerMask minimapVolumeLayer = 0;

        /// <summary>
        /// Read on every render callback, so it can be toggled at runtime; the callbacks save the
        /// fog settings before the minimap camera renders and put them back afterwards.
        /// </summary>
        [Tooltip("Temporarily disable RenderSettings.fog ONLY while the minimap camera renders (fallback for non-URP fog).")]
        public bool restoreFogState = true;

        // -------------------------
        // CREDITS / BRANDING
        // -------------------------
        [Separator("⚓💪TEAM ALEX & SAM", "#000000")]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", false, false, "#000000", TextAnchor.MiddleLeft, 36f, 0f, 10)]
        [HideInInspector] public string teamDummy1;

        // ---- Runtime references ----
        private Camera minimapCamera;
        /// <summary>
        /// Created in CreateMinimapCamera and handed to the RawImage in CreateMinimapUI, which is
        /// why the camera must be built first.
        /// </summary>
        private RenderTexture minimapTexture;
        private Canvas _canvas;
        private RawImage minimapUI;
        /// <summary>
        /// The RawImage rect; its width and height set the UI scale used to place icons.
        /// </summary>
        private RectTransform minimapRect;

        private RectTransform frameRect;        // outer frame (border)
        private Image frameImage;

        private RectTransform clipRect;         // inner mask (clipping area)
        private Image clipImage;

        /// <summary>
        /// Parent of every icon, stretched over minimapRect so icon anchoredPositions are measured
        /// in the map's own UI units.
        /// </summary>
        private RectTransform iconContainer;

        // Cache for tracked icons
        private readonly Dictionary<Transform, RectTransform> trackedIcons = new Dictionary<Transform, RectTransform>();
        /// <summary>
        /// Kept apart from trackedIcons, so RefreshIcons and the pruning in UpdateTrackedIcons
        /// never destroy it; only EnsurePlayerIcon creates or removes it.
        /// </summary>
        private RectTransform _playerIconRect;

        /// <summary>
        /// Accumulates unscaled seconds between automatic rescans and goes back to 0 after each
        /// one.
        /// </summary>
        private float _rescanTimer;

        // URP/HDRP detection + fog suppression
        private bool _fogEnabledBak;
        /// <summary>
        /// Shared by both callback pairs: the begin or pre-cull handler fills these and the
        /// matching end or post-render handler writes them back, so each restore depends on a save
        /// just before it.
        /// </summary>
        private Color _fogColorBak;
        private float _fogDensityBak;
        private float _fogStartBak, _fogEndBak;

        /// <summary>
        /// Guard flags, so repeated calls from OnEnable and ApplyMinimapCameraOverrides attach each
        /// handler once, and unsubscribing removes only what was attached.
        /// </summary>
        private bool _srpCallbacksSubscribed;
        private bool _builtinCallbacksSubscribed;

        #region Utils

        /// <summary>
        /// Searches the loaded assemblies for the URP runtime by name, so URP camera settings can
        /// be reached by reflection without a compile-time reference; returns null when URP is not
        /// loaded.
        /// </summary>
        private static System.Reflection.Assembly FindUrpAsm() =>
            System.AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetName().Name == "Unity.RenderPipelines.Universal.Runtime");

        #endregion

        #region Unity Lifecycle

        /// <summary>
        /// Runs after OnEnable; on first enable the display update there finds no UI yet, so the
        /// call below applies anchors, border and padding to the newly built objects.
        /// </summary>
        void Start()
        {
            // Order matters: the UI needs minimapTexture from the camera, the player icon needs
            // iconContainer from the UI, and tag tracking then fills the rest of the container.
            CreateMinimapCamera();
            CreateMinimapUI();
            EnsurePlayerIcon();
            FindAndTrackObjects();
            // Apply border/anchor/display settings at start
            UpdateMinimapDisplaySettings();
        }

        /// <summary>
        /// Also runs before Start on first enable, while the UI fields are still null; the null
        /// checks in the display and icon methods make those calls do nothing until Start has built
        /// the UI.
        /// </summary>
        void OnEnable()
        {
            // Enable input actions when using the new input system
            if (useNewInputSystem && enableZoom)
            {
                zoomInAction?.Enable();
                zoomOutAction?.Enable();
            }

            // Ensure live visual updates even before Start (design time / scene edits)
            UpdateMinimapDisplaySettings();
            EnsurePlayerIcon();
            // Fog handlers are attached here and again when the camera is created; the
            // subscription flags limit them to one attachment each.
            SubscribeFogCallbacks();
        }

        void OnDisable()
        {
            // Disable input actions, whatever the flags hold now
            zoomInAction?.Disable();
            zoomOutAction?.Disable();

            // Detaching here stops the static render-pipeline and camera events from calling into
            // a disabled or destroyed component.
            UnsubscribeFogCallbacks();
        }

        void Update()
        {
            // Handle zoom inputs based on the selected input system
            if (enableZoom)
            {
                // Zoom in passes a negative step because a smaller orthographic size shows less of
                // the world, e.g. size 20 with step 2 becomes 18.
                if (useNewInputSystem)
                {
                    if (zoomInAction.triggered)
                        AdjustZoom(-zoomStep);
                    if (zoomOutAction.triggered)
                        AdjustZoom(zoomStep);
                }
                else
                {
                    // GetKeyDown fires once per press, so holding the key zooms by a single step.
                    if (Input.GetKeyDown(zoomInKey))
                        AdjustZoom(-zoomStep);
                    if (Input.GetKeyDown(zoomOutKey))
                        AdjustZoom(zoomStep);
                }
            }

            // Limited to play mode, so edit-mode updates under ExecuteAlways never rebuild icons.
            if (rescanInterval > 0f && Application.isPlaying)
            {
                _rescanTimer += Time.unscaledDeltaTime;
                if (_rescanTimer >= rescanInterval)
                {
                    // The timer goes back to 0 rather than being reduced by the interval, so any
                    // time past the threshold is dropped.
                    _rescanTimer = 0f;
                    RefreshIcons();
                }
            }
        }

        /// <summary>
        /// Runs after Update, so this frame's zoom and this frame's target movement are both
        /// applied before the camera renders.
        /// </summary>
        void LateUpdate()
        {
            if (targetToFollow == null || minimapCamera == null)
                return;

            Vector3 tp = targetToFollow.position;
            // Only the position follows the target; the camera sits straight above it, height
            // units up.
            minimapCamera.transform.position = new Vector3(tp.x, tp.y + height, tp.z);

            // Rotate camera to match the target yaw if enabled (keeps "up" on screen == target forward)
            float yaw = rotateWithPlayer ? targetToFollow.eulerAngles.y : 0f;
            // Pitch 90 looks straight down; the yaw then turns the view so the target's forward
            // points to the top of the texture.
            minimapCamera.transform.rotation = Quaternion.Euler(90f, yaw, 0f);

            // Keep in sync with UI zoom
            minimapCamera.orthographicSize = Mathf.Max(1f, orthographicSize);

            // Position each tracked UI icon on the minimap
            UpdateTrackedIcons(yaw);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Changes only the field; LateUpdate copies it to the camera. The clamp also pulls an
        /// out-of-range starting value into zoomRange, e.g. size 50 with range 10–40 and a zoom-in
        /// step of 2 becomes 40.
        /// </summary>
        void AdjustZoom(float delta)
        {
            orthographicSize = Mathf.Clamp(orthographicSize + delta, zoomRange.x, zoomRange.y);
        }

        /// <summary>
        /// Destroys every child camera whose object name starts with MinimapCamera before building
        /// a new one, so repeated calls in edit and play mode do not stack up cameras.
        /// </summary>
        void CreateMinimapCamera()
        {
            // Clean previous camera if reconstructing
            var prev = GetComponentsInChildren<Camera>(true)
                        .Where(c => c.gameObject.name.StartsWith("MinimapCamera"))
                        .ToArray();
            foreach (var c in prev) DestroyImmediate(c.gameObject);

            // Create camera object
            var camGO = new GameObject("MinimapCamera");
            // Parented to this object, but its position and rotation are set in world space each
            // LateUpdate.
            camGO.transform.SetParent(transform);

            minimapCamera = camGO.AddComponent<Camera>();
            minimapCamera.orthographic = true;
            // Starting value only; LateUpdate overwrites it every frame with at least 1.
            minimapCamera.orthographicSize = orthographicSize;
            minimapCamera.clearFlags = CameraClearFlags.SolidColor;
            // Clears to zero-alpha black each frame rather than a skybox, so empty areas are not
            // filled with sky.
            minimapCamera.backgroundColor = new Color(0, 0, 0, 0);
            // Copied once here; changes to minimapCullingMask have no effect until the camera is
            // rebuilt.
            minimapCamera.cullingMask = minimapCullingMask;
            minimapCamera.depth = -10; // Render before the main camera
            minimapCamera.allowHDR = false;
            minimapCamera.allowMSAA = true;
            minimapCamera.depthTextureMode = DepthTextureMode.None;

            // Create RenderTexture with reasonable defaults
            minimapTexture = new RenderTexture(512, 512, 16)
            {
                name = "MinimapTexture",
                useMipMap = false,
                autoGenerateMips = false
            };
            // With a target texture, the camera renders into the texture instead of the screen,
            // and its aspect follows the square 512x512 size.
            minimapCamera.targetTexture = minimapTexture;

            ApplyMinimapCameraOverrides();
        }

        /// <summary>
        /// Uses reflection on UniversalAdditionalCameraData so the same code compiles and runs
        /// without URP; when the type is absent, only the fog callbacks are attached. When present,
        /// the component is fetched or added, post-processing is set to the opposite of
        /// disableURPPostProcessing, and the volume layer mask is set as chosen.
        /// </summary>
        private void ApplyMinimapCameraOverrides()
        {
            // ---- URP / HDRP detection & overrides ----
            var urpAsm = FindUrpAsm();
            var uacType = urpAsm?.GetType("UnityEngine.Rendering.Universal.UniversalAdditionalCameraData");
            if (uacType != null)
            {
                var acd = minimapCamera.GetComponent(uacType) ?? minimapCamera.gameObject.AddComponent(uacType);
                var prop = uacType.GetProperty("renderPostProcessing");
                // Each property is checked for null, so a missing property is skipped rather than
                // throwing.
                if (prop != null) prop.SetValue(acd, !disableURPPostProcessing);
                var volProp = uacType.GetProperty("volumeLayerMask");
                if (volProp != null)
                {
                    if (ignoreVolumeLayers)
                        volProp.SetValue(acd, (LayerMask)0); // ignore ALL volumes
                    else
                        volProp.SetValue(acd, minimapVolumeLayer); // only these volumes
                }
            }

            // ---- URP/HDRP fog blocker (subscribe robustly) ----
            SubscribeFogCallbacks();
        }

        /// <summary>
        /// Builds Canvas, then MinimapFrame, MinimapClip with the Mask, MinimapUI with the RawImage
        /// and IconContainer, after destroying any child canvas whose name starts with
        /// MinimapCanvas. Each level below the frame is stretched over its parent, so only the
        /// frame's size and the clip's padding decide where the map and icons appear.
        /// </summary>
        void CreateMinimapUI()
        {
            // Cleanup previous UI if exists
            var prevCanvases = GetComponentsInChildren<Canvas>(true)
                                .Where(c => c.gameObject.name.StartsWith("MinimapCanvas"))
                                .ToArray();
            foreach (var c in prevCanvases) DestroyImmediate(c.gameObject);

            // 1) Canvas root
            var canvasGO = new GameObject("MinimapCanvas");
            canvasGO.transform.SetParent(transform);

            _canvas = canvasGO.AddComponent<Canvas>();
            // Overlay mode with a default CanvasScaler keeps one UI unit per screen pixel, so
            // minimapSize and borderThickness are in pixels.
            _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvasGO.AddComponent<CanvasScaler>();
            canvasGO.AddComponent<GraphicRaycaster>();

            // 2) Frame (OUTER, always fixed at minimapSize)
            var frameGO = new GameObject("MinimapFrame", typeof(RectTransform), typeof(CanvasRenderer), typeof(Image));
            frameGO.transform.SetParent(canvasGO.transform, false);
            frameRect = frameGO.GetComponent<RectTransform>();
            frameRect.sizeDelta = minimapSize; // keep outer size constant
            frameImage = frameGO.GetComponent<Image>();
            frameImage.raycastTarget = false;
            frameImage.sprite = minimapMask; // optional mask shape for frame
            // Sliced only when the sprite defines 9-slice borders; otherwise the whole sprite is
            // stretched over the rect.
            frameImage.type = (minimapMask && minimapMask.border.sqrMagnitude > 0f) ? Image.Type.Sliced : Image.Type.Simple;

            // 3) Clip (INNER, used to render the map inside the frame with padding & masking)
            var clipGO = new GameObject("MinimapClip", typeof(RectTransform), typeof(CanvasRenderer), typeof(Image), typeof(Mask));
            clipGO.transform.SetParent(frameGO.transform, false);
            clipRect = clipGO.GetComponent<RectTransform>();
            // Inner occupies the frame size minus border thickness padding on each side
            clipRect.anchorMin = Vector2.zero;
            clipRect.anchorMax = Vector2.one;
            clipRect.offsetMin = Vector2.zero; // will be adjusted in UpdateMinimapDisplaySettings
            clipRect.offsetMax = Vector2.zero;

            clipImage = clipGO.GetComponent<Image>();
            clipImage.raycastTarget = false;
            clipImage.sprite = minimapMask; // visible only if mask used
            clipImage.type = frameImage.type;

            var mask = clipGO.GetComponent<Mask>();
            // The clip image sets the visible shape through the Mask but is not drawn itself, so
            // the frame shows only where the padding exposes it.
            mask.showMaskGraphic = false;

            // 4) MinimapUI (inside the clip)
            var uiGO = new GameObject("MinimapUI", typeof(RectTransform), typeof(CanvasRenderer), typeof(RawImage));
            uiGO.transform.SetParent(clipGO.transform, false);
            minimapRect = uiGO.GetComponent<RectTransform>();
            minimapRect.anchorMin = Vector2.zero;
            minimapRect.anchorMax = Vector2.one;
            minimapRect.offsetMin = Vector2.zero;
            minimapRect.offsetMax = Vector2.zero;

            minimapUI = uiGO.GetComponent<RawImage>();
            // Held by reference, so each camera render appears here with no further copying.
            minimapUI.texture = minimapTexture;
            minimapUI.color = Color.white;
            minimapUI.raycastTarget = false;

            // 5) Icon container (inside the MinimapUI)
            var containerGO = new GameObject("IconContainer", typeof(RectTransform));
            containerGO.transform.SetParent(uiGO.transform);
            iconContainer = containerGO.GetComponent<RectTransform>();
            // Stretched to the RawImage so an icon's anchoredPosition lines up with the map rect;
            // for center-anchored icons, (0,0) is the map center, under the followed target.
            iconContainer.anchorMin = Vector2.zero;
            iconContainer.anchorMax = Vector2.one;
            iconContainer.offsetMin = Vector2.zero;
            iconContainer.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Also available from the component's context menu. Icons are gathered into a list and
        /// destroyed, then the dictionary is cleared; the player icon stays unless EnsurePlayerIcon
        /// removes it, and the tag lookup then rebuilds every tracked icon.
        /// </summary>
        [ContextMenu("Refresh Icons Now")]
        // Remove old icons and track again
        public void RefreshIcons()
        {
            // Collect all existing tracked icons and remove them
            List<GameObject> toDestroy = new List<GameObject>();
            foreach (var kvp in trackedIcons)
            {
                var icon = kvp.Value;
                if (icon != null) toDestroy.Add(icon.gameObject);
            }
            foreach (var go in toDestroy)
            {
                if (go) DestroyImmediate(go);
            }
            trackedIcons.Clear();

            // Ensure player icon exists again
            EnsurePlayerIcon();

            // Find tagged targets and track them
            FindAndTrackObjects();
        }

        /// <summary>
        /// Creates the centered player icon once and resets its position, rotation and scale on
        /// every call. It removes any existing player icon instead when includePlayer is off, no
        /// target is set, or the UI is not built yet.
        /// </summary>
        private void EnsurePlayerIcon()
        {
            if (!includePlayer || targetToFollow == null || iconContainer == null)
            {
                DestroyPlayerIcon();
                return;
            }

            // Create the player icon only if it doesn't exist yet
            if (_playerIconRect == null)
            {
                var prefab = playerIconPrefab != null ? playerIconPrefab : iconPrefab;
                if (prefab == null)
                {
                    Debug.LogWarning("[RuntimeMinimap] No icon prefab set. Player icon cannot be created.");
                    return;
                }

                // Parented to iconContainer, so it shares the map's coordinates with the tracked
                // icons.
                var go = Instantiate(prefab, iconContainer);
                _playerIconRect = go.GetComponent<RectTransform>();
                if (_playerIconRect == null)
                {
                    Debug.LogError("[RuntimeMinimap] Player icon prefab must be a UI element with RectTransform.");
                    DestroyImmediate(go);
                    return;
                }
            }

            // Center player icon at (0,0) within minimap UI
            _playerIconRect.anchoredPosition = Vector2.zero;
            // The icon is not rotated: with rotateWithPlayer the map turns so the target always
            // faces up, and without it the icon keeps a fixed orientation.
            _playerIconRect.localRotation = Quaternion.identity;
            _playerIconRect.localScale = Vector3.one;
        }

        private void DestroyPlayerIcon()
        {
            if (_playerIconRect != null)
            {
                DestroyImmediate(_playerIconRect.gameObject);
                _playerIconRect = null;
            }
        }

        /// <summary>
        /// FindGameObjectsWithTag returns only active objects, so inactive tagged objects are not
        /// tracked until a later rescan finds them active.
        /// </summary>
        void FindAndTrackObjects()
        {
            // Returns early only when both prefabs are missing, because AddIcon falls back to
            // playerIconPrefab.
            if (iconPrefab == null && playerIconPrefab == null)
            {
                Debug.Log("[RuntimeMinimap] No iconPrefab assigned. Minimap will render, but no markers will be shown.");
                return;
            }

            foreach (string tag in trackedTags)
            {
                // Null or empty entries in trackedTags are skipped.
                if (string.IsNullOrEmpty(tag)) continue;

                GameObject[] objects;
                // FindGameObjectsWithTag throws for a tag not defined in the project; the catch
                // skips that tag and moves on to the next.
                try { objects = GameObject.FindGameObjectsWithTag(tag); }
                catch { continue; } // invalid tag

                foreach (GameObject obj in objects)
                {
                    if (obj == null) continue;

                    // If the tracked object is the same as the follower and player should get its own icon,
                    // we let EnsurePlayerIcon() handle the player icon instead of rendering a second one.
                    if (includePlayer && targetToFollow != null && obj.transform == targetToFollow)
                        continue;

                    // AddIcon ignores objects already tracked, so an object that matches several
                    // tags, or a tag listed twice, still gets one icon.
                    AddIcon(obj.transform);
                }
            }
        }

        void AddIcon(Transform tracked)
        {
            // Skip if already tracked
            if (trackedIcons.ContainsKey(tracked))
                return;

            var prefab = iconPrefab != null ? iconPrefab : playerIconPrefab;
            if (prefab == null) return;

            // Each icon is a new instance under iconContainer, keyed by the tracked transform.
            GameObject iconGO = Instantiate(prefab, iconContainer);
            RectTransform iconRect = iconGO.GetComponent<RectTransform>();

            // An instance without a RectTransform cannot be placed on the map, so it is destroyed
            // and the object stays untracked until a later rescan tries again.
            if (!iconRect)
            {
                Debug.LogError("[RuntimeMinimap] iconPrefab must be a UI element with RectTransform! Problem with '" + iconGO.name + "'");
                DestroyImmediate(iconGO);
                return;
            }

            // Ensure default local scale
            iconRect.localScale = Vector3.one;
            trackedIcons[tracked] = iconRect;
        }

        /// <summary>
        /// Maps each tracked object's world offset from the target into map UI units. It rotates by
        /// -yaw into the target's frame, divides by orthographicSize, and multiplies x by the half
        /// width and z by the half height, giving the UI x and y. Example: on a 138x138 map with
        /// size 20, an object 10 units to the right gets x = 10 / 20 × 69 = 34.5, halfway to the
        /// edge.
        /// </summary>
        void UpdateTrackedIcons(float yPlayerRot)
        {
            if (minimapRect == null || targetToFollow == null)
                return;

            // minimap radius in UI units
            float halfW = minimapRect.rect.width * 0.5f;
            float halfH = minimapRect.rect.height * 0.5f;

            // rotate world offsets if rotateWithPlayer is enabled
            Quaternion rotAdjust = Quaternion.Euler(0f, -yPlayerRot, 0f);

            // Entries to drop are collected and removed after the loop, because changing a
            // Dictionary while enumerating it throws.
            List<Transform> toRemove = new List<Transform>();

            foreach (var kvp in trackedIcons)
            {
                Transform trackedTransform = kvp.Key;
                RectTransform iconRect = kvp.Value;

                // Unity's null check catches destroyed targets and icons, which are pruned below.
                if (trackedTransform == null || iconRect == null)
                {
                    toRemove.Add(kvp.Key);
                    continue;
                }

                // compute world offset relative to target
                Vector3 worldOffset = trackedTransform.position - targetToFollow.position;
                // With rotateWithPlayer off the yaw is 0 anyway; the y component is never used, so
                // height differences do not move icons.
                if (rotateWithPlayer) worldOffset = rotAdjust * worldOffset;

                // scale by ortho size to get UI offset
                float orthoClamp = Mathf.Max(1f, orthographicSize);
                Vector2 uiPos = new Vector2(
                    (worldOffset.x / orthoClamp) * halfW,
                    (worldOffset.z / orthoClamp) * halfH
                );

                if (clampToEdge)
                {
                    // Each axis is clamped on its own, so a far diagonal target sits at the
                    // rectangle's corner.
                    float clampX = Mathf.Clamp(uiPos.x, -halfW, halfW);
                    float clampY = Mathf.Clamp(uiPos.y, -halfH, halfH);
                    iconRect.anchoredPosition = new Vector2(clampX, clampY);

                    if (hideWhenFarOutside)
                    {
                        // Tests the unclamped position: with size 20, an object more than 40 units
                        // away along either rotated axis is hidden, while one between 20 and 40
                        // stays pinned at the edge.
                        bool farOut = Mathf.Abs(uiPos.x) > halfW * 2f || Mathf.Abs(uiPos.y) > halfH * 2f;
                        iconRect.gameObject.SetActive(!farOut);
                    }
                    else
                    {
                        iconRect.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // No clamp: icon can be rendered outside the clip area (which is masked)
                    iconRect.anchoredPosition = uiPos;
                    // Reactivates icons that were hidden earlier while the clamp options were on.
                    iconRect.gameObject.SetActive(true);
                }
            }

            // prune null entries
            foreach (var key in toRemove)
            {
                // If the icon GO still exists, destroy it to avoid stale objects
                if (trackedIcons.TryGetValue(key, out var iconRect) && iconRect != null)
                {
                    DestroyImmediate(iconRect.gameObject);
                }
                trackedIcons.Remove(key);
            }

            // Ensure player icon stays centered/up to date (idempotent if we touch it here too)
            if (_playerIconRect != null)
            {
                // Re-centers the player icon every frame, since the map is always centered on the
                // target.
                _playerIconRect.anchoredPosition = Vector2.zero;
            }
        }

        // === Anchor + Display Settings ===
        public void ApplyAnchorAndOffset()
        {
            // Anchor min and max are set to the same point, so sizeDelta is the frame's absolute
            // size. With the pivot at that same corner, the frame's matching corner sits on the
            // screen corner at anchoredPosition zero. Any anchor value outside these six cases
            // leaves anchor and pivot at (0,0), the bottom-left corner.
            Vector2 anchorPos = Vector2.zero;
            Vector2 anchorTop = Vector2.zero;
            Vector2 pivot = Vector2.zero;

            switch (anchor)
            {
                case MinimapAnchor.BottomRight:
                    anchorTop = anchorPos = new Vector2(1, 0);
                    pivot = new Vector2(1, 0);
                    break;
                case MinimapAnchor.TopRight:
                    anchorTop = anchorPos = new Vector2(1, 1);
                    pivot = new Vector2(1, 1);
                    break;
                case MinimapAnchor.TopLeft:
                    anchorTop = anchorPos = new Vector2(0, 1);
                    pivot = new Vector2(0, 1);
                    break;
                case MinimapAnchor.BottomLeft:
                    anchorTop = anchorPos = new Vector2(0, 0);
                    pivot = new Vector2(0, 0);
                    break;
                case MinimapAnchor.TopMiddle:
                    anchorTop = anchorPos = new Vector2(0.5f, 1);
                    pivot = new Vector2(0.5f, 1);
                    break;
                case MinimapAnchor.BottomMiddle:
                    anchorTop = anchorPos = new Vector2(0.5f, 0);
                    pivot = new Vector2(0.5f, 0);
                    break;
            }

            if (frameRect != null)
            {
                // Anchor/Pivot on the FRAME (outer), size remains minimapSize
                frameRect.anchorMin = anchorPos;
                frameRect.anchorMax = anchorTop;
                frameRect.pivot = pivot;
                frameRect.sizeDelta = minimapSize; // keep outer EXACTLY as set
            }

            // Keep the mask filling the frame (it acts as the inner clipping area)
            if (clipRect != null)
            {
                // Only the anchors are reset here; the border padding offsets are set in
                // UpdateMinimapDisplaySettings, which calls this method first.
                clipRect.anchorMin = Vector2.zero;
                clipRect.anchorMax = Vector2.one;
            }

            if (minimapRect != null)
            {
                // Match the render texture fully inside the clip area
                minimapRect.anchorMin = Vector2.zero;
                minimapRect.anchorMax = Vector2.one;
                minimapRect.offsetMin = Vector2.zero;
                minimapRect.offsetMax = Vector2.zero;
            }
        }

        // Show/hide border and apply mask settings at runtime
        public void UpdateMinimapDisplaySettings()
        {
            // Update anchors/pivots (safe at design-time too)
            ApplyAnchorAndOffset();

            // Frame visibility & color
            if (frameImage != null)
            {
                // The frame appears only with both a border and a mask sprite; it is the full-size
                // sprite tinted borderColor, and the inset clip draws the map over all of it
                // except a ring borderThickness wide.
                frameImage.enabled = showBorder && minimapMask != null;
                frameImage.sprite = minimapMask;
                frameImage.color = borderColor;
            }

            // Mask image (uses the same sprite for shape if provided)
            if (clipImage != null)
            {
                clipImage.sprite = minimapMask;
                // Without a sprite the clip image is disabled, and the map fills the clip
                // rectangle without a sprite shape.
                clipImage.enabled = (minimapMask != null); // shape only when sprite is provided
            }

            // Inner content padding by border thickness (if border shown)
            if (clipRect != null)
            {
                // Example: borderThickness 6 gives offsets (6,6) and (-6,-6), shrinking a 150x150
                // frame to a 138x138 map; with showBorder off, the map fills the frame.
                float padding = showBorder ? Mathf.Max(0f, borderThickness) : 0f;

                // Simple padding via offsets:
                // - offsetMin increases towards bottom-left
                // - offsetMax increases towards top-right (negative = inward)
                clipRect.offsetMin = new Vector2(padding, padding);
                clipRect.offsetMax = new Vector2(-padding, -padding);
            }
        }

        #endregion

        #region URP/HDRP Fog Blocker Helpers

        /// <summary>
        /// Attaches the render-pipeline handlers once, and the built-in camera handlers only if no
        /// render pipeline asset is active at that moment; the flags make later calls do nothing.
        /// </summary>
        private void SubscribeFogCallbacks()
        {
            // SRP callbacks (URP/HDRP) — subscribe always (safe even without SRP)
            if (!_srpCallbacksSubscribed)
            {
                RenderPipelineManager.beginCameraRendering += OnBeginCameraRendering;
                RenderPipelineManager.endCameraRendering += OnEndCameraRendering;
                _srpCallbacksSubscribed = true;
            }

            // Fallback BIRP (built-in) — only if no SRP is active
            if (GraphicsSettings.currentRenderPipeline == null && !_builtinCallbacksSubscribed)
            {
                Camera.onPreCull += OnCameraPreCull;
                Camera.onPostRender += OnCameraPostRender;
                _builtinCallbacksSubscribed = true;
            }
        }

        private void UnsubscribeFogCallbacks()
        {
            if (_srpCallbacksSubscribed)
            {
                RenderPipelineManager.beginCameraRendering -= OnBeginCameraRendering;
                RenderPipelineManager.endCameraRendering -= OnEndCameraRendering;
                _srpCallbacksSubscribed = false;
            }

            if (_builtinCallbacksSubscribed)
            {
                Camera.onPreCull -= OnCameraPreCull;
                Camera.onPostRender -= OnCameraPostRender;
                _builtinCallbacksSubscribed = false;
            }
        }

        // --- URP / HDRP suppression of RenderSettings.fog while the minimap camera renders ---
        private void OnBeginCameraRendering(ScriptableRenderContext ctx, Camera cam)
        {
            // Other cameras are ignored, so they render with the scene's fog; only the minimap
            // camera's pass runs without RenderSettings fog.
            if (!restoreFogState || cam != minimapCamera) return;
            _fogEnabledBak = RenderSettings.fog;
            _fogColorBak = RenderSettings.fogColor;
            _fogDensityBak = RenderSettings.fogDensity;
            _fogStartBak = RenderSettings.fogStartDistance;
            _fogEndBak = RenderSettings.fogEndDistance;
            RenderSettings.fog = false; // suppress RenderSettings fog only (explicit Volume fog may still exist)
        }

        private void OnEndCameraRendering(ScriptableRenderContext ctx, Camera cam)
        {
            if (!restoreFogState || cam != minimapCamera) return;
            // Writes back every saved value, not just the fog flag, so the scene sees the same
            // settings as before this camera's pass.
            RenderSettings.fog = _fogEnabledBak;
            RenderSettings.fogColor = _fogColorBak;
            RenderSettings.fogDensity = _fogDensityBak;
            RenderSettings.fogStartDistance = _fogStartBak;
            RenderSettings.fogEndDistance = _fogEndBak;
        }

        // --- Built-in RP suppression ---
        private void OnCameraPreCull(Camera cam)
        {
            // Same save-and-disable as the render-pipeline path, run before the built-in pipeline
            // culls the minimap camera.
            if (!restoreFogState || cam != minimapCamera) return;
            _fogEnabledBak = RenderSettings.fog;
            _fogColorBak = RenderSettings.fogColor;
            _fogDensityBak = RenderSettings.fogDensity;
            _fogStartBak = RenderSettings.fogStartDistance;
            _fogEndBak = RenderSettings.fogEndDistance;
            RenderSettings.fog = false;
        }

        private void OnCameraPostRender(Camera cam)
        {
            // Restores the values saved in OnCameraPreCull once the minimap camera has finished
            // rendering.
            if (!restoreFogState || cam != minimapCamera) return;
            RenderSettings.fog = _fogEnabledBak;
            RenderSettings.fogColor = _fogColorBak;
            RenderSettings.fogDensity = _fogDensityBak;
            RenderSettings.fogStartDistance = _fogStartBak;
            RenderSettings.fogEndDistance = _fogEndBak;
        }

        #endregion
    }
}
