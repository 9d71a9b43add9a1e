/*
 * Accepts a touch only while the object is active in the hierarchy and the point, taken into this
 * transform's local space, lies inside the serialized local bounds.
 */
using UnityEngine;

namespace Elrizo.Legends.Touch
{
    public class BoundsTouchEvaluator : TouchEvaluator
    {
        public Bounds bounds;


        public override bool EvaluateTouch(Vector2 touchPosition)
        {
            if (!gameObject.activeInHierarchy)
                return false;
            Vector2 localPos = transform.InverseTransformPoint(touchPosition);
            if (bounds.Contains(localPos))
            {
                return true;
            }

            return false;
        }
    }
}
