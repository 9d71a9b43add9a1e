/*
 * Spins a transform about z at rateOfRotation degrees per second, optionally from a random start
 * angle. The sign of the spin depends on whether the sibling movement's direction points to
 * positive x.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Game.Projectiles {
    public class ProjectileRotatorComponent : MonoBehaviour {
        private ProjectileMovement movement;
        [SerializeField]
        private Transform transformToRotate;
        public float rateOfRotation;
        public bool randomizeAtStart;

        private void Awake() {
            movement = GetComponent<ProjectileMovement>();
            if (randomizeAtStart) {
                transformToRotate.Rotate(0, 0, Random.Range(0, 360));
            }
        }

        public void Update() {
            var flip = movement.Direction.x > 0;
            transformToRotate.Rotate(0, 0, rateOfRotation * Time.deltaTime * (flip ? 1 : -1));
        }
    }
}
