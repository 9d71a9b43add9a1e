/*
 * Stores ids on the component itself. It holds a generated unique id plus a list of extra ids that
 * come from the inspector or from AddId, and it matches an id against either.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Game.CinematicIds
{
    public class CinematicIdsSimpleComponent : CinematicIdsComponent
    {
        [SerializeField]
        private string uniqueId;
        
        [SerializeField]
        private List<string> extraIds;

        public override void Awake()
        {
            // The base Awake fetches the manager; OnEnable runs after Awake, so the id below is
            // set before registration.
            base.Awake();
            // Replaces any serialized value; for example, instance ID 5120 gives
            // "UNIQ-SIMPLE-5120".
            this.uniqueId = "UNIQ-SIMPLE-" + gameObject.GetInstanceID();
            // Ensures AddId and Matches have a list to use when none was assigned.
            if (extraIds == null)
            {
                extraIds = new List<string>();
            }
        }

        public override void AddId(string id)
        {
            // Skipping ids already present keeps each id listed once.
            if (!extraIds.Contains (id))
            {
                extraIds.Add (id);
            }
        }

        public override void AddId(IEnumerable<string> ids)
        {
            foreach (var id in ids)
            {
                AddId (id);
            }
        }

        public override bool Matches(string id)
        {
            return this.uniqueId == id || extraIds.Contains (id);
        }

        public override string UniqueId => uniqueId;
    }
}
