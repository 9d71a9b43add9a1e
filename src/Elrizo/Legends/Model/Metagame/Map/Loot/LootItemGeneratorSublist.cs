/*
 * Loot generator that looks up another generator by listId through the provider on every call and
 * delegates to it. The named list is resolved when loot is produced, not when parsed.
 */
using System;

namespace Elrizo.Legends.Model.Metagame.Map.Loot {
    public class LootItemGeneratorSublist : LootItemGenerator {
        public string listId;

        public Func<string,ILootItemGenerator> lootGeneratorProvider;

        protected override void AddItems(LootTable.LootTableResult loot) {
            var returnedGenerator = lootGeneratorProvider(listId);
            returnedGenerator.Process(loot);
        }
    }
}
