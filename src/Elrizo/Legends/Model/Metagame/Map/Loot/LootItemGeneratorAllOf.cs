/*
 * Composite loot generator that runs every child generator, in list order, on the same loot result
 * each time it adds items.
 */
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Metagame.Map.Loot {
    public class LootItemGeneratorAllOf : LootItemGenerator {
        public List<ILootItemGenerator> itemsGenerators;

        protected override void AddItems(LootTable.LootTableResult loot) {
            foreach (var generator in itemsGenerators) {
                generator.Process(loot);
            }
        }
    }
}
