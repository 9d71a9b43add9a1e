/*
 * Displays one model projectile. SetProjectile aims the sibling movement at the target's attach
 * point, or at the fixed target position when there is no target or attach point or the shot
 * missed. It then places the object and links view and model. Each frame, Update ticks the
 * movement, redraws, and feeds the position without z, the direction and progress back to the
 * projectile. When the projectile finishes travel, the view stops, hides, clears the follow
 * reference after 2 seconds and destroys itself after 4.
 */
using System.Linq;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.View.Game.Order;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Projectiles {
    public class ProjectileViewComponent : MonoBehaviour {
        public Projectile projectile;

        public Vector3 posOffset = Vector3.zero;
        public bool ignoresRotation;
        public Transform imageTransform;

        private ProjectileVisibilityControl projectileVisibilityControl;
        public Transform projectileTransform;

        private ProjectileMovement projectileMovement;
        public bool skipSortFix;

        public void SetProjectile(Projectile proj) {
            this.projectile = proj;

            Vector3 source = projectile.startPosition;
            Vector3 target;
            
            if (projectile.target != null && projectile.targetAttach != null && !projectile.missed) { 
                target = projectile.target.position + projectile.target.GetAttachPoint(projectile.targetAttach);
            } else {
                target = projectile.targetPosition;
            }
            
            this.projectileMovement.Fire(proj, source, target);

            UpdateTransforms(this.projectileMovement.Position, this.projectileMovement.Direction);
            FixSorting();
            this.projectileVisibilityControl.ProjectileInitialized();
            projectile.view = this;
            // Each newly set projectile replaces the previous one as the one to follow.
            InterfaceDataRepository.instance.projectileToFollow = this;
        }

        /// <summary>
        /// Static, so this one switch applies to every projectile view.
        /// </summary>
        public static bool hardFixSorting = true;

        /// <summary>
        /// Gives every object carrying a LayerBehaviour a SortingGroup and orders the renderers
        /// under it by world z, highest z first. The highest z gets sortingOrder 0 and so is drawn
        /// beneath the rest of its group.
        /// </summary>
        private void FixSorting() {
            if (!hardFixSorting || skipSortFix) {
                return;
            }

            var layerBehaviours = GetComponentsInChildren<LayerBehaviour>();
            foreach (var layerBehaviour in layerBehaviours) {
                var layerComponent = layerBehaviour as Component;
                layerComponent.gameObject.AddComponentIfMissing<UnityEngine.Rendering.SortingGroup>();

                var renderers = layerComponent.GetComponentsInChildren<Renderer>().OrderByDescending(renderer => renderer.transform.position.z)
                    .ToArray();

                for (int i = 0; i < renderers.Length; i++) {
                    renderers[i].sortingOrder = i;
                }
            }
        }

        /// <summary>
        /// SetProjectile uses the movement and visibility control gathered here, so it relies on
        /// Awake having run first.
        /// </summary>
        private void Awake() {
            this.projectileMovement = gameObject.GetComponent<ProjectileMovement>();
            this.projectileVisibilityControl = gameObject.GetComponent<ProjectileVisibilityControl>();
            
            if (this.imageTransform == null) {
                imageTransform = transform;
            }
        }

        /// <summary>
        /// z is height: without projectileTransform, it is folded into y; with it, the root stays
        /// on the ground plane and the child is raised. For example, (1,2,3) gives (1,5,0), or a
        /// root at (1,2,0) with the child at y 3 keeping its own z.
        /// </summary>
        public void UpdateTransforms(Vector3 position, Vector3 direction) {
            if (projectileTransform == null) {
                transform.localPosition = new Vector3(position.x, position.y + position.z, 0f);
            } else {
                transform.localPosition = new Vector3(position.x, position.y, 0f);
                this.projectileTransform.localPosition = new Vector3(0f, position.z, projectileTransform.localPosition.z);    
            }
            
            PointToDirection(direction);
        }

        public void Update() {
            bool flag = this.projectileMovement.Tick(Time.deltaTime);
            Vector3 direction = this.projectileMovement.Direction;
            UpdateTransforms(this.projectileMovement.Position, direction.normalized);
            projectile.UpdateTransformData(new Vector3(projectileMovement.Position.x, projectileMovement.Position.y, 0), 
                direction, projectileMovement.T);
            
            // Arrival is reported each tick the movement returns true.
            if (flag) {
                projectile.DestinationReached();
            }

            // Disabling stops further Update calls, so the two delayed calls are scheduled only
            // once.
            if (projectile.finishTravel) {
                this.enabled = false;
                projectileVisibilityControl.MakeInvisible();
                Invoke(nameof(ResetProjectileFollow), 2f);
                Invoke(nameof(DestroyWithDelay), 4f);
            }
        }

        private void ResetProjectileFollow() {
            InterfaceDataRepository.instance.projectileToFollow = null;
        }

        private void DestroyWithDelay() {
            Destroy(gameObject);
        }

        public void PointToDirection(Vector3 direction) {
            if (ignoresRotation) {
                return;
            }

            float degree = ((Vector2) direction).CCPToAngle() * Mathf.Rad2Deg;
            imageTransform.localEulerAngles = new Vector3(0, 0, degree);
        }

        /// <summary>
        /// Draws a blue line from the ground point to the raised child and a red line along the
        /// movement direction.
        /// </summary>
        private void OnDrawGizmos() {
            if (Application.isPlaying) {
                if (projectileTransform != null) {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawSphere(this.transform.position, 0.03f);
                    Gizmos.DrawLine(this.transform.position, projectileTransform.position);
                    Gizmos.color = Color.red;
                    Gizmos.DrawLine(projectileTransform.position, projectileTransform.position + (projectileMovement.Direction * 1f));
                }
            }
        }
    }
}
