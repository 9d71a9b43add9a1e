/*
 * Groups effect actions that are driven by named events. Configure passes every action the attach
 * point container and optional sound config, and clears the finished flag. After that, each event
 * goes to every action until finishEvent arrives, and later events are ignored. Owners poll
 * HasFXRunning to see whether any spawned effect object still exists.
 */
using System;
using System.Collections.Generic;
using Elrizo.ExoSkeleton;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    public class FXMegaComponent : MonoBehaviour
    {
        public AttachPointContainer attachPointContainer;
        
        public List<FXMegaComponentAction> actions;

        public string finishEvent;
        
        [NonSerialized]
        public SoundConfig customSoundConfig;

        private bool finished;
        
        [NonSerialized]
        public List<string> tags;

        /// <summary>
        /// The list is created on first use; tags are not serialized and may repeat.
        /// </summary>
        public void AddTag(string tag)
        {
            if (tags == null)
            {
                tags = new List<string>();
            }
            
            tags.Add(tag);
        }

        public bool ContainsTag(string tag)
        {
            return tags != null && tags.Contains(tag);
        }

        public void Configure()
        {
            finished = false;
            foreach (var a in actions)
            {
                a.Configure(attachPointContainer, customSoundConfig);
            }
        }

        public void HandleEvent(string eventId)
        {
            if (finished)
            {
                return;
            }
            
            foreach (var action in actions)
            {
                action.HandleEvent(eventId);
            }

            // The finishing event still reaches every action before the flag is set, so whatever
            // it creates or removes takes effect.
            if (eventId == finishEvent)
            {
                finished = true;
            }
        }

        public bool IsFinished => finished;

        public bool HasFXRunning()
        {
            foreach (var a in actions)
            {
                // Unity's overloaded == treats destroyed objects as null, so this returns false
                // once every spawned effect has been destroyed.
                foreach (var fxComponent in a.fxInstances)
                {
                    if (fxComponent != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stops every action's effects but not their sounds, and blocks further events.
        /// </summary>
        public void ForceFinish()
        {
            foreach (var a in actions)
            {
                a.RemoveFX();
            }
            finished = true;
        }

        /// <summary>
        /// Only blocks further events; running effects are left alone.
        /// </summary>
        public void SetAsFinished()
        {
            finished = true;
        }
    }
}
