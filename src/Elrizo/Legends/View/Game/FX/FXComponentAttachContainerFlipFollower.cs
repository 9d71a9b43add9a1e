/*
 * Each late frame, copies the sign of the container's reference x scale onto this object's x scale
 * while keeping its size, so the effect flips horizontally with its owner.
 */
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    public class FXComponentAttachContainerFlipFollower : MonoBehaviour
    {
        public FXComponent fxComponent;
        
        void LateUpdate ()
        {
            var attachContainer = fxComponent.attachPointContainer;
            if (attachContainer != null)
            {
                // Mathf.Sign returns 1 for zero. For example, a reference scale of -2 turns an x
                // scale of 0.5 into -0.5.
                var flip = Mathf.Sign (attachContainer.ReferenceTransform.localScale.x);
                var oldScale = transform.localScale;
                transform.localScale = oldScale.WithX (Mathf.Abs (oldScale.x) * flip);
            }
        }
    }
}
