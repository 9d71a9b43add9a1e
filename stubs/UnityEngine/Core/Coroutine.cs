// Stand-in for the engine's coroutine machinery: Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                // Time.realtimeSinceStartup in this stub counts simulated unscaled frame time, so
                // this wait ends after that many simulated seconds, not after wall-clock seconds
                // as in Unity.
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action m_Finish;
        internal int m_StartFrame = Time.frameCount;
        bool m_Done;
        public bool isDone => m_Done;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        Action<AsyncOperation> m_Completed;
        // A handler added once the operation is done is called at once.
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value?.Invoke(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            if (m_Done) return;
            m_Finish?.Invoke();
            progress = 1f;
            m_Done = true;
            m_Completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { None, NextFrame, Seconds, EndOfFrame, Fixed, Other }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Wait m_Wait;
        int m_Frame;
        float m_Until;
        Coroutine m_Inner;
        AsyncOperation m_Operation;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop() { m_Done = true; Engine.Coroutines.Remove(this); }

        // A coroutine that ends lets the ones waiting for it go on at once, in the same frame.
        void Finish()
        {
            Stop();
            foreach (var waiter in Engine.Coroutines.ToArray())
                if (waiter.m_Wait == Wait.Other && waiter.m_Inner == this && !waiter.m_Done) waiter.Step();
        }

        // Resumes the coroutine in the given phase of the frame when what it waits for has come.
        internal void Resume(int phase)
        {
            if (m_Done) return;
            bool ready;
            switch (m_Wait)
            {
                case Wait.NextFrame: ready = phase == 0 && Time.frameCount > m_Frame; break;
                case Wait.Seconds: ready = phase == 0 && Time.frameCount > m_Frame && Time.time >= m_Until; break;
                case Wait.EndOfFrame: ready = phase == 2; break;
                case Wait.Fixed: ready = phase == 1 && Time.frameCount >= m_Frame; break;
                case Wait.Other: ready = phase == 0 && (m_Inner != null ? m_Inner.m_Done : m_Operation.isDone); break;
                default: ready = false; break;
            }
            if (ready) Step();
        }

        internal void Step()
        {
            while (!m_Done)
            {
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Finish(); return; }
                    continue;
                }
                m_Frame = Time.frameCount;
                m_Inner = null;
                m_Operation = null;
                switch (top.Current)
                {
                    case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: m_Wait = Wait.Fixed; m_Frame = Time.frameCount + 1; return;
                    case Coroutine c: m_Wait = Wait.Other; m_Inner = c; if (c.m_Done) continue; return;
                    case AsyncOperation op: m_Wait = Wait.Other; m_Operation = op; if (op.isDone) continue; return;
                    case IEnumerator nested: m_Stack.Push(nested); continue;
                    default: m_Wait = Wait.NextFrame; return;
                }
            }
        }
    }
}
