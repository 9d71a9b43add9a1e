// Stand-in for the engine's AnimationCurve and Gradient: keyframed values evaluated with real interpolation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        public AnimationCurve(params Keyframe[] keys) { m_Keys.AddRange(keys); Sort(); }
        public AnimationCurve() { }

        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public Keyframe[] keys { get => m_Keys.ToArray(); set { m_Keys = new List<Keyframe>(value); Sort(); } }
        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];
        void Sort() => m_Keys.Sort((a, b) => a.time.CompareTo(b.time));

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            m_Keys.Add(key); Sort();
            return m_Keys.IndexOf(key);
        }
        public void RemoveKey(int index) => m_Keys.RemoveAt(index);
        public int MoveKey(int index, Keyframe key) { m_Keys.RemoveAt(index); return AddKey(key); }

        // Cubic Hermite between neighbouring keys with their tangents; outside the keys the wrap mode applies.
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (m_Keys.Count == 1) return m_Keys[0].value;
            float start = m_Keys[0].time, end = m_Keys[m_Keys.Count - 1].time, len = end - start;
            var mode = time < start ? preWrapMode : postWrapMode;
            if ((time < start || time > end) && len > 0f)
            {
                if (mode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, len);
                else if (mode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, len);
            }
            if (time <= start) return m_Keys[0].value;
            if (time >= end) return m_Keys[m_Keys.Count - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            var k0 = m_Keys[i - 1]; var k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * dt * k0.outTangent + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }
    public enum GradientMode { Blend, Fixed }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode { get; set; }
        public GradientColorKey[] colorKeys { get => m_Color; set => m_Color = value.OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => m_Alpha; set => m_Alpha = value.OrderBy(k => k.time).ToArray(); }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        public Color Evaluate(float time)
        {
            var c = Sample(m_Color, k => k.time, k => (Vector4)k.color, time);
            var a = Sample(m_Alpha, k => k.time, k => new Vector4(k.alpha, 0, 0, 0), time);
            return new Color(c.x, c.y, c.z, a.x);
        }
        Vector4 Sample<T>(T[] keys, Func<T, float> at, Func<T, Vector4> val, float time)
        {
            if (keys.Length == 0) return Vector4.one;
            if (time <= at(keys[0])) return val(keys[0]);
            for (int i = 1; i < keys.Length; i++)
                if (time <= at(keys[i]))
                    return mode == GradientMode.Fixed ? val(keys[i]) : Vector4.Lerp(val(keys[i - 1]), val(keys[i]), (time - at(keys[i - 1])) / (at(keys[i]) - at(keys[i - 1])));
            return val(keys[keys.Length - 1]);
        }
    }
}
