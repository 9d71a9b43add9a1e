/*
 * Forwards each touch phase to an inspector-assigned UnityEvent: begin, end, end outside the
 * bounds and cancel. It always asks to be evaluated, always accepts the touch at begin and always
 * swallows touches, so it claims every touch that reaches it.
 */
using UnityEngine.Events;

namespace Elrizo.Legends.Touch
{
    public class DelegatedTouchBehaviourUnityEvent : DelegatedTouchBehaviour
    {
        public UnityEvent begin;
        public UnityEvent end;
        public UnityEvent endOutside;
        public UnityEvent endTouchCanceled;

        public override bool ShouldEvaluateTouch()
        {
            return true;
        }

        public override bool BeginTouch(IronTouch touch)
        {
            begin.Invoke();
            return true;
        }

        public override void EndTouch(IronTouch touch)
        {
            end.Invoke();
        }

        public override void EndTouchOutsideBounds(IronTouch touch)
        {
            endOutside.Invoke();
        }

        public override void EndTouchCanceled(IronTouch touch)
        {
            endTouchCanceled.Invoke();
        }

        public override bool SwallowTouches()
        {
            return true;
        }
    }
}
