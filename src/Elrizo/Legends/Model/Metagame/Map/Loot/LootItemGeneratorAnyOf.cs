/*
 * Loot generator that rolls for each child independently and runs every child whose roll passes,
 * so anywhere from none to all of them may add items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Map.Loot {
    public class LootItemGeneratorAnyOf : LootItemGenerator {
        
        public class Data {
            public ILootItemGenerator generator;
            public float chance;
        }
        public List<Data> generators;

        protected override void AddItems(LootTable.LootTableResult loot) {
            // Where is deferred, so each roll happens as the loop reaches that entry. A chance of
            // 0.25 passes about one time in four.
            var passed = generators.Where(data => UnityEngine.Random.Range(0,1f) < data.chance);
            foreach (var data in passed) {
                data.generator.Process(loot);
            }
        }
    }
}
