/*
 * Shows a tooltip made from a prefab while the pointer is over this UI element, and removes it
 * when the pointer leaves or the component is disabled. OnPointerEnter instantiates the prefab
 * under a chosen parent, writes tooltipText into its legacy Text component and places it at the
 * mouse position plus offset. LateUpdate keeps moving it while followMouse is set. currentTooltip
 * holds the live instance, and DestroyTooltip destroys it and clears the field.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanroBex.GameTools
{
    /// <summary>
    /// Legacy version (UnityEngine.UI.Text) kept for backward compatibility.
    /// </summary>
    [AddComponentMenu("LanroBex/Game Tools/UI/💬 UI Tooltip", 50)]
    [DisallowMultipleComponent]
    public class UITooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [LanroBex.EditorTools.StyledBox(
            "💬 UI Tooltip System",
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

        [LanroBex.EditorTools.Separator("🧩 Tooltip Settings", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Text to display when hovering over this UI element.")]
        [TextArea(2, 4)]
        public string tooltipText = "This is a tooltip example.";

        [Tooltip("Tooltip prefab to spawn. Must include a Text or TextMeshProUGUI component.")]
        public GameObject tooltipPrefab;

        [Tooltip("Offset in pixels from the mouse cursor when displayed.")]
        public Vector3 offset = new Vector3(60, -20, 0);

        [Tooltip("If true, the tooltip will follow the mouse while hovering.")]
        public bool followMouse = true;

        [Tooltip("Optional parent canvas override (if not set, uses root canvas).")]
        public Canvas parentCanvas;

        [LanroBex.EditorTools.Separator("🐞 Debug Options", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Show log messages when tooltip spawns or is destroyed.")]
        public bool showDebugLogs = false;

        [LanroBex.EditorTools.Separator("TEAM NORTH & SOUTH", "#000000", TextAnchor.MiddleLeft, 12)]
        [LanroBex.EditorTools.StyledBox("(c) LanroBex", null, "#CCCCCC", false, false, "#000000", TextAnchor.MiddleLeft, 36f, 0f, 10)]
        [HideInInspector]
        public string teamDummy1;

        /// <summary>
        /// Null whenever no tooltip is shown; LateUpdate uses it to decide whether to reposition.
        /// </summary>
        private GameObject currentTooltip;
        /// <summary>
        /// Cached so repositioning each frame needs no GetComponent call; stays null if the prefab
        /// root has no RectTransform.
        /// </summary>
        private RectTransform tooltipRect;
        private UnityEngine.UI.Text uiText;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (tooltipPrefab == null) return;
            // With no canvas override the tooltip goes under the root canvas above this element,
            // or under the hierarchy root when there is none.
            Canvas ownCanvas = GetComponentInParent<Canvas>();
            Transform parent = parentCanvas ? parentCanvas.transform : ownCanvas ? ownCanvas.rootCanvas.transform : transform.root;
            currentTooltip = Instantiate(tooltipPrefab, parent);
            currentTooltip.name = name + "_Tooltip";
            tooltipRect = currentTooltip.GetComponent<RectTransform>();
            // Only the legacy Text type is searched, on the instance root and then its children,
            // and the first match found receives tooltipText.
            uiText = currentTooltip.GetComponentInChildren<UnityEngine.UI.Text>();

            if (uiText) uiText.text = tooltipText;
            else Debug.LogWarning("[UITooltip] No Text component found in tooltipPrefab.", this);

            // Placed once here so the tooltip starts at the cursor; with followMouse off this is
            // the only time it moves.
            UpdateTooltipPosition();

            if (showDebugLogs)
                Debug.Log($"[UITooltip] Tooltip created for: {name}");

            // Optional: make sure tooltip is non-blocking for raycasts
            CanvasGroup cg = currentTooltip.GetComponent<CanvasGroup>();
            // A tooltip that caught raycasts could come between the cursor and this element, so
            // the EventSystem would report the pointer leaving it.
            if (cg) cg.blocksRaycasts = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            DestroyTooltip();
        }

        // An element disabled or destroyed while hovered gets no exit, so its tooltip goes here.
        void OnDisable()
        {
            DestroyTooltip();
        }

        void LateUpdate()
        {
            // Runs after Update, so the position uses this frame's mouse position.
            if (followMouse && currentTooltip != null)
                UpdateTooltipPosition();
        }

        void UpdateTooltipPosition()
        {
            if (tooltipRect == null) return;
            // Assigning a screen-pixel value to the world position matches the cursor when the
            // canvas renders as Screen Space Overlay, where one world unit equals one pixel.
            tooltipRect.position = Input.mousePosition + offset;
        }

        void DestroyTooltip()
        {
            // Unity's overloaded null check treats a destroyed object as false, so a second call
            // from OnDisable after OnPointerExit does nothing.
            if (currentTooltip)
            {
                Destroy(currentTooltip);
                // Destroy only takes effect at the end of the frame, so the field is cleared now
                // to stop LateUpdate from moving the doomed object.
                currentTooltip = null;

                if (showDebugLogs)
                    Debug.Log($"[UITooltip] Tooltip destroyed for: {name}");
            }
        }
    }
}
