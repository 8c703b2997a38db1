// Stands in for Unity's immediate-mode GUI (UnityEngine.IMGUIModule) as the editor's inspectors use it: each call
// records its control in the inspector window being drawn (UnityStandIn.Inspector) and returns the host's answer
// for it, if any. There is no layout engine: rects have the sizes asked for.
using UnityStandIn;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; }
        public Texture image { get; }
        public GUIContent(string text) : this(text, (Texture)null) { }
        public GUIContent(Texture image) : this("", image) { }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public class GUIStyleState { public Color textColor { get; set; } }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { alignment = other.alignment; fontSize = other.fontSize; normal.textColor = other.normal.textColor; }
    }

    public sealed class GUILayoutOption { internal readonly bool m_Height; internal readonly float m_Value; internal GUILayoutOption(bool height, float value) { m_Height = height; m_Value = value; } }

    public static class GUI
    {
        /// <summary>Tint of the backgrounds drawn next (boxes, buttons).</summary>
        public static Color backgroundColor { get; set; } = Color.white;
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption(false, width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(true, height);

        public static void Label(string text, GUIStyle style) => Label(new GUIContent(text), style);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => Label(content, null, options);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
            => Inspector.Record("Label", content.text, null, Inspector.Look(content, style, options, false));
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
            => Inspector.Record("Box", content.text, null, Inspector.Look(content, style, options, true));
        public static bool Button(string text)
        {
            bool clicked = Inspector.Answer(text, out _);
            Inspector.Record("Button", text);
            return clicked;
        }
        /// <summary>A row of tabs; the host picks one by its text.</summary>
        public static int Toolbar(int selected, string[] texts)
        {
            for (int i = 0; i < texts.Length; i++) if (Inspector.Answer(texts[i], out _)) selected = i;
            Inspector.Record("Toolbar", string.Join(" | ", texts), texts[selected]);
            return selected;
        }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) => new Rect(0f, 0f, width, height);
    }
}
