// Stand-in for DOTween's tweens: timing (delay, loops, easing), callbacks and the value tweener.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public object target;
        public object id;

        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool playing = true;
        internal bool complete;
        internal bool started;
        internal float position;
        internal Sequence sequenceParent;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal float FiniteLength => delay + duration * Math.Max(1, loops);

        // Moves the tween to the given time (its delay included) and applies the value there.
        internal void Goto(float time, bool withCallbacks = true)
        {
            position = time;
            if (time < delay) return;
            if (!started)
            {
                started = true;
                Startup();
                if (withCallbacks) onStart?.Invoke();
            }
            var local = time - delay;
            float t = 1f;
            if (duration > 0f)
            {
                var loop = (int)Math.Floor(local / duration);
                var frac = local - loop * duration;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; frac = duration; }
                t = Math.Min(1f, frac / duration);
                if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            }
            Apply(EaseCurves.Evaluate(ease, t));
            if (withCallbacks) onUpdate?.Invoke();
            if (time >= FullDuration && !complete)
            {
                complete = true;
                playing = false;
                if (withCallbacks) onComplete?.Invoke();
            }
        }

        // Puts the values back where they were when the tween started.
        internal virtual void Rewind()
        {
            if (started) Apply(EaseCurves.Evaluate(ease, 0f));
            position = 0f;
            complete = false;
        }

        internal abstract void Startup();

        internal abstract void Apply(float easedTime);
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeEndValue(object newEndValue, bool snapStartValue);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue;
        public T2 endValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        internal Func<T1, T2> capture;
        internal Func<T2, T2, float, T1> lerp;
        internal bool hasFixedStart;

        internal override void Startup()
        {
            if (!hasFixedStart) startValue = capture(getter());
        }

        internal override void Apply(float easedTime)
        {
            setter(lerp(startValue, endValue, easedTime));
        }

        public override Tweener ChangeEndValue(object newEndValue, bool snapStartValue)
        {
            endValue = newEndValue is T2 v ? v : (T2)Convert.ChangeType(newEndValue, typeof(T2));
            // Without snapStartValue the playhead stays where it was. DOTween's ChangeEndValue
            // rewinds the tween in both cases.
            if (snapStartValue)
            {
                startValue = capture(getter());
                started = true;
                complete = false;
                position = delay;
            }
            return this;
        }
    }
}
