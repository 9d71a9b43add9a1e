// Stand-in for the engine's JsonUtility: public and [SerializeField] fields of serializable types, handed on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = Make(false), s_Pretty = Make(true);

        static JsonSerializerOptions Make(bool indented) => new JsonSerializerOptions
        {
            WriteIndented = indented,
            IncludeFields = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals | System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityRules } },
        };

        // What the engine serializes: fields (never properties) that are public or [SerializeField], not [NonSerialized], of serializable types.
        static void UnityRules(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            var type = info.Type;
            if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                info.CreateObject = () => Activator.CreateInstance(type, true);
            else if (!type.IsValueType)
                info.CreateObject = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            bool receiver = typeof(ISerializationCallbackReceiver).IsAssignableFrom(type);
            info.OnSerializing = o => { s_Depth++; if (receiver) ((ISerializationCallbackReceiver)o).OnBeforeSerialize(); };
            info.OnSerialized = o => s_Depth--;
            var fields = new List<FieldInfo>(Fields(type));
            // The engine holds no null either: a nested object, list or array that the JSON leaves out is read as an empty one.
            info.OnDeserialized = o =>
            {
                FillEmpty(o, fields, 0);
                if (receiver) ((ISerializationCallbackReceiver)o).OnAfterDeserialize();
            };
            foreach (var f in fields)
            {
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                var field = f;
                p.Get = o => field.GetValue(o) ?? (s_Depth < MaxDepth ? Empty(field.FieldType) : null);
                p.Set = (o, v) => field.SetValue(o, v);
                info.Properties.Add(p);
            }
        }

        // The engine writes no null: a null string, object, list or array is written empty (objects to a depth of 7).
        const int MaxDepth = 7;
        [ThreadStatic] static int s_Depth;
        static object Empty(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return null;
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static void FillEmpty(object o, IEnumerable<FieldInfo> fields, int depth)
        {
            if (depth >= MaxDepth) return;
            foreach (var f in fields)
            {
                if (f.FieldType.IsValueType || f.FieldType == typeof(string) || f.GetValue(o) != null) continue;
                var value = Empty(f.FieldType);
                f.SetValue(o, value);
                if (!(value is System.Collections.IEnumerable)) FillEmpty(value, Fields(f.FieldType), depth + 1);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var seen = new HashSet<string>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType) && seen.Add(f.Name))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            // Fields holding a UnityEngine.Object are left out here, while Unity writes them as an
            // object carrying the instance id.
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !t.IsArray) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            s_Depth = 0;
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? s_Pretty : s_Options);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Unity also throws this for an abstract type; this stub only checks for
            // UnityEngine.Object.
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            try { return JsonSerializer.Deserialize(json, type, s_Options); }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // Sets only the fields that the JSON names; the others keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // Unity throws ArgumentNullException for a null target and ArgumentException for a
            // UnityEngine.Object that is neither a MonoBehaviour nor a ScriptableObject; here a
            // null target returns quietly and no such type check is made.
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            var fields = new Dictionary<string, FieldInfo>();
            foreach (var f in Fields(objectToOverwrite.GetType())) fields[f.Name] = f;
            try
            {
                using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
                foreach (var prop in doc.RootElement.EnumerateObject())
                    if (fields.TryGetValue(prop.Name, out var f))
                        f.SetValue(objectToOverwrite, prop.Value.Deserialize(f.FieldType, s_Options));
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            (objectToOverwrite as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
    }
}
