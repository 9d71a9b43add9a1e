using UnityEngine;

namespace Elrizo.Legends.Touch
{
    /// <summary>
    /// Base for components that receive the touches a TouchBehaviour on the same object detects.
    /// </summary>
    public abstract class DelegatedTouchBehaviour : MonoBehaviour, DelegatedTouch
    {
        public abstract bool ShouldEvaluateTouch();

        /// <summary>
        /// True claims the touch, so its end is reported here.
        /// </summary>
        public abstract bool BeginTouch(IronTouch touch);

        public abstract void EndTouch(IronTouch touch);

        public abstract void EndTouchOutsideBounds(IronTouch touch);

        public abstract void EndTouchCanceled(IronTouch touch);

        public abstract bool SwallowTouches();
    }
}
