/*
 * Base for a single visual effect: subclasses implement start and stop, and Finished destroys the
 * object. When an attach point container is set, LateUpdate looks up the named points every frame
 * and moves the effect to the point at attachPointIndex. The effect keeps its own z, so it follows
 * its owner after that frame's movement.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Game.FX
{
    public abstract class FXComponent : MonoBehaviour
    {
        protected FXConfig config;
        private Transform myTransform;
        public Vector2 offset;
        public bool autoPlay;

        public AttachPointContainer attachPointContainer;
        public string attachPointName;
        public int attachPointIndex;

        /// <summary>
        /// Reused every frame so the lookup does not allocate a new list.
        /// </summary>
        private List<Vector2> attachPointListTmp = new List<Vector2> ();

        public abstract void StartFX(FXConfig config);
        public abstract void StopFX();

        public virtual void Awake()
        {
            myTransform = GetComponent<Transform> ();
        }

        public void Start()
        {
            if (autoPlay)
            {
                // Starts with a default config when no owner calls StartFX.
                StartFX(new FXConfig());
            }
        }

        public virtual void Finished ()
        {
            Destroy(gameObject);
        }

        public void LateUpdate()
        {
            if (attachPointContainer != null)
            {
                attachPointListTmp.Clear();
                
                attachPointContainer.GetAttachPoints (attachPointName, attachPointListTmp);
                
                // If the index is out of range, for example index 2 with only two points, the
                // position is left unchanged for that frame.
                if (attachPointIndex <= attachPointListTmp.Count - 1)
                {
                    Vector3 oldPos = myTransform.localPosition;
                    Vector3 newPos = attachPointListTmp[attachPointIndex];
                    newPos.z = oldPos.z;

                    // As a child of the reference transform, the point is used directly as the
                    // local position. Otherwise it is added to the reference's world position with
                    // z set to 0, ignoring rotation and scale. For example, reference (3,4,5),
                    // point (1,0) and old z -1 give (4,4,-1).
                    if (transform.parent == attachPointContainer.ReferenceTransform)
                    {
                        myTransform.localPosition = newPos;
                    }
                    else
                    {
                        myTransform.position = attachPointContainer.ReferenceTransform.position.WithZ (0f) + newPos;
                    }
                }
            }
        }
    }
}
