// Stand-in for the engine's MonoBehaviour: messages called by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        [NonSerialized] internal bool m_Started;
        [NonSerialized] readonly Dictionary<string, Action> m_Calls = new Dictionary<string, Action>();

        public bool useGUILayout { get; set; } = true;

        internal static MethodInfo FindMethod(Type type, string name, int parameters = 0)
        {
            lock (s_Messages)
            {
                if (s_Messages.TryGetValue((type, name + parameters), out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) { found = m; break; }
                    if (found != null) break;
                }
                s_Messages[(type, name + parameters)] = found;
                return found;
            }
        }

        // Calls the message if this behaviour's class has it; an exception is logged, as the engine does, and the loop goes on.
        internal bool Message(string name)
        {
            if (!m_Calls.TryGetValue(name, out var call))
            {
                var m = FindMethod(GetType(), name);
                if (m != null && m.ReturnType == typeof(void)) call = (Action)Delegate.CreateDelegate(typeof(Action), this, m);
                else if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) call = () => StartCoroutine((IEnumerator)m.Invoke(this, null));
                else if (m != null) call = () => m.Invoke(this, null);
                m_Calls[name] = call;
            }
            if (call == null) return false;
            try { call(); }
            catch (Exception e) { Debug.LogException(e, this); }
            return true;
        }

        internal bool CallMessage(string name, object value)
        {
            var m = FindMethod(GetType(), name, 1) ?? FindMethod(GetType(), name, 0);
            if (m == null) return false;
            try { m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, this); }
            return true;
        }

        internal override void OnAwake() => Message("Awake");
        internal override void OnEnabled() => Message("OnEnable");
        internal override void OnDisabled() => Message("OnDisable");
        internal void RunStart() { m_Started = true; Message("Start"); }

        internal void DestroyedWithObject()
        {
            if (m_Destroyed) return;
            StopAllCoroutines();
            CancelInvoke();
            if (m_Awoken) Message("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, null);
            Engine.Coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            var co = StartCoroutine(routine);
            if (co != null) co.m_MethodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Engine.Coroutines.ToArray())
                if (co.m_Owner == this && co.m_Root == routine) co.Stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var co in Engine.Coroutines.ToArray())
                if (co.m_Owner == this && co.m_MethodName == methodName) co.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var co in Engine.Coroutines.ToArray())
                if (co.m_Owner == this) co.Stop();
        }

        public void Invoke(string methodName, float time) => Engine.Invokes.Add(new Engine.InvokeEntry(this, methodName, Time.time + time, -1f));
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invokes.Add(new Engine.InvokeEntry(this, methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => Engine.Invokes.RemoveAll(i => i.Owner == this);
        public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName);
        public bool IsInvoking() => Engine.Invokes.Exists(i => i.Owner == this);
        public bool IsInvoking(string methodName) => Engine.Invokes.Exists(i => i.Owner == this && i.Method == methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
