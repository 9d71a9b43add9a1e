/*
 * Base for components that make their GameObject findable by string ids. Each instance fetches the
 * ids manager singleton in Awake, registers with it when enabled and unregisters when disabled, so
 * lookups only see enabled objects. Subclasses decide how ids are stored and matched.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.CinematicIds
{
    /// <summary>
    /// Añade identificadores para que puedan ser buscados y
    /// también se cuelga automáticamente del CinematicIdsManagerComponent
    /// </summary>
    public abstract class CinematicIdsComponent : MonoBehaviour
    {
        protected CinematicIdsManagerComponent manager;

        public virtual void Awake()
        {
            manager = MonoSingleton<CinematicIdsManagerComponent>.Instance;
        }

        public void OnEnable()
        {
            manager.Register (this);
        }

        public void OnDisable()
        {
            // Skipped when Awake found no manager.
            if (manager != null)
            {
                manager.Unregister (this);
            }
        }

        public abstract void AddId(string id);
        public abstract void AddId(IEnumerable<string> ids);
        
        /// <summary>
        /// The manager stops at the first component for which this returns true.
        /// </summary>
        public abstract bool Matches(string id);

        public abstract string UniqueId { get; }
    }
}
