// Stand-in for the engine's Object: name, identity, null-equality once destroyed, Instantiate, Destroy and the Find calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        [NonSerialized] int m_Id = ++s_NextId;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyPending;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_Id;
        public override int GetHashCode() => m_Id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // Instantiate: a copy of the whole object tree with its components; references inside the tree point into the copy.
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Clone(original, parent, worldPositionStays, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Created();
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(sourceGo, map);
            foreach (var pair in map)
                if (pair.Key is Component)
                {
                    (pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                    CopyFields(pair.Key, pair.Value, map);
                    (pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                }
            root.name = sourceGo.name + "(Clone)";
            var t = root.transform;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            else root.MoveToScene(SceneManagement.SceneManager.GetActiveScene());
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            if (root.activeInHierarchy) root.ActivateTree();
            return original is Component oc ? map[oc] : root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source, map);
            foreach (Transform child in source.transform)
            {
                var childGo = CloneTree(child.gameObject, map);
                childGo.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        // Serialized state: public or [SerializeField] fields of game types; every field of the stand-in's own types not marked [NonSerialized].
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f))
                    {
                        var v = CopyValue(f.GetValue(from), map, depth);
                        if (v != Skip) f.SetValue(to, v);
                    }
        }

        static readonly object Skip = new object();
        static readonly Assembly s_Own = typeof(Object).Assembly;

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            if (f.DeclaringType.Assembly == s_Own) return !typeof(Delegate).IsAssignableFrom(f.FieldType);
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string) return v;
            if (depth > 10) return Skip;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = CopyValue(a.GetValue(i), map, depth + 1);
                    if (e != Skip) copy.SetValue(e, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    var e = CopyValue(item, map, depth + 1);
                    list.Add(e == Skip ? null : e);
                }
                return list;
            }
            if (type.IsValueType)
            {
                if (type.Assembly == s_Own || type.IsPrimitive) return v;
                object boxed = Activator.CreateInstance(type);
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            if (!type.IsSerializable && type.Assembly != s_Own) return Skip;
            if (type.Assembly == s_Own && !type.IsSerializable) return v;
            object instance;
            try { instance = Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            CopyFields(v, instance, map, depth + 1);
            return instance;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.m_DestroyPending) return;
            if (t > 0f) { Engine.DestroyLater(obj, t); return; }
            obj.m_DestroyPending = true;
            Engine.DestroyAtEndOfFrame(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : target is Component c ? c.gameObject : null;
            if (go == null) return;
            var root = go.transform.root.gameObject;
            root.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => Find(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Find(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Find(type, false).ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => Find(type, includeInactive).ToArray();

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (var go in Engine.AllGameObjects.ToArray())
            {
                if (IsNull(go) || !(includeInactive || go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.ComponentList.ToArray())
                    if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
            foreach (var so in Engine.AllScriptableObjects.ToArray())
                if (!IsNull(so) && type.IsInstanceOfType(so)) yield return so;
        }
    }
}
