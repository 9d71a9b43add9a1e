/*
 * Plays animations from an ExoSkeletonData asset by pushing one frame's pose at a time into that
 * data component. Play picks an animation by name or index, can jump in by a fraction of its
 * duration, poses that frame and raises its events; Update then advances by Unity's frame delta. A
 * frame's time field acts as its length: elapsed time in the frame is compared with it, and any
 * excess carries into the next frame. At the end the animation either wraps to frame 0 or, when
 * not looping, stops on the last frame and raises the finished event.
 */
using System;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    public class ExoSkeleton {
    }

    public class ExoSkeletonAnimator : MonoBehaviour {
        public delegate void AnimationEventHandler(string eventId);
        public delegate void AnimationFinishedHandler(string animationName, int animationId);

        public ExoSkeletonData data;

        private float time = 0;
        /// <summary>
        /// Seconds spent in the current frame; leftover time carries over when frames advance.
        /// </summary>
        private float currentFrameTime = 0;
        private int animationID;
        private bool looping;
        private bool playing;
        private Animation currentAnimation;
        private int currentFrameIndex;
        [AnimationSelectorProperty]
        public int animationToUse;
        private int iteration;
        public bool autoPlay = true;

        public event AnimationEventHandler animationEvent;
        public event AnimationFinishedHandler animationFinishedEvent;

        /// <summary>
        /// Runs only when autoPlay is set, nothing is playing yet (so a Play call made before Start
        /// wins) and an asset is assigned. An out-of-range animationToUse is logged against this
        /// object and then thrown.
        /// </summary>
        private void Start() {
            if (autoPlay && !playing && data.asset != null) {
                if (animationToUse < 0 || animationToUse >= data.asset.animations.Length) {
                    var msg = $"Trying to use an animation that does not exist: object: {gameObject.name}, asset: {data.asset}, index: {animationToUse}";
                    Debug.LogError(msg, gameObject);
                    throw new Exception(msg);
                }
                
                Play(data.asset.animations[animationToUse].name, true);
            }
        }

        public void Play(string animationName, bool looping = false) {
            Play(animationName, looping, 0);
        }

        public int FindAnimationIndex(string animationName) {
            return data.FindAnimationIndex(animationName);
        }

        /// <summary>
        /// Throws when no animation has this name, because the index lookup returns -1.
        /// </summary>
        public void Play(string animationName, bool looping, float startTime) {
            int id = FindAnimationIndex(animationName);
            if (id == -1) {
                throw new Exception("Could not find animation " + animationName + "in " + data.asset);
            }
            Play(id, looping, startTime);
        }

        /// <summary>
        /// animationId must be a valid index into data.asset.animations.
        /// </summary>
        public void Play(int animationId, bool looping = false, float startTime = 0) {
            playing = true;
            this.looping = looping;
            animationID = animationId;
            currentAnimation = data.asset.animations[animationID];

            time = 0f;
            currentFrameTime = 0f;
            currentFrameIndex = 0;

            // startTime is a fraction of the duration. Example: duration 1, frames of time 0.25,
            // startTime 0.6: 0.6 becomes 0.35 at frame 1, then 0.1 at frame 2, where the loop
            // stops 0.1 into frame 2.
            currentFrameTime = startTime * currentAnimation.duration;
            if (startTime > 0) {
                var frame = currentAnimation.frames[currentFrameIndex];
                while (frame.time < currentFrameTime) {
                    currentFrameTime -= frame.time;
                    currentFrameIndex++;
                    if (currentFrameIndex == currentAnimation.frames.Length) {
                        if (this.looping) {
                            currentFrameIndex = 0;
                        } else {
                            // Past the end without looping: stay on the last frame and stop; the
                            // finished event is raised below, after posing.
                            currentFrameIndex--;
                            playing = false;
                            currentFrameTime = 0;
                            break;
                        }
                    }
                    frame = currentAnimation.frames[currentFrameIndex];
                }
            }

            // Only the frame landed on is posed and raises its events; frames skipped over by
            // startTime raise none.
            SetFrame();
            var events = currentAnimation.frames[currentFrameIndex].events;
            if (animationEvent != null && events != null) {
                foreach (var eventId in events) {
                    animationEvent(eventId);
                }
            }
            if (!playing) {
                if (animationFinishedEvent != null) {
                    animationFinishedEvent(AnimationName, this.AnimationId);
                }
            }
        }

        public void Stop() {
            playing = false;
        }

        /// <summary>
        /// One long delta can cross several frame boundaries. Each frame crossed is posed and
        /// raises its events, in order.
        /// </summary>
        public void Update() {
            ++iteration;

            if (!playing) {
                return;
            }
            var frameInterval = Time.deltaTime;

            time += frameInterval;
            currentFrameTime += frameInterval;
            
            var frame = currentAnimation.frames[currentFrameIndex];
            while (frame.time < currentFrameTime) {
                currentFrameTime -= frame.time;

                currentFrameIndex++;
                if (currentFrameIndex == currentAnimation.frames.Length) {
                    if (looping) {
                        currentFrameIndex = 0;
                    } else {
                        // A non-looping end returns without posing again, so the last frame stays
                        // as it was posed when it was entered.
                        currentFrameIndex--;
                        playing = false;
                        currentFrameTime = 0;

                        if (animationFinishedEvent != null) {
                            animationFinishedEvent(AnimationName, this.AnimationId);
                        }

                        return;
                    }
                }

                frame = currentAnimation.frames[currentFrameIndex];

                SetFrame();

                if (frame.events != null && animationEvent != null) {
                    foreach (var eventId in frame.events) {
                        animationEvent(eventId);
                    }
                }
            }
        }
        /// <summary>
        /// Hands the current frame's arrays and lists to the data component, which stores them as
        /// its pose.
        /// </summary>
        public void SetFrame() {
            var currentFrame = currentAnimation.frames[currentFrameIndex];
            data.SetPose(currentFrame.renderOrder, currentFrame.matrices, currentFrame.attachPoints, currentFrame.alphas);
        }
        public bool IsPlaying { get { return this.playing; } }
        public int AnimationId { get { return this.animationID; } }
        public string AnimationName { get { return this.currentAnimation.name; } }

        /// <summary>
        /// Editor menu action that restarts the selected animation from its beginning, looping.
        /// </summary>
        [ContextMenu("UpdateAnimation")]
        private void UpdateAnimationMenu() {
            Play(data.asset.animations[this.animationToUse].name, true);
        }

        /// <summary>
        /// Divides the index by the frame count, so the last frame reports less than 1: with four
        /// frames it gives 0.75.
        /// </summary>
        public float GetProgress() {
            return (float) currentFrameIndex / (float) currentAnimation.frames.Length;
        }
    }
}
