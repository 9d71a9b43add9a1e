/*
 * Drives AnimationControllers found under this object from a list of named actions. Awake caches
 * the controllers, and Start relies on that list, because Awake runs first on the same object.
 * Start preloads animation ids on the exo-skeleton controllers. PlayAnimation restarts one
 * controller and aims it at an action's target or at a named attach point on that target.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

namespace Scenes.TestScenes.FXTester
{
    public class FXTestbedAnimatorControllerHandler : MonoBehaviour
    {
        /// <summary>
        /// One playable entry. animationId is matched both against actionName and against the name
        /// of a controller's GameObject.
        /// </summary>
        [System.Serializable]
        public class FXTestbedAnimatorControllerHandlerActions
        {
            public string animationId;
            public GameObject target;
            public string attach;
        }

        private List<AnimationController> animationControllers;

        public List<FXTestbedAnimatorControllerHandlerActions> actions;
        
        private void Awake()
        {
            animationControllers = GetComponentsInChildren<AnimationController>().ToList();
        }

        private void Start()
        {
            foreach (var animationController in animationControllers)
            {
                if (animationController is ExoSkeletonUnitAnimationController)
                {
                    ((ExoSkeletonUnitAnimationController) animationController).PreloadAnimationIds();
                }
            }
        }

        public void PlayAnimation(string actionName)
        {
            // actionName must match an action's animationId and the name of a controller.
            // Otherwise FirstOrDefault yields null and the next dereference throws.
            FXTestbedAnimatorControllerHandlerActions action = actions.FirstOrDefault(handlerActions => handlerActions.animationId == actionName);
            AnimationController animationController = animationControllers.FirstOrDefault(controller => controller.name == action.animationId);
            AttachPointContainer targetAttachPointContainer = action.target.GetComponentInChildren<AttachPointContainer>();
            // The assignment to Vector2 drops z. The attach-point branch likewise drops the z of
            // its sum.
            Vector2 targetPosition = action.target.transform.position;
            if (targetAttachPointContainer != null && !string.IsNullOrWhiteSpace(action.attach))
            {
                Vector3 cachedAttachPointPosition = targetAttachPointContainer.GetRelativeAttachPoint(action.attach);
                targetPosition = targetAttachPointContainer.ReferenceTransform.position.WithZ(0) + cachedAttachPointPosition;
            }
            // Stopping first makes a repeated call restart the animation rather than stack on the
            // running one.
            animationController.StopAnimation();
            animationController.StartAnimation(new AnimationExtraData()
            {
                targetPosition = targetPosition
            });

        }

    }
}
