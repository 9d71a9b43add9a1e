/*
 * Drives a ballistic arc whose flight parameter t1 grows with distance. Fire sets gravity, scales
 * t1 by the perspective-corrected 2D distance, clamps the result to t1Min..t1Max and launches.
 * Each Tick scales the frame time by timeCurve evaluated at the current progress T.
 */
using Elrizo.Legends.Utils;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Projectiles {
    public class ProjectileParabolaComponent : MonoBehaviour, ProjectileMovement {
        public float g = BallisticMovement.BULLET_PARABOLA_DEFAULT_G;
        public float t1 = BallisticMovement.BULLET_PARABOLA_DEFAULT_T1 / 1.5f;

        public float t1Min = 0;
        public float t1Max = 1000;

        private BallisticMovement ballisticMovement = new BallisticMovement();
        public AnimationCurve timeCurve;

        /// <summary>
        /// For example, with t1 set to 0.5 and a distance of 4, the result is 2 before clamping.
        /// </summary>
        private float CalcT1(float distance) {
            return t1 * distance;
        }

        public void Fire(Projectile projectile, Vector3 source, Vector3 target) {
            // A missing or empty curve becomes a constant 1, so time then passes at the normal
            // rate.
            if (timeCurve == null || timeCurve.keys.Length == 0) {
                timeCurve = AnimationCurve.Constant(0, 1, 1);
            }

            ballisticMovement.g = this.g;
            float distance = Util.DistanceWithPerspective((Vector2)source, (Vector2)target);
            float t1 = CalcT1(distance);
            ballisticMovement.t1 = Mathf.Clamp(t1, this.t1Min, this.t1Max);
            ballisticMovement.Fire(source, target);
        }

        public bool Tick(float delta) {
            float t = ballisticMovement.T;
            float timeDelta = timeCurve.Evaluate(t) * delta;
            return ballisticMovement.Update(timeDelta);
        }

        public Vector3 Direction => ballisticMovement.CalculateDirection();
        public Vector3 Position => ballisticMovement.position;
        public float T => ballisticMovement.T;
    }
}
