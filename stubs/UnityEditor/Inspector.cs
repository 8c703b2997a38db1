// Stands in for the Unity editor's Inspector window, the host's part: it takes the selected object, finds its
// editor as Unity does (Editor.CreateEditor), runs OnInspectorGUI and records each control drawn as a line of text
// ("Foldout Effets Visuels: closed", "Button Afficher un message"). As in immediate-mode GUI, the host acts on a
// control by its label during a pass (click a button, flip a toggle, open a foldout, pick a tab or a popup entry,
// set a value); then the window draws again, as Unity repaints after an event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public sealed class Inspector
    {
        internal static readonly object Clicked = new object();
        static Inspector s_Current;

        readonly List<string> m_Lines = new List<string>();
        string m_Label;
        object m_Answer;
        bool m_Used;

        readonly Editor m_Editor;
        public Inspector(Object selected) { m_Editor = Editor.CreateEditor(selected); }

        /// <summary>One pass of the inspector; returns the controls drawn, one line each (indented by EditorGUI.indentLevel).</summary>
        public string[] Draw()
        {
            m_Lines.Clear();
            s_Current = this;
            GUI.backgroundColor = Color.white; EditorGUI.indentLevel = 0; EditorGUIUtility.s_IconSize = Vector2.zero;
            try { m_Editor.OnInspectorGUI(); }
            finally { s_Current = null; }
            return m_Lines.ToArray();
        }
        /// <summary>Clicks the control with this label (a button, toggle or foldout; a tab by its text), then redraws.</summary>
        public string[] Click(string label) => Set(label, Clicked);
        /// <summary>Gives the control with this label a value (a popup entry by its text, a mask by its entries' texts), then redraws.</summary>
        public string[] Set(string label, object value)
        {
            m_Label = label; m_Answer = value; m_Used = false;
            try { Draw(); }
            finally { m_Label = null; }
            if (!m_Used) throw new InvalidOperationException($"No control '{label}' in the inspector of {m_Editor.target}.");
            return Draw();
        }

        // ---- For the GUI calls ------------------------------------------------------------------
        /// <summary>The host's answer for the control with this label, taken once.</summary>
        internal static bool Answer(string label, out object answer)
        {
            var c = s_Current;
            answer = null;
            if (c == null || c.m_Used || c.m_Label != label) return false;
            c.m_Used = true;
            answer = c.m_Answer;
            return true;
        }
        internal static void Record(string kind, string label, string value = null, string detail = null)
            => s_Current?.m_Lines.Add(new string(' ', 2 * Math.Max(EditorGUI.indentLevel, 0)) + kind
                + (string.IsNullOrEmpty(label) ? "" : " " + label) + (value == null ? "" : ": " + value)
                + (string.IsNullOrEmpty(detail) ? "" : " [" + detail + "]"));
        internal static int Index(string[] entries, string entry)
            => Array.IndexOf(entries, entry) is int i && i >= 0 ? i : throw new ArgumentException($"'{entry}' is not one of {string.Join(", ", entries)}.");

        internal static string Hex(Color c)
        {
            string B(float x) => ((int)Math.Round(Mathf.Clamp01(x) * 255f)).ToString("X2");
            return "#" + B(c.r) + B(c.g) + B(c.b) + (c.a < 1f ? B(c.a) : "");
        }
        internal static string Show(object v, Type type) => v switch
        {
            null => typeof(Object).IsAssignableFrom(type) ? $"None ({type.Name})" : "",
            Object o => o ? o.name : $"None ({type.Name})",
            Color c => Hex(c),
            ICollection list => $"{list.Count} items",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v.ToString() == v.GetType().ToString() ? v.GetType().Name : v.ToString()
        };
        /// <summary>How a label or box looks: icon, text colour, background tint, alignment, font size, height.</summary>
        internal static string Look(GUIContent content, GUIStyle style, GUILayoutOption[] options, bool box)
        {
            var parts = new List<string>();
            if (content.image != null) parts.Add("icon " + content.image.name + (EditorGUIUtility.s_IconSize.y > 0 ? $" {EditorGUIUtility.s_IconSize.y.ToString(CultureInfo.InvariantCulture)}px" : ""));
            if (style != null && style.normal.textColor.a > 0) parts.Add("text " + Hex(style.normal.textColor));
            if (box && GUI.backgroundColor != Color.white) parts.Add("bg " + Hex(GUI.backgroundColor));
            if (style != null && style.alignment != TextAnchor.UpperLeft) parts.Add(style.alignment.ToString());
            if (style != null && style.fontSize > 0) parts.Add(style.fontSize + "pt");
            float height = options.LastOrDefault(o => o.m_Height)?.m_Value ?? 0f;
            if (height > 0) parts.Add(height.ToString(CultureInfo.InvariantCulture) + "px");
            return string.Join(", ", parts);
        }
    }
}
