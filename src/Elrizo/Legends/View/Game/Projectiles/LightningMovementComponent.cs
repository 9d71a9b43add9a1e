/*
 * Moves nothing: Fire keeps the source flattened to z 0 as Position and places the origin and
 * destination children relative to it, each endpoint's z height shown as a y offset. Tick only
 * counts time; once duration is exceeded, it invokes reachedAction, destroys its own game object
 * and reports arrival.
 */
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Game.Projectiles {
    public class LightningMovementComponent : MonoBehaviour, ProjectileMovement {
        public Transform origin;
        public Transform destination;

        private Vector3 sourcePos;
        private Vector3 targetPos;

        private Vector3 baseSource;
        private Vector3 baseDestination;

        public float duration;
        private float timeCounter;
        
        public UnityEvent reachedAction;

        public void Fire(Projectile projectile, Vector3 source, Vector3 target) {
            sourcePos = source;
            targetPos = target;
            
            baseSource = sourcePos.WithZ(0f);
            origin.localPosition = Vector3.zero.WithY(sourcePos.z);
            
            baseDestination = targetPos.WithZ(0f);
            Vector3 diff = baseDestination - baseSource;
            // For example, a source of (0,0,2) and a target of (3,1,1) give an origin at local
            // (0,2,0) and a destination at (3,2,0).
            destination.localPosition = diff + new Vector3(0, targetPos.z, 0);
            
            timeCounter = 0;
        }
        
        
        public bool Tick(float delta) {
            this.timeCounter += delta;

            // A duration of 0 never completes here.
            var flag = this.duration != 0 && timeCounter > duration;
            if (flag) {
                reachedAction.Invoke();
                Destroy(gameObject);
            }
            
            return flag;
        }

        public Vector3 Position => baseSource;
        public Vector3 Direction => Vector3.one;
        public float T => Mathf.Clamp01(timeCounter / this.duration);
    }
}
