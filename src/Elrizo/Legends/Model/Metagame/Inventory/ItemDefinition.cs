/*
 * Plain data for one item type: its id, icon, cost, flags, integer parameters and the use and
 * target-check callbacks run on the map.
 */
using System;
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Metagame.Inventory
{
    public class ItemDefinition
    {
        public string id;
        public string icon;
        public bool canBeStacked;
        public int baseCost;
        public bool autoConsume;
        public bool targetUnit;
        public Dictionary<string, int> parameters;
        public Action<ItemInstance, object> mapUseHandler;
        public Func<ItemInstance, object, bool> mapCanUseOnTarget;

    }
}
