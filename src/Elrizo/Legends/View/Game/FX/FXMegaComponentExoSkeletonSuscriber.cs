/*
 * While enabled, forwards every animation event from the assigned ExoSkeleton animator to the
 * effect group, so animation event names create and remove its effects.
 */
using Elrizo.ExoSkeleton;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    public class FXMegaComponentExoSkeletonSuscriber : MonoBehaviour
    {
        public ExoSkeletonAnimator animator;
        public FXMegaComponent megaComponent;

        public void OnEnable()
        {
            animator.animationEvent += megaComponent.HandleEvent;
        }

        public void OnDisable()
        {
            animator.animationEvent -= megaComponent.HandleEvent;
        }
    }
}
