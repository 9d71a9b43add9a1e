using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    /// <summary>
    /// Plays the start, idle and hide states of a node banner's animator. The start and hide calls
    /// return how long their animation lasts, so callers can chain the next step after it.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class BannerAnimStates : MonoBehaviour
    {
        public string startState = "Start";
        public float startLength = 0.5f;
        public string idleState = "Idle";
        public string hideState = "Hide";
        public float hideLength = 0.3f;

        private Animator animator;

        /// <summary>
        /// Fetched on first use, since a banner that was never active has not run Awake.
        /// </summary>
        private Animator Animator
        {
            get
            {
                if (animator == null)
                    animator = GetComponent<Animator>();
                return animator;
            }
        }

        public float PlayStartAnim()
        {
            Animator.Play(startState, 0, 0f);
            return startLength;
        }

        public void PlayIdleAnim()
        {
            Animator.Play(idleState, 0, 0f);
        }

        public float PlayHideAnim()
        {
            Animator.Play(hideState, 0, 0f);
            return hideLength;
        }
    }
}
