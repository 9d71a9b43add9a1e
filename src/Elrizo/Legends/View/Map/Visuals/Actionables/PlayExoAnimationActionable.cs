/*
 * Plays the configured animation on an ExoSkeletonAnimator, looped or once according to _looped;
 * Execute and ExecuteInstant make the identical call.
 */
using Elrizo.ExoSkeleton;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public class PlayExoAnimationActionable : Actionable
    {
        [SerializeField] private ExoSkeletonAnimator _animator;
        [SerializeField] private string _animationId;
        [SerializeField] private bool _looped;
        
        public override void Execute()
        {
            _animator.Play(_animationId, _looped);
        }

        public override void ExecuteInstant()
        {
            _animator.Play(_animationId, _looped);
        }
    }
}
