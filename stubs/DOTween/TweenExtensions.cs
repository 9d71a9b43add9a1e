// Stand-in for DOTween's control and settings extensions: play, pause, kill, complete, ease, delay, loops, callbacks, sequence building.
using System;
using System.Collections;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Complete();
            t.active = false;
            t.playing = false;
            (t as Sequence)?.KillChildren();
            DOTween.Remove(t);
        }

        public static void Complete(this Tween t)
        {
            Complete(t, true);
        }

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null || !t.active || t.complete || t.loops < 0) return;
            t.Goto(t.FullDuration, withCallbacks);
            if (t.autoKill) t.Kill();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.complete) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.playing = false;
            return t;
        }

        public static void Restart(this Tween t)
        {
            if (t == null || !t.active) return;
            t.Rewind();
            t.playing = true;
        }

        public static void Rewind(this Tween t)
        {
            // The playing flag is left as it was. DOTween's Rewind also pauses the tween.
            if (t != null && t.active) t.Rewind();
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing && !t.complete;
        }

        public static bool IsComplete(this Tween t)
        {
            // This gives true for a tween that completed and was then killed, as autoKill does
            // after completion. DOTween gives false for any tween that is no longer active.
            return t != null && t.complete;
        }

        // Used as `yield return tween.WaitForCompletion()`: a nested coroutine that ends once the tween is done or killed.
        public static IEnumerator WaitForCompletion(this Tween t)
        {
            while (t != null && t.active && !t.complete) yield return null;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.End, t, false);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(s.End, callback);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(s.LastAppendAt, t, true);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t, true);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            s.Prepend(interval);
            return s;
        }
    }
}
