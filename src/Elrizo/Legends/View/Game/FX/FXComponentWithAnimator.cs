/*
 * Effect driven by an Animator with states named "in" and "out". Starting plays "in". Stopping
 * plays "out" if layer 0 has it, otherwise it finishes and destroys the object at once.
 */
using Elrizo.Legends.View.Game.Order;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    public class FXComponentWithAnimator : FXComponent
    {
        private Animator animator;
        private int inAnimation;
        private int outAnimation;

        public override void Awake()
        {
            base.Awake();
            
            animator = GetComponent<Animator> ();
            // The hashes are computed once so that Play and HasState skip string lookups.
            inAnimation = Animator.StringToHash ("in");
            outAnimation = Animator.StringToHash ("out");
        }
        
        public override void StartFX(FXConfig config)
        {
            this.config = config;
            animator.Play (inAnimation);
        }

        public override void StopFX()
        {
            // Only layer 0 is checked for the out state.
            if (!animator.HasState (0, outAnimation))
            {
                Finished ();
            }
            else
            {
                animator.Play (outAnimation);
            }
        }
    }
}
