/*
 * Fires one test projectile between attach points. Awake resolves the shooter's
 * AttachPointContainer from attachPointContainerGO, and Fire needs it, so Fire fails if that
 * object or its container is missing. Fire builds a start and end point and wraps them in a
 * DummyProjectile. It then instantiates the chosen ProjectileViewComponent and hands it that
 * projectile. When the projectile reports arrival, ProjectileReached raises
 * destinationReachedEvent for scene wiring. The two filter methods list candidate prefabs and
 * attach-point objects, and IsAttachPointContainer validates the chosen object.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Projectiles;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FXTester
{
    public class FXProjectileSpawner : MonoBehaviour
    {
        public ProjectileViewComponent projectileView;
        public GameObject attachPointContainerGO;
        AttachPointContainer attachPointContainer;

        public string attachPoint;
        public Transform target;
        public string targetAttach;
        public Vector3 initialVelocity;
        public UnityEvent destinationReachedEvent;
        /// <summary>
        /// A bare Projectile: Update and UpdateTransformData are empty overrides. Its only
        /// behaviour is the arrival callback.
        /// </summary>
        public class DummyProjectile : Projectile
        {
            readonly  System.Action<Projectile> destinationReached;
            public DummyProjectile(Vector3 start, Vector3 end, Vector3 initialVelocity, System.Action<Projectile> destinationReached) : base(start, end, null, null, null, null, null, null, null, initialVelocity, false)
            {
                this.destinationReached = destinationReached;
            }
            public override void Update() { }
            public override void UpdateTransformData(Vector3 localPosition, Vector3 direction, float T) {}
            /// <summary>
            /// Marks travel finished before calling back, so the callback already sees a finished
            /// projectile.
            /// </summary>
            public override void DestinationReached()
            {
                finishTravel = true;
                destinationReached(this);
            }
        }

        public ProjectileViewComponent DebugProjectileView
        {
            get { return projectileView;  }
            set
            {
                projectileView = value;
            }
        }
        IList<ProjectileViewComponent> ProjectileFilter()
        {
            return FXTestbedUtils.GetAssetsWithComponent<ProjectileViewComponent>("Assets/ResourcesBundle/Prefabs/Scenario/Fight/Projectiles");
        }
        public GameObject DebugAttachPointContainerGO
        {
            get { return attachPointContainerGO; }
            set
            {
                attachPointContainerGO = value;
            }
        }
        /// <summary>
        /// Lists every object under the enclosing FXTestbedCaseRoot that carries an
        /// AttachPointContainer. It returns an empty list when there is no case root.
        /// </summary>
        IList<GameObject> AttachPointFilter()
        {
            return FXTestbedUtils.GetGameObjectsWithComponent<FXTestbedCaseRoot, AttachPointContainer>(this.gameObject);
        }

        void Awake()
        {
            if (attachPointContainerGO != null)
            {
                attachPointContainer = attachPointContainerGO.GetComponentInChildren<AttachPointContainer>();
                if (attachPointContainer == null)
                {
                    Debug.LogErrorFormat("The GO supplied did not have an attachpointcontainer: {0}", attachPointContainerGO.name);
                }
            }

        }
        /// <summary>
        /// Accepts null as well as any object with an AttachPointContainer somewhere in its
        /// children.
        /// </summary>
        public bool IsAttachPointContainer(GameObject go)
        {
            return go == null || go.GetComponentInChildren<AttachPointContainer>() != null;
        }

        public void Fire()
        {            
            // The 2D attach offset maps x to x and y to z, with world y left unchanged. An offset
            // of (1, 0.5) adds 1 to x and 0.5 to z.
            Vector2 relativeAttachPoint = (Vector2)attachPointContainer.GetRelativeAttachPoint(attachPoint);
            Vector3 start = attachPointContainer.ReferenceTransform.position.WithZ(0) +  new Vector3(relativeAttachPoint.x, 0, relativeAttachPoint.y);
            Vector3 end = target.position;
            // Without a targetAttach name the projectile aims at the target's pivot. With one, the
            // target must carry an AttachPointContainer in its children.
            if (!string.IsNullOrEmpty(targetAttach))
            {
                AttachPointContainer targetContainer = target.GetComponentInChildren<AttachPointContainer>();
                Vector2 targetRelative = (Vector2)targetContainer.GetRelativeAttachPoint(targetAttach);
                end = targetContainer.ReferenceTransform.position.WithZ(0) + new Vector3(targetRelative.x, 0, targetRelative.y);
            }
            var projectile = new DummyProjectile(start, end, initialVelocity, ProjectileReached);
            FXTestbedCaseRoot root = GetComponentInParent<FXTestbedCaseRoot>();
            Transform parent = root != null ? root.transform : null;
            // With no case root the parent is null, so the view is created at the scene root.
            ProjectileViewComponent projectileGO = GameObject.Instantiate(projectileView, parent);
            projectileGO.SetProjectile(projectile);            
        }

        void ProjectileReached(Projectile projectile)
        {
            destinationReachedEvent.Invoke();
        }
    }
}    
