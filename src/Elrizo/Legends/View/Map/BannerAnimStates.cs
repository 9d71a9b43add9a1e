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

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public float PlayStartAnim()
        {
            animator.Play(startState, 0, 0f);
            return startLength;
        }

        public void PlayIdleAnim()
        {
            animator.Play(idleState, 0, 0f);
        }

        public float PlayHideAnim()
        {
            animator.Play(hideState, 0, 0f);
            return hideLength;
        }
    }
}
