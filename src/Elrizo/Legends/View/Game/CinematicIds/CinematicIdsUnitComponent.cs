/*
 * Hands id storage and matching to the model unit behind the UnitViewComponent on the same
 * GameObject, so the ids live on the unit rather than on this view. Every member asks the view for
 * its unit again at each call.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

namespace Elrizo.Legends.View.Game.CinematicIds
{
    public class CinematicIdsUnitComponent : CinematicIdsComponent
    {
        private UnitViewComponent unitView;

        public override void Awake()
        {
            base.Awake();
            // Requires a UnitViewComponent on this same GameObject; it is looked up once.
            unitView = GetComponent<UnitViewComponent> ();
        }
        
        public override void AddId(string id)
        {
            unitView.GetUnit().AddCinematicId (id);
        }

        public override void AddId(IEnumerable<string> ids)
        {
            // Fetched once so the whole batch goes to the same unit.
            var unit = unitView.GetUnit ();
            
            foreach (var id in ids)
            {
                unit.AddCinematicId (id);
            }
        }

        public override bool Matches(string id)
        {
            return unitView.GetUnit().MatchesCinematic (id);
        }

        public override string UniqueId => unitView.GetUnit().UniqueCinematicId;
    }
}
