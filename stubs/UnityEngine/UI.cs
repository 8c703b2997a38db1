// Stand-in for Unity's UI (uGUI): RectTransform layout worked out from the parent's rect, Canvas
// (a screen-space root canvas is the screen's size), CanvasScaler, CanvasGroup and the graphics.
// Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The player's screen, in pixels.</summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum RenderMode { ScreenSpaceOverlay }

    /// <summary>
    /// The local position holds the pivot's place; anchoredPosition is that place measured from the
    /// anchor reference point in the parent's rect. Changing a rect keeps the children's
    /// anchoredPosition, so they move with it, as Unity's layout does.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

        RectTransform() { }

        public Vector2 anchorMin { get => m_AnchorMin; set => Change(() => m_AnchorMin = value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Change(() => m_AnchorMax = value); }
        public Vector2 pivot { get => m_Pivot; set => Change(() => m_Pivot = value); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Change(() => m_SizeDelta = value); }

        public Rect rect
        {
            get
            {
                GetComponent<Canvas>()?.Drive();
                var p = ParentRect().size;
                var size = new Vector2(p.x * (m_AnchorMax.x - m_AnchorMin.x), p.y * (m_AnchorMax.y - m_AnchorMin.y)) + m_SizeDelta;
                return new Rect(new Vector2(-m_Pivot.x * size.x, -m_Pivot.y * size.y), size);
            }
        }

        public Vector2 anchoredPosition
        {
            get { var lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorReference(); }
            set { var r = AnchorReference() + value; localPosition = new Vector3(r.x, r.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - m_SizeDelta * m_Pivot;
            set
            {
                var d = value - offsetMin;
                Change(() => m_SizeDelta -= d, d * (Vector2.one - m_Pivot));
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + m_SizeDelta * (Vector2.one - m_Pivot);
            set
            {
                var d = value - offsetMax;
                Change(() => m_SizeDelta += d, d * m_Pivot);
            }
        }

        /// <summary>The four corners of the rect in world space, clockwise from bottom left.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        Rect ParentRect()
        {
            if (m_Parent is not RectTransform p) return Rect.zero;
            return p.rect;
        }
        Vector2 AnchorReference()
        {
            var r = ParentRect();
            var a = m_AnchorMin + (m_AnchorMax - m_AnchorMin) * m_Pivot;
            return r.position + r.size * a;
        }

        /// <summary>
        /// Runs a change of this rect's layout values: this rect keeps its anchoredPosition (moved
        /// by shift) unless keepSelf is off, and every RectTransform below keeps its own.
        /// </summary>
        internal void Change(Action change, Vector2 shift = default, bool keepSelf = true)
        {
            var below = new List<(RectTransform rt, Vector2 pos)>();
            void Collect(Transform t) { foreach (var c in t.m_Children) { if (c is RectTransform r) below.Add((r, r.anchoredPosition)); Collect(c); } }
            Collect(this);
            var own = anchoredPosition + shift;
            change();
            if (keepSelf) anchoredPosition = own;
            foreach (var (rt, pos) in below) rt.anchoredPosition = pos;
        }

        internal override void SetParentInternal(Transform p, bool worldPositionStays)
            => Change(() => base.SetParentInternal(p, worldPositionStays), default, !worldPositionStays);
    }

    [RequireComponent(typeof(RectTransform)), DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        static bool s_Driving;
        RenderMode m_RenderMode;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; Drive(); } }
        /// <summary>The outermost canvas among this one and the canvases above it.</summary>
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c) root = c;
                return root;
            }
        }

        /// <summary>A root canvas (screen space overlay, the only mode here) covers the screen: its rect is
        /// the screen's size, centred on the screen's middle in world (pixel) units, at scale 1.</summary>
        internal void Drive()
        {
            bool isRoot = transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;
            if (s_Driving || transform is not RectTransform rt || !isRoot) return;
            var size = new Vector2(Screen.width, Screen.height);
            var pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            var half = new Vector2(0.5f, 0.5f);
            if (rt.anchorMin == Vector2.zero && rt.anchorMax == Vector2.zero && rt.pivot == half && rt.sizeDelta == size
                && rt.position == pos && rt.rotation.Equals(Quaternion.identity) && rt.lossyScale == Vector3.one) return;
            s_Driving = true;
            try
            {
                rt.Change(() =>
                {
                    rt.anchorMin = rt.anchorMax = Vector2.zero; rt.pivot = half; rt.sizeDelta = size;
                    var ps = rt.parent != null ? rt.parent.lossyScale : Vector3.one;
                    rt.localScale = new Vector3(1f / ps.x, 1f / ps.y, 1f / ps.z);
                    rt.rotation = Quaternion.identity;
                    rt.position = pos;
                }, default, false);
            }
            finally { s_Driving = false; }
        }
    }

    [DisallowMultipleComponent]
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    [RequireComponent(typeof(RectTransform)), DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component { }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer)), DisallowMultipleComponent]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    [RequireComponent(typeof(RectTransform)), DisallowMultipleComponent]
    public class Mask : MonoBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
    }

    [RequireComponent(typeof(Canvas)), DisallowMultipleComponent]
    public class GraphicRaycaster : MonoBehaviour { }

    /// <summary>Left at its default (constant pixel size, scale 1), which the canvas keeps.</summary>
    [RequireComponent(typeof(Canvas)), DisallowMultipleComponent]
    public class CanvasScaler : MonoBehaviour { }
}
