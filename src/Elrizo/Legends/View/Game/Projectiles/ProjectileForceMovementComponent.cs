/*
 * Steers a projectile toward its target with an arrive-style force. Each Tick computes a desired
 * velocity that slows inside slowingDistance and turns its difference from the current velocity
 * into a force capped at maxForce. It then integrates velocity and position. With
 * keepTrackingTarget set, the aim follows the target's current attach point. Arrival is declared
 * once the remaining distance falls below 1.1 times the last step, and the position snaps to the
 * target.
 */
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Projectiles {
    public class ProjectileForceMovementComponent : MonoBehaviour, ProjectileMovement {
        public float startVelocityMagnitude;
        public float startVelocityRandom;
        public float maxSpeed;
        public float maxForce;
        public float slowingDistance;
        public float forceMultiplier;
        private Vector3 force;
        private Vector3 velocity;
        private Vector3 position;

        private Vector3 target;
        private Vector3 targetDebug => target;

        private Vector3 lastPosition;
        private Projectile projectile;
        public bool keepTrackingTarget;


        public void Fire(Projectile projectile, Vector3 source, Vector3 target) {
            this.projectile = projectile;
            this.position = source;
            this.target = target;
            // The start velocity comes from the model projectile, not from startVelocityMagnitude.
            this.velocity = projectile.initialVelocity;
            this.lastPosition = position;
        }

        public bool Tick(float delta) {
            lastPosition = position;

            if (keepTrackingTarget) {
                UpdateTargetPosition();
            }

            Vector3 toTarget = target - position;
            float distance = toTarget.magnitude;
            // Speed scales down linearly inside slowingDistance; for example, maxSpeed 10,
            // slowingDistance 5 and distance 2 give 4.
            float reducedMaxSpeed = Mathf.Min(maxSpeed * (distance / slowingDistance), maxSpeed);
            Vector3 desired = (toTarget * (reducedMaxSpeed / distance) - velocity) * forceMultiplier;
            desired = desired.Truncate(maxForce);

            // The accumulated force is zeroed in InternalTick, so steering lasts only one tick.
            force += desired;

            InternalTick(delta);
            distance = (position - target).magnitude;
            float lastDist = (position - lastPosition).magnitude;

            // For example, a last step of 1 with 1.05 left counts as a hit, so the projectile
            // lands up to about one step early instead of passing the target.
            bool hit = distance < lastDist * 1.1f;
            
            if (hit) {
                position = target; // avoid overshooting
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the previous aim when the target is gone, has no attach point, was missed or is
        /// dead.
        /// </summary>
        private void UpdateTargetPosition() {
            if (projectile.target == null) {
                return;
            }

            if (projectile.targetAttach == null) {
                return;
            }

            if (projectile.missed) {
                return;
            }

            if (projectile.target.states.IsOn("DEAD")) {
                return;
            }

            this.target = projectile.target.position + projectile.target.GetAttachPoint(projectile.targetAttach);
        }

        private void InternalTick(float delta) {
            force = Vector3.ClampMagnitude(force, maxForce);
            Vector3 a = force * delta;
            velocity = velocity + a;
            velocity = Vector3.ClampMagnitude(velocity, maxSpeed);
            position += velocity * delta;
            force = Vector3.zero;
        }

        public Vector3 Direction {
            get {
                // Folds z height into y, as the view draws it, so the direction follows the
                // on-screen motion.
                Vector3 last = new Vector3(lastPosition.x, lastPosition.y + lastPosition.z);
                Vector3 current = new Vector3(position.x, position.y + position.z);

                return (current - last).normalized;
            }
        }

        public Vector3 Position {
            get => position;
        }

        public float T => 0f;
    }
}
