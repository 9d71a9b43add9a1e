// Stand-in for the engine's Animator, Animation and clips: parameters and states held by name, nothing animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum PlayMode { StopSameLayer, StopAll }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Time, m_Length;
        public int fullPathHash => m_Hash;
        public int shortNameHash => m_Hash;
        public float normalizedTime => m_Length > 0f ? m_Time / m_Length : 0f;
        public float length => m_Length;
        public float speed => 1f;
        public bool loop => false;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
        public bool IsTag(string tag) => false;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = Array.Empty<AnimationClip>();
    }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get => m_Overrides.TryGetValue(name, out var c) ? c : null; set => m_Overrides[name] = value; }
        public AnimationClip this[AnimationClip clip] { get => this[clip.name]; set => this[clip.name] = value; }
        public int overridesCount => m_Overrides.Count;
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop;
        public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); m_Events.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { if (curve.length > 0) length = Math.Max(length, curve[curve.length - 1].time); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        AnimatorStateInfo m_State;
        public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (char c in name ?? "") h = (h ^ c) * 16777619; return h; } }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool isInitialized => runtimeAnimatorController != null;
        public bool hasBoundPlayables => false;
        public int layerCount => 1;

        public void SetTrigger(string name) => m_Params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Params[id] = true;
        public void ResetTrigger(string name) => m_Params.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_Params.Remove(id);
        public void SetBool(string name, bool value) => m_Params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Params[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Params.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Params.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_Params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Params[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Params.TryGetValue(id, out var v) && v is int i ? i : 0;

        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => m_State = new AnimatorStateInfo { m_Hash = stateNameHash, m_Time = normalizedTime };
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Play(stateName);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public bool HasState(int layerIndex, int stateID) => true;
        public void Update(float deltaTime) => m_State.m_Time += deltaTime * speed;
        public void Rebind() { m_Params.Clear(); m_State = default; }
        public void WriteDefaultValues() { }
        public void SetLayerWeight(int layerIndex, float weight) { }
        public float GetLayerWeight(int layerIndex) => 1f;
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float normalizedTime { get => clip != null && clip.length > 0f ? time / clip.length : 0f; set => time = value * (clip?.length ?? 0f); }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public bool enabled { get; set; }
        public float length => clip?.length ?? 0f;
        public WrapMode wrapMode { get; set; }
    }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        string m_Playing;
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying => m_Playing != null;
        public AnimationState this[string name] => m_States.TryGetValue(name, out var s) ? s : null;
        public void AddClip(AnimationClip clip, string newName) => m_States[newName] = new AnimationState { clip = clip, name = newName };
        public void RemoveClip(string clipName) => m_States.Remove(clipName);
        public int GetClipCount() => m_States.Count;
        public bool Play() => clip != null ? Play(clip.name) : false;
        public bool Play(string animation) { if (!m_States.ContainsKey(animation) && clip != null && clip.name == animation) AddClip(clip, animation); if (!m_States.ContainsKey(animation)) return false; m_Playing = animation; m_States[animation].enabled = true; return true; }
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode) => Play(animation);
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public bool IsPlaying(string name) => m_Playing == name;
        public void Stop() { if (m_Playing != null) m_States[m_Playing].enabled = false; m_Playing = null; }
        public void Stop(string name) { if (m_Playing == name) Stop(); }
        public void Sample() { }
        public System.Collections.IEnumerator GetEnumerator() => m_States.Values.GetEnumerator();
    }
}
