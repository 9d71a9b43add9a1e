/*
 * Loads the listed unit prefabs from the asset bundle at Awake and discards the results.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    public class UnitViewPreloader : MonoBehaviour
    {

        public List<string> unitsToPreload;

        void Awake()
        {
            foreach (var unit in unitsToPreload)
            {
                UnitViewManager.FindPrefab(unit);
            }
        }
    }
}
