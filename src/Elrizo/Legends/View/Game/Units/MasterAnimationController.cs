/*
 * Routes animation requests for a unit to the AnimationController components on its GameObject,
 * keyed by their name field. Each name maps to a priority-sorted override list seeded with the
 * controller itself at priority -1. PlayAnimation plays the controller named by the list's last
 * entry, stopping the previously active controller first. Animation events go to whichever
 * controller was started last, and OverrideAnimation and RemoveOverrideAnimation add and drop list
 * entries by overrideId.
 */
using Elrizo.Legends.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    /// <summary>
    /// One entry in a base animation's override list: the controller name to play instead, an id
    /// for removal, and a priority for ordering.
    /// </summary>
    public class AnimationOverride
    {
        public string animationName;
        public string overrideId;
        public int priority;
    }

    public class MasterAnimationController : MonoBehaviour
    {
        [HideInInspector] public AnimationController activeAnimationController;
        /// <summary>
        /// Per base name, entries sorted by ascending priority; the last entry is the one played.
        /// </summary>
        private Dictionary<string, List<AnimationOverride>> animationOverrides = new Dictionary<string, List<AnimationOverride>>();
        private Dictionary<string, AnimationController> animationControllers = new Dictionary<string, AnimationController>();

        private void Awake()
        {
            // Only components on this same GameObject are registered. A repeated name keeps the
            // last controller found and resets that name's list to one default entry.
            var animationControllers = GetComponents<AnimationController>();
            foreach (var animationController in animationControllers)
            {
                if (!string.IsNullOrEmpty(animationController.name))
                {
                    this.animationControllers[animationController.name] = animationController;
                    this.animationOverrides[animationController.name] = new List<AnimationOverride>();
                    // The default entry has a null overrideId and priority -1, so any override
                    // with priority 0 or more sorts after it and takes over.
                    this.animationOverrides[animationController.name].Add(new AnimationOverride{ animationName = animationController.name, priority = -1 });
                }
            }
        }

        public void PlayAnimation(string animation, AnimationExtraData? extraData)
        {
            // Null only for names never registered nor overridden; an override may still point to
            // an unregistered controller, which is logged below.
            var anim = GetActiveOverride(animation);
            if(anim == null)
            {
                UnityEngine.Debug.LogErrorFormat("Animation {0} doesn't exist - GameObject {1}", animation, gameObject);
                return;
            }
            PlayAnimationInternal(anim.animationName, extraData);
        }

        public AnimationOverride GetActiveOverride(string animation)
        {
            var array = animationOverrides.GetValueOrDefault(animation);
            if(array == null)
            {
                return null;
            }
            // Takes the highest priority. Indexing Count - 1 throws if every entry of a list
            // created by OverrideAnimation has been removed.
            return array[array.Count - 1];
        }
        
        private void PlayAnimationInternal(string animation, AnimationExtraData? extraData)
        {
            if (animationControllers.ContainsKey(animation))
            {
                var animationController = animationControllers[animation];
                // The previous controller is stopped unless it is the same looping controller.
                // Replaying a looping animation keeps it running, while a non-looping one is
                // stopped and then restarted.
                if (activeAnimationController != null && (activeAnimationController != animationController || !animationController.looping))
                {
                    activeAnimationController.StopAnimation();
                }

                activeAnimationController = animationController;
                animationController.StartAnimation(extraData);
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("Could not find animation: {0} in unit: {1}", animation, "TODO");
            }
        }

        public void HandleAnimationEvent(string eventId)
        {
            if (activeAnimationController != null)
            {
                activeAnimationController.HandleAnimationEvent(eventId);
            }
        }

        public AnimationController GetAnimationController(string name)
        {
            AnimationController animController;
            if (animationControllers.TryGetValue(name, out animController))
            {
                return animController;
            }
            Debug.LogFormat("GetAnimationController({0}) not found", name);
            return null;
        }

        public EvaluateCurve GetAnimationCurve(string animationClip)
        {
            var animationController = GetAnimationController(animationClip);
            if (animationController != null)
            {
                return animationController.GetAnimationCurve();
            }
            return null;
        }

        public bool HasAnimation(string animation)
        {
            return animationControllers.ContainsKey(animation);
        }

        public bool CanPlayAnimation(string animation)
        {
            AnimationController controller;
            // False for unregistered names as well as for controllers that report they cannot
            // play.
            return animationControllers.TryGetValue(animation, out controller) && controller.CanPlay;
        }

        public void OverrideAnimation(string baseAnimationName, string animationName, string overrideId, int priority)
        {
            var anim = new AnimationOverride();
            anim.animationName = animationName;
            anim.overrideId = overrideId;
            anim.priority = priority;
            var list = animationOverrides.GetValueOrDefault(baseAnimationName);
            if(list == null)
            {
                list = new List<AnimationOverride>();
                animationOverrides.Add(baseAnimationName, list);
            }
            list.Add(anim);
            // Example: after adding Rage at priority 2 and Stunned at 5, the list reads base -1,
            // Rage 2, Stunned 5, so Stunned plays. List.Sort is not stable, so entries with equal
            // priority may end up in any order.
            list.Sort((x, y) => x.priority.CompareTo(y.priority));
        }

        public void RemoveOverrideAnimation(string baseAnimationName, string overrideId)
        {
            // The dictionary indexer throws for a base name never registered nor overridden. Only
            // the first entry with a matching id is removed, and a null overrideId throws on
            // Equals, so the default entry cannot be removed.
            int index = animationOverrides[baseAnimationName].FindIndex(obj => overrideId.Equals(obj.overrideId));
            if (index >= 0)
            {
                animationOverrides[baseAnimationName].RemoveAt(index);
            }
        }
        
        public List<string> GetAnimationNames()
        {
            // Returns a new list, so callers can change it without affecting the registry.
            return animationControllers.Keys.ToList();
        }
    }
}
