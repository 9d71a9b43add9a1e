/*
 * Holds inspector-set references and values for an exo-skeleton animation controller: a target,
 * two angles and a ray vector. It has no methods.
 */
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    public class AngledAnimationControllerDebugger : MonoBehaviour
    {
        public ExoSkeletonUnitAnimationController animationController;
        public Transform target;
        public float angle;
        public float angleOffset;
        public Vector2 rayTemplate;
    }
}
