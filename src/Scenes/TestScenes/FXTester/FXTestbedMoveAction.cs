/*
 * Moves theObject onto target, instantly or with a DOTween move over duration seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FXTester
{
    public class FXTestbedMoveAction : MonoBehaviour {
        public Transform theObject;
        public Transform target;
        public float duration;

        public UnityEvent targetReached;

        public void Execute()
        {
            if (duration == 0)
            {
                theObject.position = target.position;
            }
            else
            {
                // target.position is read once here, so a target that moves later is not followed.
                // targetReached fires only on this tweened path.
                theObject.transform.DOMove(target.position, duration).OnComplete(() =>
                {
                    targetReached.Invoke();
                });
            }            
        }
    }
}
