// Stand-in for the engine's ScriptableObject: a data object with Awake/OnEnable when made and OnDisable/OnDestroy when destroyed.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Created();
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in asm.GetTypes())
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            return null;
        }

        internal void Created()
        {
            Engine.AllScriptableObjects.Add(this);
            Call("Awake");
            Call("OnEnable");
        }

        void Call(string message)
        {
            var m = MonoBehaviour.FindMethod(GetType(), message);
            if (m == null || m.DeclaringType == typeof(ScriptableObject)) return;
            try { m.Invoke(this, null); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException, this); }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Call("OnDisable");
            Call("OnDestroy");
            Engine.AllScriptableObjects.Remove(this);
            base.DestroyNow();
        }
    }
}
