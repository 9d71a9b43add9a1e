/*
 * Loot generator that runs exactly one child per call, chosen by GetRandomItem from each entry's
 * slots value.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Map.Loot {
    public class LootItemGeneratorOneOf : LootItemGenerator {
        public class Data {
            public ILootItemGenerator generator;
            public int slots;
        }
        
        public List<Data> generators;

        protected override void AddItems(LootTable.LootTableResult loot) {
            var selected = generators.GetRandomItem(data => data.slots);
            selected.generator.Process(loot);
        }
    }
}
