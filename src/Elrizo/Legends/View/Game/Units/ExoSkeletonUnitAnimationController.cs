/*
 * Plays one sequence of an ExoSkeletonAnimator for a unit, optionally replacing it with an angled
 * variant chosen from the direction to a target. Awake resolves sequence names to animator indices
 * when animator data is present. StartAnimation resets to the base index, may switch to an angled
 * index, checks CanPlay and asks the animator to play. IsPlaying, GetDuration and
 * GetAnimationCurve then all read that same current index. CheckValidConfig logs every configured
 * sequence name the animator cannot resolve.
 */
using Elrizo.Legends.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    public class ExoSkeletonUnitAnimationController : AnimationController
    {
        public string sequenceName;
        public ExoSkeletonAnimator animator;
        private UnitViewComponent unitView;
        public bool randomStart;

        public AngledAnimation[] angledAnimations;
        public Vector2 angleSourceOffset;

        /// <summary>
        /// Index currently in use, -1 when its sequence name did not resolve; CanPlay treats -1 as
        /// not playable.
        /// </summary>
        private int animationId;
        /// <summary>
        /// Index of sequenceName, kept so each start can drop an angled index left over from the
        /// previous play.
        /// </summary>
        private int baseAnimationId;

        void Awake()
        {
            unitView = GetComponentInParent<UnitViewComponent>();
            // Without animator data no lookup runs and both ids keep their default of 0, so
            // CanPlay still reports true.
            if (animator != null && animator.data != null && animator.data.asset != null)
            {
                PreloadAnimationIds();
            }
        }

        public void PreloadAnimationIds()
        {
            animationId = animator.FindAnimationIndex(sequenceName);
            baseAnimationId = animationId;
            for (int i = 0; i < angledAnimations.Length; i++)
            {
                var animation = angledAnimations[i];
                animation.animationId = animator.FindAnimationIndex(animation.sequenceName);
                // The element is written back so the resolved id is stored in the array even when
                // AngledAnimation is a value type.
                angledAnimations[i] = animation;
            }
        }

        private bool ValidateSequenceName(string sn)
        {
            // With nothing to check against, any name passes; otherwise a name passes only if the
            // data finds an index for it.
            if (animator == null || animator.data == null || animator.data.asset == null)
                return true;
            return animator.data.FindAnimationIndex(sn) != -1;
        }

        public override EvaluateCurve GetAnimationCurve()
        {
            // Uses the current index, so after an angled start this returns the angled sequence's
            // curve and duration.
            return new EvaluateCurve(GetDuration(), animator.data.asset.animations[animationId].moveCurve, animator);
        }

        public sealed override bool CanPlay => animationId != -1;

        public override void StartAnimation(AnimationExtraData? extraData)
        {
            // Returns without restarting when the animator is already playing any sequence, not
            // only this controller's.
            if (animator.IsPlaying)
            {
                return;
            }
            float startTime = 0;
            if (randomStart)
            {
                // A random value between 0 and 1, passed to the animator as the start time.
                startTime = UnityEngine.Random.Range(0f, 1f);
            }

            animationId = baseAnimationId;
            if (extraData != null)
            {
                // Prefers the unit model's position; without a unit view it falls back to the
                // transform, dropping z.
                var selfPos = unitView != null ? unitView.GetUnit().position : (Vector2) transform.position;
                var angle = Util.CalcAngle(extraData.Value.targetPosition.Value, angleSourceOffset + selfPos);
                // angledAnimations must be sorted by ascending endAngle, since the first one with
                // endAngle at or above the angle wins. When none matches, the base animationId
                // is used.
                if (angledAnimations.Length != 0)
                {
                    var selectedId = -1;
                    // With endAngle values of 90 and 180, an angle of 120 selects the second
                    // entry, while 200 matches none and keeps the base id.
                    foreach (var angledAnimation in angledAnimations)
                    {
                        if (angledAnimation.endAngle >= angle)
                        {
                            // An entry whose sequence failed to resolve carries -1 and is handled
                            // below like no match, so the base id stays.
                            selectedId = angledAnimation.animationId;
                            break;
                        }
                    }
                    if (selectedId != -1)
                    {
                        // The chosen angled id stays in place for this play, IsPlaying and
                        // GetDuration.
                        this.animationId = selectedId;
                    }
                }
            }
            if (!CanPlay)
            {
                // Reached when the chosen index is -1, either the base sequence or an angled one
                // that failed to resolve.
                throw new Exception(gameObject.name + " - Can't play animation " + name);
            }
            animator.Play(animationId, looping, startTime);
        }

        public override void StopAnimation()
        {
            animator.Stop();
        }

        public override void HandleAnimationEvent(string eventId)
        {
            // checking the list of names that are subject to trigger actions
            if (new List<string> { "SpecialAttack", "SpellCastA", "SpellCastB" }.Contains(this.name) && !Stage.instance.initiative.ActiveUnit.isAI)
            {
                if (eventId == "AbilityStart")
                {
                }
                
                if (eventId == "AbilityAction")
                {
                }

                if (eventId == "AbilityEnd")
                {
                }
            }
        }

        /// <summary>
        /// True only while the animator plays this controller's current index, so another sequence
        /// on a shared animator does not count.
        /// </summary>
        public override bool IsPlaying => animator.IsPlaying && animator.AnimationId == animationId;

        public override float GetDuration()
        {
            return animator.data.asset.animations[animationId].duration;
        }

        [ContextMenu("SetupDefaultAnimationController")]
        public void SetupDefaultAnimationController()
        {
            // Searches inactive children too; the attribute exposes this method in the inspector's
            // context menu.
            animator = GetComponentInChildren<ExoSkeletonAnimator>(true);
        }

        public override void CheckValidConfig()
        {
            // Error messages name the GameObject holding this component's UnitViewComponent, which
            // here is looked up on the same object only.
            var unitVc = GetComponent<UnitViewComponent>();
            if (animator.FindAnimationIndex(sequenceName) == -1)
            {
                Debug.LogErrorFormat("Could not find {0} for animation {1} in {2}", sequenceName, name,
                    unitVc.gameObject.name);
            }

            for (int i = 0; i < angledAnimations.Length; i++)
            {
                var anim = angledAnimations[i];
                if (animator.FindAnimationIndex(anim.sequenceName) == -1)
                {
                    Debug.LogErrorFormat("Could not find {0} for animation {1} in {2}", anim.sequenceName, name,
                        unitVc.gameObject.name);
                }
            }
        }
    }
}
