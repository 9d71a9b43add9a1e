/*
 * Shows a beam as a straight LineRenderer. Fire places the origin and destination children from
 * the endpoints' flat positions and z heights, fills the line with cantPositions evenly spaced
 * points between them, and starts the timer. Each Tick advances the timer and sets the width from
 * widthCurve at progress T. Once duration is passed, Tick invokes reachedAction. Shrink fades both
 * line colors to transparent over 0.3 seconds through DOTween.
 */
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Game.Projectiles {
    public class ProjectileRayMovementComponent : MonoBehaviour, ProjectileMovement {
        public LineRenderer lineRenderer;

        public Transform origin;
        public Transform destination;

        private Vector3 sourcePos;
        private Vector3 targetPos;

        private Vector3 baseSource;
        private Vector3 baseDestination;

        public float duration;
        private float timeCounter;
        public int cantPositions;
        
        public UnityEvent reachedAction;
        public AnimationCurve widthCurve;
        
        public void Fire(Projectile projectile, Vector3 source, Vector3 target) {
            sourcePos = source;
            targetPos = target;
            
            baseSource = sourcePos.WithZ(0f);
            origin.localPosition = Vector3.zero.WithY(sourcePos.z);
            
            baseDestination = targetPos.WithZ(0f);
            Vector3 diff = baseDestination - baseSource;
            destination.localPosition = diff + new Vector3(0, targetPos.z, 0);

            var positions = new Vector3[cantPositions];
            // Points run evenly from origin to destination; for example, cantPositions 3 gives
            // fractions 0, 0.5 and 1.
            for (int i = 0; i < cantPositions; ++i) {
                var pos = Vector3.Lerp(origin.localPosition, destination.localPosition, (float)i / (cantPositions - 1));
                positions[i] = pos;
            }
            
            this.lineRenderer.positionCount = cantPositions;
            this.lineRenderer.SetPositions(positions);
            timeCounter = 0;
            UpdateWidth();
        }
        
        
        public bool Tick(float delta) {
            timeCounter += delta;
            UpdateWidth();
            
            // Nothing is destroyed here, so every Tick after duration returns true and invokes
            // reachedAction again.
            var flag = timeCounter > duration;
            if (flag) {
                reachedAction.Invoke();
            }
            
            return flag;
        }

        public Vector3 Position => baseSource;
        public Vector3 Direction => Vector3.one;
        public float T => Mathf.Clamp01(timeCounter / duration);
        
        
        public void Shrink() {
            Color start = this.lineRenderer.startColor;
            Color end = this.lineRenderer.endColor;
            var initial = new Color2(start, end);
            var final = new Color2(Colors.WithA(start, 0f), Colors.WithA(end, 0f));
            this.lineRenderer.DOColor(initial, final, 0.3f);
        }

        public void UpdateWidth() {
            // An empty curve leaves the width multiplier as it was.
            if (this.widthCurve.length > 0) {
                float t = this.T;
                float evaluate = this.widthCurve.Evaluate(t);
                this.lineRenderer.widthMultiplier = evaluate;
            }
        }
    }
}
