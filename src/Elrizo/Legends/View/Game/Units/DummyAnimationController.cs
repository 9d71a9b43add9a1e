/*
 * Stands in for a real animation by counting frame time up to a configured duration. When a
 * non-looping run passes that duration, playback stops and the optional end event is forwarded to
 * the UnitViewComponent on the same GameObject. It has no movement curve.
 */
using Elrizo.Legends.Utils;
using System;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    public class DummyAnimationController : AnimationController
    {
        private bool playing = false;
        public string endEvent;
        public float duration;
        private float timeCounter;

        private UnitViewComponent unitView;
        public override bool CanPlay => true;

        public override void StartAnimation(AnimationExtraData? extraData)
        {
            playing = true;
            timeCounter = 0;
        }

        public override void StopAnimation()
        {
            playing = false;
        }

        public override bool IsPlaying => playing;

        public override EvaluateCurve GetAnimationCurve()
        {
            throw new NotSupportedException();
        }

        public override float GetDuration()
        {
            return this.duration;
        }
        public void Awake()
        {
            // Looked up on this GameObject only; the endEvent dispatch in Update relies on it
            // being found here.
            unitView = GetComponent<UnitViewComponent>();
        }

        private void Update()
        {
            if (!playing)
            {
                return;
            }
            timeCounter += Time.deltaTime;
            // The comparison is strict, so a duration of 0 ends the run on the first frame with a
            // positive deltaTime.
            if (timeCounter > duration)
            {
                if (looping)
                {
                    // A loop restarts at minus duration, not zero. With a duration of 1 the
                    // counter climbs from -1 past 1, so each repeat after the first lasts about
                    // two seconds.
                    timeCounter = -duration;
                }
                else
                {
                    StopAnimation();
                    if (!string.IsNullOrEmpty(endEvent))
                    {
                        unitView.HandleAnimationEvent(endEvent);
                    }
                }
            }
        }
    }
}
