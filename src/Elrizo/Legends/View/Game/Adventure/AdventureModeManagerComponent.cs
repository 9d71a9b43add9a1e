/*
 * Routes screen taps to scene objects. While the component is enabled it listens to Lean Touch tap
 * events. A tap is ignored if it is over the UI or if the cinematic manager reports no running
 * cinematic. Any other tap is cast as a 2D ray against the interactive and unit layers, and the
 * collider it hits passes the tap to the nearest ClickInteractiveComponent on it or its parents.
 * Start must run first to fetch the manager and build the layer mask.
 */
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Dialogs;
using Elrizo.Legends.View.Game.Units;
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


namespace Elrizo.Legends.View.Game.Adventure
{
    /// <summary>
    /// Controlador de modo Aventura
    /// </summary>
    public class AdventureModeManagerComponent : MonoSingleton<AdventureModeManagerComponent>
    {
        private CinematicManagerComponent cinematicManager;

        /// <summary>
        /// Layer bits for the two layers named in Start; it stays zero until Start runs.
        /// </summary>
        private int touchMask;

        public void Start()
        {
            this.cinematicManager = MonoSingleton<CinematicManagerComponent>.Instance;
            this.touchMask = LayerMask.GetMask(new[] { 
                "AdventureInteractive",
                "Unit",
            });
        }

        private bool InCinematicMode()
        {
            // Returns false before Start has fetched the manager, or when no instance was found,
            // so taps are dropped in that case.
            return this.cinematicManager != null && this.cinematicManager.isCinematicRunning;
        }

        public void OnEnable()
        {
            // Pairing this subscription with the removal in OnDisable keeps the static event from
            // calling a disabled component.
            LeanTouch.OnFingerTap += OnFingerTap;
        }
        
        private void OnDisable()
        {
            LeanTouch.OnFingerTap -= OnFingerTap;
        }

        private void OnFingerTap(LeanFinger obj)
        {
            if (obj.IsOverGui)
            {
                return;
            }
            
            // Taps are processed only while a cinematic is running; at any other time the handler
            // returns here.
            if (!InCinematicMode())
            {
                return;
            }

            Ray ray = obj.GetRay();

            // The ray has infinite length and only colliders on the masked layers can be hit.
            RaycastHit2D raycastHit2d = Physics2D.Raycast(ray.origin, ray.direction, float.PositiveInfinity, touchMask);

            if (raycastHit2d.collider != null)
            {
                // GetComponentInParent checks the hit object first and then its ancestors, so a
                // collider on a child object still reaches a clickable on its parent.
                var clickable = raycastHit2d.collider.GetComponentInParent<ClickInteractiveComponent>();
                if (clickable != null)
                {
                    clickable.Click();
                    
                    return;
                }
            }
        }
    }
}
