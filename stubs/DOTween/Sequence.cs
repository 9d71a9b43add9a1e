// Stand-in for DOTween's Sequence: tweens and intervals laid on one timeline and played as one tween.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastAppendAt;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(float at, Tween tween, bool isJoin)
        {
            DOTween.Adopt(tween, this);
            items.Add(new Item { at = at, tween = tween });
            if (!isJoin) lastAppendAt = at;
            duration = Math.Max(duration, at + tween.FiniteLength);
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            items.Add(new Item { at = at, callback = callback });
        }

        internal float End => duration;

        internal float LastAppendAt => lastAppendAt;

        internal void Prepend(float interval)
        {
            foreach (var item in items) item.at += interval;
            lastAppendAt += interval;
            duration += interval;
        }

        internal override void Startup() { }

        internal override void Apply(float easedTime)
        {
            var time = easedTime * duration;
            foreach (var item in items.ToArray())
            {
                if (time < item.at) continue;
                if (item.tween != null)
                {
                    // A nested tween that has completed is never moved again, so in a Yoyo loop it
                    // stays at its end value while the sequence runs backwards, unlike DOTween,
                    // which plays it back. A callback fires once and fires again only after
                    // Rewind.
                    if (!item.tween.complete && item.tween.active)
                        item.tween.Goto(Math.Min(time - item.at, item.tween.FiniteLength));
                }
                else if (!item.fired)
                {
                    item.fired = true;
                    item.callback?.Invoke();
                }
            }
        }

        internal override void Rewind()
        {
            for (var i = items.Count - 1; i >= 0; i--)
            {
                items[i].fired = false;
                items[i].tween?.Rewind();
            }
            position = 0f;
            complete = false;
        }

        internal void KillChildren()
        {
            foreach (var item in items)
                if (item.tween != null) item.tween.active = false;
        }
    }
}
