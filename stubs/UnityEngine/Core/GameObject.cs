// Stand-in for the engine's GameObject: active state, tag, layer, scene and its list of components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> ComponentList = new List<Component>();
        [NonSerialized] internal Scene m_Scene;
        bool m_Active = true;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            ComponentList.Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            ComponentList[0].m_GameObject = this;
            Engine.AllGameObjects.Add(this);
            m_Scene = SceneManager.GetActiveScene();
            foreach (var type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }

        // The copy made by Instantiate: same name, state and kinds of components, fields copied afterwards.
        internal GameObject(GameObject source, Dictionary<Object, Object> map)
        {
            name = source.name;
            m_Active = source.m_Active;
            m_Tag = source.m_Tag;
            layer = source.layer;
            isStatic = source.isStatic;
            hideFlags = source.hideFlags;
            map[source] = this;
            foreach (var c in source.ComponentList)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = this;
                ComponentList.Add(copy);
                map[c] = copy;
            }
            Engine.AllGameObjects.Add(this);
        }

        public Transform transform => (Transform)ComponentList[0];
        public GameObject gameObject => this;
        /// <summary>
        /// The layer setter accepts any int here. Unity takes only layers 0 to 31 and reports an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// This stub accepts any string as a tag. Unity throws when the tag is not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public Scene scene => transform.root.gameObject.m_Scene;

        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool wasActive = activeInHierarchy;
            if (!value) { if (wasActive) DeactivateTree(); m_Active = false; }
            else { m_Active = true; if (activeInHierarchy) ActivateTree(); }
        }

        // Awake and OnEnable for every behaviour of the tree that has just become active.
        internal void ActivateTree()
        {
            foreach (var c in ComponentList.ToArray())
                if (c is Behaviour b && activeInHierarchy) b.OnActivated();
            foreach (Transform child in transform.Children.ToArray())
                if (child.gameObject.m_Active && activeInHierarchy) child.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (Transform child in transform.Children.ToArray())
                if (child.gameObject.m_Active) child.gameObject.DeactivateTree();
            foreach (var c in ComponentList.ToArray())
            {
                if (c is Behaviour b) b.OnDeactivated();
                // Deactivating the GameObject stops its coroutines; disabling a behaviour does not.
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
        }

        internal void MoveToScene(Scene scene)
        {
            if (transform.parent != null) transform.SetParent(null, true);
            m_Scene = scene;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform)) return transform is RectTransform rt ? rt : Transform.MakeRect(this);
            if (componentType == typeof(Transform)) return transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            ComponentList.Add(c);
            if (c is Behaviour b && activeInHierarchy) b.OnActivated();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => ComponentList.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        public T[] GetComponents<T>() => ComponentList.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.Children.ToArray())
                foreach (var g in child.gameObject.Walk(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in ComponentList.ToArray())
                if (c is MonoBehaviour mb) received |= mb.CallMessage(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            // The options argument is ignored, so this stub never reports a missing receiver.
            // Unity logs an error under RequireReceiver when no object in the tree has the method.
            foreach (var g in Walk(false))
                g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // The primitive gets only an empty Mesh carrying the type's name, and no collider.
            // Unity gives it the shape's mesh and a matching collider.
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().mesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            return go;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var root in Roots())
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        var t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.AllGameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g.m_Destroyed);
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllGameObjects.Where(g => g.m_Tag == tag && g.activeInHierarchy && !g.m_Destroyed).ToArray();

        internal static IEnumerable<GameObject> Roots() => Engine.AllGameObjects.Where(g => !g.m_Destroyed && g.transform.parent == null);

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) DeactivateTree();
            foreach (var child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb) mb.DestroyedWithObject();
                c.m_Destroyed = true;
            }
            if (transform.parent != null) transform.parent.Children.Remove(transform);
            Engine.AllGameObjects.Remove(this);
            m_Destroyed = true;
        }
    }
}
