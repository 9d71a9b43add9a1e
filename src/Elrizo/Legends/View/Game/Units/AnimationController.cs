/*
 * Base for components that each play one named animation on a unit. Subclasses supply a movement
 * curve, a duration and a playing state, and may override the start, stop, event and config hooks,
 * which do nothing here.
 */
using Elrizo.Legends.Utils;
using Elrizo.ExoSkeleton;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    public abstract class AnimationController : MonoBehaviour
    {
        /// <summary>
        /// Hides the inherited Object.name. MasterAnimationController keys controllers by this
        /// field and skips controllers whose value is empty.
        /// </summary>
        public string name;
        public bool looping;

        public abstract EvaluateCurve GetAnimationCurve();

        public virtual bool CanPlay => true;
        public virtual void StartAnimation(AnimationExtraData? extraData = null)
        {
        }

        public virtual void StopAnimation()
        {
        }

        public abstract bool IsPlaying { get; }

        public abstract float GetDuration();

        public virtual void HandleAnimationEvent(string eventName)
        {
        }

        public virtual void CheckValidConfig()
        {
        }
    }
}
