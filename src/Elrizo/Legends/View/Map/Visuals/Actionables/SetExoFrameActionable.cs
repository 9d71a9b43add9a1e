/*
 * Poses an exoskeleton on one frame of a named animation, and Execute and ExecuteInstant do
 * exactly the same.
 */
using Elrizo.ExoSkeleton;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public class SetExoFrameActionable : Actionable
    {
        [SerializeField] private ExoSkeletonData _exoskeletonData;
        [SerializeField] private ExoSkeletonAnimator _exoSkeletonAnimator;
        [SerializeField] private string _animationId;
        [SerializeField] private int _frame;
        
        public override void Execute()
        {
            // The animator is optional. When one is assigned it is stopped before the frame is
            // written to the data; when it is null, that step is skipped.
            if (_exoSkeletonAnimator != null)
                _exoSkeletonAnimator.Stop();
            _exoskeletonData.SetAnimFrame(_animationId, _frame);
        }

        public override void ExecuteInstant()
        {
            if (_exoSkeletonAnimator != null)
                _exoSkeletonAnimator.Stop();
            _exoskeletonData.SetAnimFrame(_animationId, _frame);
        }
    }
}
