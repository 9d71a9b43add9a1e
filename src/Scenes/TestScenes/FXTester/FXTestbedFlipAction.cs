/*
 * Flips theObject's local scale. With no target, the x and y signs are inverted as flipX and flipY
 * ask. With a target, x is turned to face it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FXTester
{
    public class FXTestbedFlipAction : MonoBehaviour {
        public Transform theObject;
        public Transform target;
        public bool flipX;
        public bool flipY;

        public void Execute()
        {
            Vector3 scale = theObject.localScale;
            if (target == null)
            {
                if (flipX)
                {
                    scale.x = -scale.x;
                }


                if (flipY)
                {
                    scale.y = -scale.y;
                }
            }
            else {
                // The x magnitude is replaced, not kept: a target at x 5 and an object at x 2 give
                // scale.x 1. Equal positions also give 1.
                scale.x = Mathf.Sign((target.position - theObject.position).x);
            }
            theObject.localScale = scale;
            
        }
    }
}
