/*
 * Draws a custom inspector for every MonoBehaviour, and for every ScriptableObject through the
 * empty subclass at the end. Each pass refreshes the serialized copy and walks the target's
 * serialized fields from base class to derived. It draws each field with its decorations and
 * widget, or, at the first field of a foldout or tab group, the whole group. It then applies the
 * edits, draws a button or toggle for each marked method, and finally draws the footer boxes that
 * the field pass collected. Foldout, tab and toggle states live in dictionaries on the editor
 * instance, so they last between repaints of the same editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using static System.FormattableString;

namespace LanroBex.EditorTools {
    /// <summary>
    /// The inspector that draws the LanroBex.EditorTools attributes, for every MonoBehaviour: the serialized fields
    /// in order (decorations, conditions, groups, widgets), then a button or a toggle for each method that carries
    /// Button or Toggle, then the footer boxes.
    /// </summary>
    [CustomEditor(typeof(MonoBehaviour), true)]
    public class LanroBexInspector : Editor {
        /// <summary>
        /// DeclaredOnly makes each type in the class chain yield only its own members, so inherited
        /// ones are not listed twice.
        /// </summary>
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        readonly Dictionary<string, bool> foldouts = new Dictionary<string, bool>();
        readonly Dictionary<string, int> tabs = new Dictionary<string, int>();
        /// <summary>
        /// Keyed by method; a toggle starts off, and its method runs only when the state changes,
        /// never for the initial state.
        /// </summary>
        readonly Dictionary<MethodInfo, bool> toggles = new Dictionary<MethodInfo, bool>();
        List<StyledBoxAttribute> footers;

        public override void OnInspectorGUI() {
            serializedObject.Update();
            // Rebuilt every pass, because DrawField adds a footer box each time it meets one.
            footers = new List<StyledBoxAttribute>();
            // Fields with no serialized property (FindProperty returns null) are dropped here, so
            // they are never drawn.
            var fields = Members<FieldInfo>(t => t.GetFields(Declared))
                .Select(f => (f, p: serializedObject.FindProperty(f.Name))).Where(x => x.p != null).ToList();
            var groupsDrawn = new HashSet<string>();
            foreach (var (f, p) in fields) {
                var fold = f.GetCustomAttribute<FoldoutGroupAttribute>();
                var tab = f.GetCustomAttribute<TabGroupAttribute>();
                // A field carrying both FoldoutGroup and TabGroup belongs to the foldout, which is
                // why the tab filter below excludes foldout fields.
                if (fold != null) {
                    // The whole group is drawn where its first field stands.
                    if (groupsDrawn.Add("foldout/" + fold.GroupName))
                        DrawFoldout(fold.GroupName, fields.Where(x => x.f.GetCustomAttribute<FoldoutGroupAttribute>()?.GroupName == fold.GroupName));
                } else if (tab != null) {
                    // The "foldout/" and "tabs/" prefixes keep a foldout and a tab group of the
                    // same name apart.
                    if (groupsDrawn.Add("tabs/" + tab.Group))
                        DrawTabs(tab.Group, fields.Where(x => x.f.GetCustomAttribute<FoldoutGroupAttribute>() == null && x.f.GetCustomAttribute<TabGroupAttribute>()?.Group == tab.Group).ToList());
                } else DrawField(f, p);
            }
            // Edits are applied before any method runs, so a button's method sees this pass's
            // values; its own changes to fields are read by the next Update.
            serializedObject.ApplyModifiedProperties();
            DrawMethods();
            foreach (var box in footers) DrawBox(box);
        }

        // Members declared from the base class down to the inspected type, as Unity orders the fields.
        IEnumerable<T> Members<T>(Func<Type, IEnumerable<T>> members) {
            var chain = new List<Type>();
            // Stops at MonoBehaviour or ScriptableObject, so engine fields are left out; inserting
            // at 0 puts base first, e.g. Child : Base : MonoBehaviour gives [Base, Child].
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(members);
        }

        void DrawFoldout(string name, IEnumerable<(FieldInfo f, SerializedProperty p)> members) {
            // For an unseen group TryGetValue leaves open false, so groups start closed.
            foldouts.TryGetValue(name, out bool open);
            foldouts[name] = open = EditorGUILayout.Foldout(open, name, true);
            if (!open) return;
            EditorGUI.indentLevel++;
            foreach (var (f, p) in members) DrawField(f, p);
            EditorGUI.indentLevel--;
        }

        void DrawTabs(string group, List<(FieldInfo f, SerializedProperty p)> members) {
            // Tab names in the order their first field appears.
            var names = members.Select(m => m.f.GetCustomAttribute<TabGroupAttribute>().Tab).Distinct().ToArray();
            tabs.TryGetValue(group, out int selected);
            GUILayout.Label(group, EditorStyles.boldLabel);
            tabs[group] = selected = GUILayout.Toolbar(selected, names);
            foreach (var (f, p) in members)
                if (f.GetCustomAttribute<TabGroupAttribute>().Tab == names[selected]) DrawField(f, p);
        }

        void DrawField(FieldInfo f, SerializedProperty p) {
            // ShowIf and ShowIfEnum hide the field with its decorations; a condition naming no field leaves it shown.
            var showIf = f.GetCustomAttribute<ShowIfAttribute>();
            // If the named field is not found, the pattern fails and the field stays shown.
            if (showIf != null && serializedObject.FindProperty(showIf.BoolFieldName) is SerializedProperty flag && flag.boolValue != showIf.DesiredValue) return;
            var showIfEnum = f.GetCustomAttribute<ShowIfEnumAttribute>();
            // enumValueIndex is -1 when the field is not an enum or holds an undefined value, and
            // that hides the field; otherwise the enum name is compared with EnumValue as a
            // string.
            if (showIfEnum != null && serializedObject.FindProperty(showIfEnum.EnumFieldName) is SerializedProperty choice
                && (choice.enumValueIndex < 0 || choice.enumNames[choice.enumValueIndex] != (string)showIfEnum.EnumValue)) return;

            // Decorations show even where the field itself is hidden (HideInInspector, or a box with ShowProperty false).
            bool hidden = f.IsDefined(typeof(HideInInspector));
            foreach (var a in f.GetCustomAttributes(true)) {
                if (a is SeparatorAttribute separator) DrawSeparator(separator);
                else if (a is InfoBoxAttribute info) EditorGUILayout.HelpBox(info.Message, MessageType.Info);
                else if (a is StyledBoxAttribute box) {
                    // Any box with ShowProperty false hides the field, and later boxes cannot undo
                    // that.
                    hidden |= !box.ShowProperty;
                    // Footer boxes are deferred until after the methods are drawn; the others draw
                    // in place.
                    if (box.IsFooter) footers.Add(box); else DrawBox(box);
                }
            }
            if (hidden) return;

            string label = p.displayName;
            var type = p.propertyType;
            if (f.GetCustomAttribute<SpriteIconAttribute>() is SpriteIconAttribute icon) {
                var texture = EditorGUIUtility.FindTexture(icon.IconName);
                if (texture != null) GUILayout.Label(new GUIContent(texture), GUILayout.Width(icon.Size), GUILayout.Height(icon.Size));
                else EditorGUILayout.HelpBox($"Icon '{icon.IconName}' not found", MessageType.Warning);
            }
            // Each widget applies only when the property type matches; otherwise the chain falls
            // through to the next check and finally to PropertyField.
            if (f.GetCustomAttribute<MinMaxSliderAttribute>() is MinMaxSliderAttribute range && type == SerializedPropertyType.Vector2) {
                float min = p.vector2Value.x, max = p.vector2Value.y;
                EditorGUILayout.MinMaxSlider(label, ref min, ref max, range.Min, range.Max);
                // Min is clamped into the limits, then max between the new min and the upper
                // limit, so min ≤ max. Example: limits 0..10, slider gives 12 and 3, so min is 10
                // and max Clamp(3, 10, 10) = 10.
                min = Mathf.Clamp(min, range.Min, range.Max);
                p.vector2Value = new Vector2(min, Mathf.Clamp(max, min, range.Max));
            } else if (f.GetCustomAttribute<ProgressBarAttribute>() is ProgressBarAttribute bar && type is SerializedPropertyType.Float or SerializedPropertyType.Integer) {
                float value = p.floatValue;
                // The fill is value / Max clamped to 0..1, e.g. 30 of 100 gives 0.3; a Max of 0 or
                // less shows an empty bar. The text uses invariant formatting.
                EditorGUI.ProgressBar(EditorGUILayout.GetControlRect(false, 18f), bar.Max > 0f ? Mathf.Clamp01(value / bar.Max) : 0f, Invariant($"{bar.Label} {value}/{bar.Max}"));
            } else if (f.GetCustomAttribute<TagSelectorAttribute>() is TagSelectorAttribute tag && type == SerializedPropertyType.String) {
                if (tag.useDefaultTagFieldDrawer) p.stringValue = EditorGUILayout.TagField(label, p.stringValue);
                else {
                    var tags = InternalEditorUtility.tags;
                    // A tag missing from the list gives index -1, so nothing is selected and the
                    // value is kept until a tag is picked.
                    int i = EditorGUILayout.Popup(label, Array.IndexOf(tags, p.stringValue), tags);
                    if (i >= 0) p.stringValue = tags[i];
                }
            } else if (f.GetCustomAttribute<DropdownAttribute>() is DropdownAttribute dropdown && Entries(dropdown.MethodName) is object[] values) {
                // The current entry is found with Equals against the boxed value, so an entry of
                // another boxed type (a long 3 for an int field) does not show as selected.
                int i = EditorGUILayout.Popup(label, Array.IndexOf(values, p.boxedValue), values.Select(v => v?.ToString()).ToArray());
                if (i >= 0) p.boxedValue = values[i];
            } else if (f.GetCustomAttribute<MultiSelectionDropdownAttribute>() is MultiSelectionDropdownAttribute multi && type == SerializedPropertyType.Integer
                       && Entries(multi.MethodName) is object[] entries) {
                // Entry i maps to bit 1 << i of the stored int.
                p.intValue = EditorGUILayout.MaskField(label, p.intValue, entries.Select(v => v?.ToString()).ToArray());
            } else {
                EditorGUILayout.PropertyField(p, true);
                // The preview square is drawn under the field, only for Color fields with a
                // positive size.
                if (f.GetCustomAttribute<ColorPreviewAttribute>() is ColorPreviewAttribute preview && type == SerializedPropertyType.Color && preview.Size > 0f)
                    EditorGUI.DrawRect(GUILayoutUtility.GetRect(preview.Size, preview.Size, GUILayout.Width(preview.Size), GUILayout.Height(preview.Size)), p.colorValue);
            }
        }

        // The entries a Dropdown names: what its method (any access, no parameters) returns; an error box if there is none.
        object[] Entries(string methodName) {
            // The search is base-first, so a base class's parameterless method is taken before a
            // derived one of the same name.
            var method = Members<MethodInfo>(t => t.GetMethods(Declared)).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == 0);
            // A missing method, a null result or a non-enumerable result shows the error box and
            // returns null, which makes the caller fall through to the next widget.
            if (method?.Invoke(target, null) is IEnumerable entries) return entries.Cast<object>().ToArray();
            EditorGUILayout.HelpBox($"No method '{methodName}' returning the entries", MessageType.Error);
            return null;
        }

        void DrawMethods() {
            foreach (var m in Members<MethodInfo>(t => t.GetMethods(Declared))) {
                var parameters = m.GetParameters();
                // Buttons need a parameterless method; toggles need exactly one bool parameter.
                // Other signatures are skipped silently.
                if (m.GetCustomAttribute<ButtonAttribute>() is ButtonAttribute button && parameters.Length == 0) {
                    // The two-argument form names the method to call; the one-argument form calls the method it sits on.
                    var call = button.Label == null ? m : Members<MethodInfo>(t => t.GetMethods(Declared)).FirstOrDefault(x => x.Name == button.MethodName && x.GetParameters().Length == 0);
                    if (GUILayout.Button(button.Label ?? button.MethodName)) call?.Invoke(target, null);
                } else if (m.GetCustomAttribute<ToggleAttribute>() is ToggleAttribute toggle && parameters.Length == 1 && parameters[0].ParameterType == typeof(bool)) {
                    toggles.TryGetValue(m, out bool on);
                    bool now = EditorGUILayout.Toggle(toggle.Label ?? m.Name, on);
                    if (now != on) {
                        toggles[m] = now;
                        m.Invoke(target, new object[] { now });
                    }
                }
            }
        }

        void DrawSeparator(SeparatorAttribute separator) {
            // An empty or unparsable colour falls back to white.
            var color = Parse(separator.TextColor, Color.white);
            if (!string.IsNullOrEmpty(separator.Title))
                GUILayout.Label(separator.Title, new GUIStyle(EditorStyles.boldLabel) { alignment = separator.Alignment, fontSize = separator.FontSize, normal = { textColor = color } });
            // The rule is a one-pixel rect in the text colour.
            EditorGUI.DrawRect(EditorGUILayout.GetControlRect(false, 1f), color);
        }

        void DrawBox(StyledBoxAttribute box) {
            var style = new GUIStyle(EditorStyles.helpBox) { alignment = box.Alignment, fontSize = box.FontSize, normal = { textColor = Parse(box.TextColor, Color.white) } };
            // An icon is looked up only when a name is given and its size is positive.
            var icon = string.IsNullOrEmpty(box.IconName) || box.IconSize <= 0f ? null : EditorGUIUtility.FindTexture(box.IconName);
            var background = GUI.backgroundColor;
            // The tint applies to this box only; the old colour is restored below so later
            // controls are not tinted.
            GUI.backgroundColor = Parse(box.BackgroundColor, background);
            EditorGUIUtility.SetIconSize(new Vector2(box.IconSize, box.IconSize));
            GUILayout.Box(new GUIContent(box.Text, icon), style, GUILayout.Height(box.Height));
            // A size of zero gives later GUIContent icons back their own size.
            EditorGUIUtility.SetIconSize(Vector2.zero);
            GUI.backgroundColor = background;
        }

        static Color Parse(string html, Color fallback) => ColorUtility.TryParseHtmlString(html, out var color) ? color : fallback;
    }

    /// <summary>The same inspector for ScriptableObject assets.</summary>
    [CustomEditor(typeof(ScriptableObject), true)]
    public class LanroBexAssetInspector : LanroBexInspector { }
}
