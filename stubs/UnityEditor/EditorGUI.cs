// Stands in for the Unity editor's GUI calls (EditorGUILayout, EditorGUI, EditorStyles, EditorGUIUtility) and its
// tag list. Each control records a line in the inspector window being drawn (UnityStandIn.Inspector) and returns
// the host's answer for it, if any; PropertyField draws a field as the default inspector does, with Unity's own
// Header, Space, Range and TextArea attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStandIn;
using static System.FormattableString;

namespace UnityEditor
{
    public enum MessageType { Info, Warning, Error }

    public static class EditorStyles
    {
        public static GUIStyle boldLabel { get; } = new GUIStyle();
        public static GUIStyle helpBox { get; } = new GUIStyle();
    }

    public static class EditorGUIUtility
    {
        internal static Vector2 s_IconSize;
        static readonly Dictionary<string, Texture2D> s_Icons = new Dictionary<string, Texture2D>(StringComparer.OrdinalIgnoreCase);
        /// <summary>A texture by name, any case: a .png of that name in the project's "Editor Default Resources" folder,
        /// loaded once; null when unknown.</summary>
        public static Texture2D FindTexture(string name)
        {
            if (s_Icons.TryGetValue(name, out var t)) return t;
            var dir = Host.ProjectFolder();
            var file = dir?.GetDirectories("Editor Default Resources").FirstOrDefault()?.GetFiles("*.png")
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f.Name), name, StringComparison.OrdinalIgnoreCase));
            return file == null ? null : s_Icons[name] = new Texture2D(1, 1) { name = Path.GetFileNameWithoutExtension(file.Name) };
        }
        /// <summary>Size of the icons drawn next inside GUIContents; zero restores their own size.</summary>
        public static void SetIconSize(Vector2 size) => s_IconSize = size;
    }

    public static class EditorGUI
    {
        public static int indentLevel { get; set; }
        public static void DrawRect(Rect rect, Color color) => Inspector.Record("Rect", Inspector.Hex(color), null, Invariant($"{rect.height}px"));
        public static void ProgressBar(Rect position, float value, string text) => Inspector.Record("ProgressBar", text, Invariant($"{value}"));
    }

    public static class EditorGUILayout
    {
        public static Rect GetControlRect(bool hasLabel, float height) => new Rect(0f, 0f, 0f, height);
        public static void Space(float width) => Inspector.Record("Space", Invariant($"{width}"));
        public static void HelpBox(string message, MessageType type) => Inspector.Record("HelpBox", message, null, type.ToString());

        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick)
        {
            foldout = Flip(content, foldout);
            Inspector.Record("Foldout", content, foldout ? "open" : "closed");
            return foldout;
        }
        public static bool Toggle(string label, bool value)
        {
            value = Flip(label, value);
            Inspector.Record("Toggle", label, value.ToString());
            return value;
        }
        static bool Flip(string label, bool value) => Inspector.Answer(label, out var a) ? a == Inspector.Clicked ? !value : Convert.ToBoolean(a) : value;

        /// <summary>The host picks an entry by its text.</summary>
        public static int Popup(string label, int selectedIndex, string[] displayedOptions)
        {
            if (Inspector.Answer(label, out var a)) selectedIndex = Inspector.Index(displayedOptions, (string)a);
            Inspector.Record("Popup", label, selectedIndex >= 0 ? displayedOptions[selectedIndex] : "", string.Join(" | ", displayedOptions));
            return selectedIndex;
        }
        /// <summary>Several entries as bits of a mask; the host answers with the entries' texts.</summary>
        public static int MaskField(string label, int mask, string[] displayedOptions)
        {
            if (Inspector.Answer(label, out var a)) mask = ((string[])a).Aggregate(0, (m, s) => m | 1 << Inspector.Index(displayedOptions, s));
            Inspector.Record("MaskField", label, string.Join(", ", displayedOptions.Where((_, i) => (mask & 1 << i) != 0)), string.Join(" | ", displayedOptions));
            return mask;
        }
        /// <summary>A popup of the project's tags.</summary>
        public static string TagField(string label, string tag)
        {
            var tags = UnityEditorInternal.InternalEditorUtility.tags;
            if (Inspector.Answer(label, out var a)) tag = tags[Inspector.Index(tags, (string)a)];
            Inspector.Record("TagField", label, string.IsNullOrEmpty(tag) ? "Untagged" : tag, string.Join(" | ", tags));
            return tag;
        }
        public static void MinMaxSlider(string label, ref float minValue, ref float maxValue, float minLimit, float maxLimit)
        {
            if (Inspector.Answer(label, out var a)) { var v = (Vector2)a; minValue = v.x; maxValue = v.y; }
            Inspector.Record("MinMaxSlider", label, Invariant($"{minValue} - {maxValue}"), Invariant($"{minLimit}..{maxLimit}"));
        }

        /// <summary>A serialized field as Unity's default inspector draws it: its Header and Space decorators, then a
        /// slider for Range, a text area for TextArea, else the field for its type.</summary>
        public static void PropertyField(SerializedProperty property, bool includeChildren)
        {
            var field = property.m_Field;
            foreach (var a in field.GetCustomAttributes<PropertyAttribute>(true))
                if (a is SpaceAttribute space) Space(space.height);
                else if (a is HeaderAttribute header) GUILayout.Label(header.header, EditorStyles.boldLabel);
            var type = property.propertyType;
            var range = type is SerializedPropertyType.Float or SerializedPropertyType.Integer ? field.GetCustomAttribute<RangeAttribute>() : null;
            string kind = range != null ? (type == SerializedPropertyType.Integer ? "IntSlider" : "Slider")
                : field.IsDefined(typeof(TextAreaAttribute)) ? "TextArea"
                : type switch
                {
                    SerializedPropertyType.Integer => "IntField", SerializedPropertyType.Boolean => "Toggle", SerializedPropertyType.String => "TextField",
                    SerializedPropertyType.Enum => "EnumPopup", SerializedPropertyType.ObjectReference => "ObjectField",
                    SerializedPropertyType.AnimationCurve => "CurveField", SerializedPropertyType.Generic => "PropertyField", _ => type + "Field"
                };
            string text = property.displayName;
            object old = property.boxedValue, value = old;
            if (Inspector.Answer(text, out var answer))
                value = answer == Inspector.Clicked && old is bool b ? !b : SerializedProperty.Coerce(answer, field.FieldType);
            if (range != null && !Equals(value, old)) value = Mathf.Clamp(Convert.ToSingle(value), range.min, range.max);
            Inspector.Record(kind, text, Inspector.Show(value, field.FieldType), range != null ? Invariant($"{range.min}..{range.max}") : null);
            property.boxedValue = value;
        }
    }
}

namespace UnityEditorInternal
{
    public static class InternalEditorUtility
    {
        /// <summary>The project's tags: Unity's built-in ones, then those the host added.</summary>
        public static string[] tags => Host.tags.ToArray();
    }
}
