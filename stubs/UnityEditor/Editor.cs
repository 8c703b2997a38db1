// Stands in for the Unity editor's Editor, CustomEditor, SerializedObject and SerializedProperty. A serialized
// object holds a copy of the target's serialized fields (public or [SerializeField], not [NonSerialized] nor
// readonly, of a type Unity serializes), read by reflection; ApplyModifiedProperties writes the changed ones back
// and raises OnValidate, as the editor does. Nested paths and multi-object editing are not stood in for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomEditor : Attribute
    {
        internal readonly Type m_InspectedType;
        internal readonly bool m_EditorForChildClasses;
        public CustomEditor(Type inspectedType, bool editorForChildClasses) { m_InspectedType = inspectedType; m_EditorForChildClasses = editorForChildClasses; }
    }

    public class Editor : ScriptableObject
    {
        SerializedObject m_SerializedObject;
        public Object target { get; private set; }
        public SerializedObject serializedObject => m_SerializedObject ??= new SerializedObject(target);

        /// <summary>The generic inspector is not stood in for: the project's custom editor covers every MonoBehaviour and
        /// ScriptableObject, and the engine's own types hold no serialized fields here.</summary>
        public virtual void OnInspectorGUI() { }

        /// <summary>The editor Unity picks for the object: a CustomEditor for its exact type first, then one for the nearest
        /// base type that is marked for child classes, else the base editor.</summary>
        public static Editor CreateEditor(Object targetObject)
        {
            var type = typeof(Editor);
            for (var t = targetObject.GetType(); type == typeof(Editor) && t != null; t = t.BaseType)
                type = s_Editors.Value.FirstOrDefault(e => e.a.m_InspectedType == t && (t == targetObject.GetType() || e.a.m_EditorForChildClasses)).type ?? type;
            var editor = (Editor)Activator.CreateInstance(type, true);
            editor.target = targetObject;
            return editor;
        }
        static readonly Lazy<(Type type, CustomEditor a)[]> s_Editors = new Lazy<(Type, CustomEditor)[]>(() =>
        {
            try { Assembly.Load("Assembly-CSharp-Editor"); } catch (IOException) { }   // the Editor folders' assembly, when built
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEditor"))
                .SelectMany(a => a.GetTypes()).Where(t => typeof(Editor).IsAssignableFrom(t))
                .SelectMany(t => t.GetCustomAttributes<CustomEditor>(false).Select(a => (t, a))).ToArray();
        });
    }

    public enum SerializedPropertyType
    {
        Generic, Integer, Boolean, Float, String, Color, ObjectReference, LayerMask, Enum, Vector2, Vector3, AnimationCurve
    }

    public class SerializedObject
    {
        internal readonly List<SerializedProperty> m_Properties = new List<SerializedProperty>();
        public Object targetObject { get; }

        public SerializedObject(Object obj)
        {
            targetObject = obj;
            var chain = new List<Type>();   // base class first, as Unity lays the fields out; the engine's own types hold none
            for (var t = obj.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType) chain.Insert(0, t);
            foreach (var f in chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
                    m_Properties.Add(new SerializedProperty(f));
            Update();
        }
        // A type Unity serializes, or an array or List of one.
        static bool Serialized(Type t)
        {
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Reads the target's values again, dropping changes not applied.</summary>
        public void Update() { foreach (var p in m_Properties) { p.m_Value = p.m_Field.GetValue(targetObject); p.m_Modified = false; } }
        public bool ApplyModifiedProperties()
        {
            var changed = m_Properties.Where(p => p.m_Modified).ToArray();
            foreach (var p in changed) { p.m_Field.SetValue(targetObject, p.m_Value); p.m_Modified = false; }
            if (changed.Length > 0) Host.Validate(targetObject);
            return changed.Length > 0;
        }
        public SerializedProperty FindProperty(string propertyPath) => m_Properties.FirstOrDefault(p => p.name == propertyPath);
    }

    public class SerializedProperty
    {
        internal readonly FieldInfo m_Field;
        internal object m_Value;
        internal bool m_Modified;
        internal SerializedProperty(FieldInfo field) { m_Field = field; }

        public string name => m_Field.Name;
        public string displayName => Nicify(m_Field.Name);
        public SerializedPropertyType propertyType
        {
            get
            {
                var t = m_Field.FieldType;
                if (t == typeof(bool)) return SerializedPropertyType.Boolean;
                if (t == typeof(float)) return SerializedPropertyType.Float;
                if (t.IsEnum) return SerializedPropertyType.Enum;
                if (t.IsPrimitive) return SerializedPropertyType.Integer;
                if (typeof(Object).IsAssignableFrom(t)) return SerializedPropertyType.ObjectReference;
                if (t == typeof(string)) return SerializedPropertyType.String;
                return t.Assembly == typeof(Object).Assembly && Enum.TryParse<SerializedPropertyType>(t.Name, out var k) ? k : SerializedPropertyType.Generic;
            }
        }

        /// <summary>The value, boxed; setting it converts to the field's type and marks the property modified if it differs.</summary>
        public object boxedValue
        {
            get => m_Value;
            set { var v = Coerce(value, m_Field.FieldType); if (!Equals(v, m_Value)) { m_Value = v; m_Modified = true; } }
        }
        public bool boolValue => (bool)m_Value;
        public int intValue { get => Convert.ToInt32(m_Value); set => boxedValue = value; }
        public float floatValue => Convert.ToSingle(m_Value);
        public string stringValue { get => (string)m_Value; set => boxedValue = value; }
        public Color colorValue => (Color)m_Value;
        public Vector2 vector2Value { get => (Vector2)m_Value; set => boxedValue = value; }
        public string[] enumNames => Enum.GetNames(m_Field.FieldType);
        public int enumValueIndex => m_Field.FieldType.IsEnum ? Array.IndexOf(Enum.GetValues(m_Field.FieldType), m_Value) : -1;

        internal static object Coerce(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return v is string s ? Enum.Parse(t, s) : Enum.ToObject(t, v);
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
        // Unity's display name: "m_"/"_" prefixes dropped, first letter capitalised, words split at capitals and digits.
        static string Nicify(string name)
        {
            if (name.StartsWith("m_")) name = name.Substring(2);
            name = name.TrimStart('_');
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i], p = i > 0 ? name[i - 1] : ' ';
                bool split = i > 0 && (char.IsUpper(c) && (char.IsLower(p) || char.IsDigit(p) || char.IsUpper(p) && i + 1 < name.Length && char.IsLower(name[i + 1]))
                                       || char.IsDigit(c) && char.IsLetter(p));
                if (split) sb.Append(' ');
                sb.Append(i == 0 ? char.ToUpperInvariant(c) : c);
            }
            return sb.ToString();
        }
    }
}
