/*
 * Plays an optional one-shot transition animation on an ExoSkeletonAnimator, then settles into a
 * state that is either a looping animation or a fixed frame of it. Execute subscribes
 * TransitionFinished to the animator's finish event. The next finished animation unsubscribes it,
 * raises _startStateEventFromTransition and calls StartState. ExecuteInstant skips the transition
 * and both of its events.
 */
using Elrizo.ExoSkeleton;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public class ExoWithTransitionActionable : Actionable
    {
        [SerializeField] private ExoSkeletonAnimator _exoAnimator;
        [SerializeField] private string _transitionAnimation;
        [SerializeField] private string _stateAnimation;
        [SerializeField] private int _stateStaticFrame;
        [SerializeField] private bool _usesStaticFrame;
        [SerializeField] private UnityEvent _startTransitionEvent;
        [SerializeField] private UnityEvent _startStateEventFromTransition;
        [SerializeField] private UnityEvent _startStateEvent;

        public override void Execute()
        {
            _exoAnimator.animationFinishedEvent += TransitionFinished; 
            
            // With no transition name the handler runs at once and removes the subscription just
            // added. In that case _startStateEventFromTransition is raised but
            // _startTransitionEvent is not.
            if (string.IsNullOrWhiteSpace(_transitionAnimation))
            {
                TransitionFinished(null, 0);
                return;
            }
            
            _exoAnimator.Play(_transitionAnimation, false);
            _startTransitionEvent.Invoke();
        }

        private void TransitionFinished(string animationName, int animationId)
        {
            _exoAnimator.animationFinishedEvent -= TransitionFinished;
            _startStateEventFromTransition.Invoke();
            StartState();
        }

        public void StartState()
        {
            // The animator is stopped before the frame is set, so the state is a still pose
            // instead of playback.
            if (_usesStaticFrame)
            {
                _exoAnimator.Stop();
                _exoAnimator.data.SetAnimFrame(_stateAnimation, _stateStaticFrame);
            }
            else
            {
                _exoAnimator.Play(_stateAnimation, true);
            }
        }
        
        public override void ExecuteInstant()
        {
            StartState();
        }
    }
}
