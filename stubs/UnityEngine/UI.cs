// Stand-in for Unity's UI (uGUI): RectTransform layout worked out from the parent's rect, Canvas
// (a screen-space root canvas is the screen's size), CanvasScaler, CanvasGroup and the graphics.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>The screen's size in pixels, set by the host (Host.SetScreenSize).</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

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
        float m_ScaleFactor = 1f;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; Drive(); } }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100f;
        /// <summary>Set by hand, or by the CanvasScaler on the same object.</summary>
        public float scaleFactor
        {
            get { var s = GetComponent<CanvasScaler>(); return s != null && s.enabled ? s.ComputeScale() : m_ScaleFactor; }
            set { m_ScaleFactor = Mathf.Max(0.0001f, value); Drive(); }
        }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;
        public Canvas rootCanvas
        {
            get { var c = this; for (var t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() is Canvas up) c = up; return c; }
        }

        /// <summary>A root screen-space canvas covers the screen: its rect is the screen's size over
        /// the scale factor, centred on the screen's middle in world (pixel) units.</summary>
        internal void Drive()
        {
            if (s_Driving || m_RenderMode == RenderMode.WorldSpace || transform is not RectTransform rt || !isRootCanvas) return;
            float s = scaleFactor;
            var size = new Vector2(Screen.width / s, Screen.height / s);
            var pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            var half = new Vector2(0.5f, 0.5f);
            if (rt.anchorMin == Vector2.zero && rt.anchorMax == Vector2.zero && rt.pivot == half && rt.sizeDelta == size
                && rt.position == pos && rt.rotation == Quaternion.identity && rt.lossyScale == Vector3.one * s) return;
            s_Driving = true;
            try
            {
                rt.Change(() =>
                {
                    rt.anchorMin = rt.anchorMax = Vector2.zero; rt.pivot = half; rt.sizeDelta = size;
                    var ps = rt.parent != null ? rt.parent.lossyScale : Vector3.one;
                    rt.localScale = new Vector3(s / ps.x, s / ps.y, s / ps.z);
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
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Font : Object { }

    [RequireComponent(typeof(RectTransform)), DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component
    {
        public bool cull { get; set; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer)), DisallowMultipleComponent]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
    }

    [RequireComponent(typeof(RectTransform)), DisallowMultipleComponent]
    public class Mask : MonoBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Graphic graphic => GetComponent<Graphic>();
    }

    [RequireComponent(typeof(Canvas)), DisallowMultipleComponent]
    public class GraphicRaycaster : MonoBehaviour
    {
        public bool ignoreReversedGraphics { get; set; } = true;
    }

    /// <summary>Sets the canvas's scale factor from the screen's size.</summary>
    [RequireComponent(typeof(Canvas)), DisallowMultipleComponent]
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
        public float scaleFactor = 1f;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [Range(0f, 1f)] public float matchWidthOrHeight;
        public float referencePixelsPerUnit = 100f;

        internal float ComputeScale()
        {
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return Mathf.Max(0.0001f, scaleFactor);
            float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
            switch (screenMatchMode)
            {
                case ScreenMatchMode.Expand: return Mathf.Min(w, h);
                case ScreenMatchMode.Shrink: return Mathf.Max(w, h);
                // Blended in log space, so matching halfway between x2 and x0.5 gives x1.
                default: return MathF.Pow(2f, Mathf.Lerp(MathF.Log2(w), MathF.Log2(h), matchWidthOrHeight));
            }
        }
    }
}
