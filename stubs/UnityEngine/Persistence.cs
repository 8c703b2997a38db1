// Stand-in for Unity's PlayerPrefs (kept in a file at Host.PrefsPath, so values persist across runs)
// and JsonUtility (the serialized fields of an object, written and read as Unity's serializer does).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityStandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        internal static void Unload() => s_Values = null;

        // Read from the file on first use.
        static Dictionary<string, string> Values()
            => s_Values ??= File.Exists(Host.PrefsPath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Host.PrefsPath)) : new Dictionary<string, string>();

        public static void SetString(string key, string value) => Values()[key] = value;
        public static string GetString(string key) => Values().TryGetValue(key, out var v) ? v : "";
        public static bool HasKey(string key) => Values().ContainsKey(key);
        /// <summary>Writes the values to the file; until then a set value lives only in memory, as in Unity.</summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Host.PrefsPath)));
            File.WriteAllText(Host.PrefsPath, JsonSerializer.Serialize(Values()));
        }
    }

    public static class JsonUtility
    {
        // Objects referenced by JSON written in this session: Unity records a reference as its instance ID,
        // which resolves only while that object lives.
        static readonly Dictionary<int, WeakReference<Object>> s_Referenced = new Dictionary<int, WeakReference<Object>>();

        public static string ToJson(object obj)
            => obj == null ? "" : Write(obj).ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (!string.IsNullOrEmpty(json)) Read(JsonNode.Parse(json), objectToOverwrite);
        }

        // The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized];
        // the engine's own base classes hold none.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != typeof(object) && t != typeof(ValueType) && (t.IsValueType || t.Assembly != typeof(Object).Assembly); t = t.BaseType)
                chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Supported(f.FieldType));
        }
        /// <summary>
        /// An array or generic field such as List&lt;T&gt; is not supported in this stub, so ToJson
        /// leaves it out and FromJsonOverwrite leaves it as it was, unlike Unity, whose JsonUtility
        /// serializes arrays and lists of supported element types.
        /// </summary>
        static bool Supported(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && !t.IsGenericType;

        static JsonNode Write(object obj)
        {
            var node = new JsonObject();
            foreach (var f in Fields(obj.GetType())) node[f.Name] = WriteValue(f.GetValue(obj), f.FieldType);
            return node;
        }
        static JsonNode WriteValue(object v, Type t)
        {
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t == typeof(bool)) return JsonValue.Create((bool)v);
            if (t.IsPrimitive) return t == typeof(float) ? JsonValue.Create((float)v) : JsonValue.Create(Convert.ToDouble(v));
            if (typeof(Object).IsAssignableFrom(t))
            {
                var o = (Object)v;
                if (o) s_Referenced[o.GetInstanceID()] = new WeakReference<Object>(o);
                return new JsonObject { ["instanceID"] = o ? o.GetInstanceID() : 0 };
            }
            return v == null ? new JsonObject() : Write(v);
        }

        static object Read(JsonNode node, object obj)
        {
            if (node is not JsonObject json) return obj;
            foreach (var f in Fields(obj.GetType()))
                if (json.TryGetPropertyValue(f.Name, out var value) && value != null)
                    f.SetValue(obj, ReadValue(value, f.FieldType, f.GetValue(obj)));
            return obj;
        }
        static object ReadValue(JsonNode node, Type t, object current)
        {
            if (t.IsEnum) return Enum.ToObject(t, node.GetValue<long>());
            if (t == typeof(string)) return node.GetValue<string>();
            if (t.IsPrimitive) return t == typeof(bool) ? node.GetValue<bool>() : Convert.ChangeType(node.GetValue<double>(), t);
            if (typeof(Object).IsAssignableFrom(t))
            {
                int id = node["instanceID"]?.GetValue<int>() ?? 0;
                return s_Referenced.TryGetValue(id, out var w) && w.TryGetTarget(out var o) && o && t.IsInstanceOfType(o) ? o : null;
            }
            return Read(node, current ?? Activator.CreateInstance(t, true));
        }
    }
}
