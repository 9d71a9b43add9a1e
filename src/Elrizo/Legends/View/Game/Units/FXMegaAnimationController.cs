/*
 * Treats a timed FX effect as an animation. Starting fires the FXMegaComponent event once and
 * begins a timer that forwards configured events to the unit view as their times pass. An event
 * flagged endAnimation stops playback. The reported duration is a fixed configured value, and no
 * curve is available.
 */
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Elrizo.Legends.View.Game.Units.FXMegaAnimationController;

namespace Elrizo.Legends.View.Game.Units
{
    public class FXMegaAnimationController : AnimationController
    {
        public FXMegaComponent fxMega;
        public string eventName;
        [Serializable]
        public class FXMegaAnimationControllerEventStruct
        {
            public float time;
            public string eventName;
            public bool endAnimation;
            /// <summary>
            /// Runtime-only flag, not serialized, and reset on every start so each play dispatches
            /// each event once.
            /// </summary>
            [NonSerialized]
            public bool dispatched;
        }
        public List<FXMegaAnimationControllerEventStruct> events;
        public float fakeDuration;
        public UnitViewComponent unitView;
        private bool playing;
        private float timePlaying;
        private int lastEventChecked;
        private void Update()
        {
            if (!playing)
            {
                return;
            }
            timePlaying += Time.deltaTime;
            // Entries before the last dispatched index are not revisited. With times 0.5 then 0.2,
            // the second fires at 0.2 and moves lastEventChecked to 1, so the first never fires;
            // events must be listed in ascending time.
            for (int i = lastEventChecked; i < events.Count; ++i)
            {
                var animEvent = events[i];
                // Time must strictly exceed the event time, so an event at 0 fires on the first
                // frame with a positive deltaTime.
                if (!animEvent.dispatched && timePlaying > animEvent.time)
                {
                    unitView.HandleAnimationEvent(animEvent.eventName);
                    animEvent.dispatched = true;
                    lastEventChecked = i;
                    if (animEvent.endAnimation)
                    {
                        // The loop does not break here, so later events already due still fire
                        // during this frame.
                        StopAnimation();
                    }
                }
            }
        }

        public override bool CanPlay => true;

        public override void StartAnimation(AnimationExtraData? extraData)
        {
            // A start while already playing is ignored; neither the timer nor the dispatched flags
            // restart.
            if (!playing)
            {
                for (int i = 0; i < events.Count; i++) { events[i].dispatched = false; }
                timePlaying = 0;
                lastEventChecked = 0;
                if (fxMega != null)
                {
                    fxMega.HandleEvent(eventName);
                }
                playing = true;
            }
        }

        public override void StopAnimation()
        {
            base.StopAnimation();
            playing = false;
        }

        public override bool IsPlaying => playing;

        public override EvaluateCurve GetAnimationCurve()
        {
            throw new Exception("NotImplemented");
        }

        public override float GetDuration()
        {
            // Independent of the event times; callers see only this configured value.
            return fakeDuration;
        }
    }
}
