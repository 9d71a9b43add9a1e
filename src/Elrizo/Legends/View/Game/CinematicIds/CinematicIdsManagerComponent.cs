/*
 * Answers id lookups over the components that registered themselves on enable. Each lookup is a
 * linear scan in list order. The single-result methods return the first component whose Matches
 * accepts the id, or null if none does. The enumerable methods lazily yield every match.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.CinematicIds
{
    /// <summary>
    /// Permite buscar un GameObject según ids registrados por CinematicIdsComponent
    /// </summary>
    public class CinematicIdsManagerComponent : MonoSingleton<CinematicIdsManagerComponent>
    {
        /// <summary>
        /// Register does not check for duplicates, so a component registered twice is listed twice
        /// and can be returned twice by the enumerable lookups.
        /// </summary>
        private readonly List<CinematicIdsComponent> cinematicIdsComponents = new List<CinematicIdsComponent> ();

        public string capturedId;

        public void Register(CinematicIdsComponent c)
        {
            cinematicIdsComponents.Add (c);
        }
        
        public void Unregister(CinematicIdsComponent c)
        {
            cinematicIdsComponents.RemoveAsBag (c);
        }
        
        /// <summary>
        /// When several components match, the one earlier in the list wins; null means no match.
        /// </summary>
        public GameObject Find(string id)
        {
            foreach (var c in cinematicIdsComponents)
            {
                if (c.Matches (id))
                {
                    return c.gameObject;
                }
            }

            return null;
        }
        
        /// <summary>
        /// The scan runs only when the result is enumerated, so enabling or disabling a registered
        /// component during that enumeration changes the List and makes its enumerator throw.
        /// </summary>
        public IEnumerable<GameObject> FindAll(string id)
        {
            foreach (var c in cinematicIdsComponents)
            {
                if (c.Matches (id))
                {
                    yield return c.gameObject;
                }
            }
        }
        
        /// <summary>
        /// Same scan as Find, but it returns the matching component's UniqueId instead of its
        /// GameObject.
        /// </summary>
        public string FindUniqueId(string id)
        {
            foreach (var c in cinematicIdsComponents)
            {
                if (c.Matches (id))
                {
                    return c.UniqueId;
                }
            }

            return null;
        }
        
        public IEnumerable<string> FindAllUniqueIds(string id)
        {
            foreach (var c in cinematicIdsComponents)
            {
                if (c.Matches (id))
                {
                    yield return c.UniqueId;
                }
            }
        }
    }
}
