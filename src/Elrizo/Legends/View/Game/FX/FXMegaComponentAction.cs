/*
 * One entry in an effect group. When HandleEvent sees createEventId, it spawns a copy of fxPrefab
 * at every attach point with the configured name and plays the sound. When it sees removeEventId,
 * it stops those copies and fades or stops the sound. The copies follow their points through
 * FXComponent.LateUpdate and are kept in fxInstances for the owner's running check. Configure must
 * be called first to supply the container and sound config.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    [System.Serializable]
    public class FXMegaComponentAction
    {
        public string createEventId;
        public string removeEventId;
        public FXComponent fxPrefab;
        public string attachPoint;
        /// <summary>
        /// Detached copies are unparented after they start.
        /// </summary>
        public bool detached;
        
        [SoundGroup]
        public string soundId;
        /// <summary>
        /// Holds only the latest sound, so a second create replaces it and the earlier sound is no
        /// longer stopped by remove.
        /// </summary>
        private PlaySoundResult currentSound;
        
        [System.NonSerialized]
        public List<FXComponent> fxInstances = new List<FXComponent>();

        private AttachPointContainer attachPointContainer;
        private SoundConfig customSoundConfig;

        public void HandleEvent(string eventId)
        {
            // Create is checked first, so when both ids are equal the event only creates.
            if (eventId == createEventId)
            {
                CreateFX();
                PlaySound();
            }
            else if (eventId == removeEventId)
            {
                RemoveFX();
                StopSound();
            }
        }

        private void PlaySound()
        {
            if (!string.IsNullOrEmpty (soundId))
            {
                if (customSoundConfig != null)
                {
                    // The custom config receives soundId as both of its arguments.
                    this.currentSound = customSoundConfig.PlaySound (soundId, soundId);
                }
                else
                {
                    this.currentSound = MasterAudio.PlaySound (soundId);
                }
            }    
        }

        private void StopSound()
        {
            if (currentSound != null)
            {
                // Fades out if the variation is set to use fades, otherwise stops at once.
                if (currentSound.ActingVariation.useFades)
                {
                    currentSound.ActingVariation.FadeOutNow ();
                }
                else
                {
                    currentSound.ActingVariation.Stop ();
                }
            }
        }

        private void CreateFX()
        {
            if (fxPrefab == null)
            {
                return;
            }

            fxInstances.Clear();

            var attachPointList = new List<Vector2> ();

            if (attachPointContainer != null)
            {
                attachPointContainer.GetAttachPoints(attachPoint, attachPointList);
            }

            // With no container or no matching point, one copy is placed at the origin. A name
            // with three points gives three copies with indices 0, 1 and 2.
            if (attachPointList.Count == 0)
            {
                attachPointList.Add (new Vector2 (0f, 0f));
            }
            
            for (int i = 0; i < attachPointList.Count; i++)
            {
                var pos = (Vector3)attachPointList[i]; // pos es local a attachPointContainer

                FXComponent newInstance;
                
                try
                {
                    // Deactivating the prefab makes the copy start inactive, so its Awake waits
                    // until parenting and fields are set; the finally block restores the prefab
                    // even if Instantiate throws.
                    fxPrefab.gameObject.SetActive(false);
                    newInstance = Object.Instantiate (fxPrefab);
                }
                finally
                {
                    fxPrefab.gameObject.SetActive(true);
                }

                if (newInstance == null)
                {
                    Debug.LogFormat ("Could not instantiate prefab {0}", fxPrefab);
                }

                if (attachPointContainer == null)
                {
                    Debug.LogFormat ("attachpointnull");
                }

                else if (attachPointContainer.ReferenceTransform == null)
                {
                    Debug.LogFormat ("referenceTransform==null");
                }
                
                // worldPositionStays is false, so the local position set next is relative to the
                // reference transform, with a fixed z of -1.
                newInstance.transform.SetParent(attachPointContainer != null ? attachPointContainer.ReferenceTransform : null, false);
                newInstance.transform.localPosition = new Vector3(pos.x, pos.y, -1);

                // These let FXComponent.LateUpdate keep this copy on point i every frame.
                newInstance.attachPointContainer = attachPointContainer;
                newInstance.attachPointName = attachPoint;
                newInstance.attachPointIndex = i;
                
                // Sin activar no surte efecto, por ejemplo detach, no notifica cambios de attachPointContainer, etc
                newInstance.gameObject.SetActive(true);
                
                newInstance.StartFX (new FXConfig ());
                
                if (detached)
                {
                    // Keeps the world position. The copy still holds the container until RemoveFX,
                    // so LateUpdate keeps moving it as reference position plus point.
                    newInstance.transform.SetParent(null, true);
                }
                else
                {
                    newInstance.transform.SetParent(attachPointContainer != null ? attachPointContainer.ReferenceTransform : null, true);
                }

                fxInstances.Add(newInstance);
            }
        }
        
        public void RemoveFX()
        {
            foreach (var fxComponent in fxInstances)
            {
                fxComponent.StopFX();
                // Clearing the container stops LateUpdate from moving a detached copy, so it
                // finishes where it was.
                if (detached)
                {
                    fxComponent.attachPointContainer = null;
                }
            }
        }
        
        public void Configure(AttachPointContainer attachPointContainer, SoundConfig customSoundConfig)
        {
            // Only stored here; it is used at the next create.
            this.attachPointContainer = attachPointContainer;
            this.customSoundConfig = customSoundConfig;
        }
    }
}
