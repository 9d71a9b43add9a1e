// Stand-in for DOTween's static entry: creates tweens and sequences and advances them each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static partial class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenDriver driver;

        // Advances every playing tween; the engine's frame loop calls it once a frame.
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            // This advances every playing top-level tween, whatever its update type. In DOTween,
            // ManualUpdate moves only tweens set to UpdateType.Manual.
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.sequenceParent != null) continue;
                if (t.target is Object o && o == null) { Kill(t); continue; }
                var step = t.isIndependentUpdate ? unscaledDeltaTime : deltaTime;
                t.Goto(t.position + step);
                if (t.complete && t.autoKill) Kill(t);
            }
        }

        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make<float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make<Vector2, VectorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make<Vector3, VectorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var last = startValue;
            var tween = Make<float, FloatOptions>(() => last, x => { last = x; setter(x); }, endValue, duration, (a, b, t) => a + (b - a) * t);
            tween.startValue = startValue;
            tween.hasFixedStart = true;
            return tween;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !Matches(t, targetOrId)) continue;
                t.Kill(complete);
                killed++;
            }
            return killed;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in tweens)
                if (t.active && !t.complete && Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.playing)) return true;
            return false;
        }

        internal static List<Tween> Targeting(object target)
        {
            return tweens.FindAll(t => t.active && Matches(t, target));
        }

        internal static TweenerCore<T, T, TOptions> Make<T, TOptions>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) where TOptions : struct
        {
            var tween = new TweenerCore<T, T, TOptions>
            {
                getter = getter,
                setter = setter,
                endValue = endValue,
                duration = duration,
                capture = x => x,
                lerp = lerp,
            };
            return Register(tween);
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            if (driver == null)
            {
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenDriver>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Adopt(Tween tween, Sequence parent)
        {
            tween.sequenceParent = parent;
            tween.playing = true;
            tweens.Remove(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        static bool Matches(Tween t, object targetOrId)
        {
            return ReferenceEquals(t, targetOrId) || Equals(t.target, targetOrId) || (t.id != null && Equals(t.id, targetOrId));
        }
    }

    // Hidden behaviour that the engine's frame loop updates; it advances the tweens by the frame's time.
    internal sealed class DOTweenDriver : MonoBehaviour
    {
        void Update()
        {
            DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
