// Stand-in for the engine's Animator: triggers held by name and the state last played; no clip is here, so nothing animates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // No clips are here, so a state lasts no time: length 0, and once played it stands at its end.
    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal bool m_Played;
        public float normalizedTime => m_Played ? 1f : 0f;
        public float length => 0f;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        AnimatorStateInfo m_State;
        public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (char c in name ?? "") h = (h ^ c) * 16777619; return h; } }

        public void SetTrigger(string name) => m_Params[StringToHash(name)] = true;
        public void ResetTrigger(string name) => m_Params.Remove(StringToHash(name));

        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => m_State = new AnimatorStateInfo { m_Hash = stateNameHash, m_Played = true };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State;
        public bool HasState(int layerIndex, int stateID) => true;
        public void Update(float deltaTime) { }
    }
}
