/*
 * Tells dialog balloons where a character's speech point is by looking up a named attach point.
 * Awake falls back to an AttachPointContainer found in the children when none is assigned.
 * DialogWorldPosition maps the first matching attach point into world space through the
 * container's reference transform. DialogRootPosition is that transform's position, and
 * DialogRootOffset is the local attach point, mirrored when the transform is flipped. A missing
 * attach point logs an error and gives a zero offset.
 */
using Elrizo.Legends.View.Game.FX;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Dialogs
{

    public class DialogViewConfigComponent : MonoBehaviour, DialogViewConfig
    {
        public string attachName;
        public AttachPointContainer attachPointContainer;

        public void Awake()
        {
            if (attachPointContainer == null)
            {
                attachPointContainer = GetComponentInChildren<AttachPointContainer>();
            }
        }

        public Vector3 DialogWorldPosition
        {

            get
            {
                cachedPositionList.Clear();
                attachPointContainer.GetAttachPoints(attachName, cachedPositionList);
                Vector2 localPointPosition = Vector2.zero;
                if (cachedPositionList.Count == 0)
                {
                    Debug.LogErrorFormat("Attach point name: {0} doesn´t found in GameObject {1}", attachName, name);
                }
                else
                {
                    localPointPosition = cachedPositionList[0];
                }
                // MultiplyPoint3x4 applies the reference transform's position, rotation and scale
                // to the local point.
                return attachPointContainer.ReferenceTransform.localToWorldMatrix.MultiplyPoint3x4(localPointPosition);
            }
        }

        /// <summary>
        /// This is the reference transform's pivot, with no attach offset added.
        /// </summary>
        public Vector3 DialogRootPosition {
            get {
                return attachPointContainer.ReferenceTransform.position;
            }
        }

        public Vector3 DialogRootOffset
        {
            get {
                cachedPositionList.Clear();
                attachPointContainer.GetAttachPoints(attachName, cachedPositionList);
                Vector2 dialogOffset = Vector2.zero;
                if (cachedPositionList.Count == 0)
                {
                    Debug.LogErrorFormat("Attach point name: {0} not found in GameObject {1}", attachName, name);
                }
                else
                {
                    dialogOffset = cachedPositionList[0];
                }

                // A negative x scale means the character is flipped. For example, an offset of
                // (0.5, 2) becomes (-0.5, 2), so the balloon stays on the same visual side.
                if (attachPointContainer.ReferenceTransform.localScale.x < 0)
                {
                    dialogOffset.x = -dialogOffset.x;
                }

                return dialogOffset;
            }
        }

        /// <summary>
        /// Exposed through the Color property.
        /// </summary>
        public Color commentColor = Color.white;
        public Color Color
        {
            get
            {
                return commentColor;
            }
        }

        /// <summary>
        /// A single list shared by both properties, cleared before each lookup, so no new list is
        /// created per read.
        /// </summary>
        private List<Vector2> cachedPositionList = new List<Vector2>();
    }

}
