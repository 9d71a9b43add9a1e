/*
 * Rolls loot into a result that merges items by id. A LootTable holds one generator, and each Get
 * call hands a fresh LootTableResult to that generator's Process. Process calls the quantity
 * function once and then runs AddItems that many times. Each AddItems call adds to the running
 * total for its item id. For example, if a simple generator for "gold" gets 3 from quantity, the
 * result holds one entry, gold with quantity 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
namespace Elrizo.Legends.Model.Metagame.Map.Loot
{
    public class LootTable
    {
        public class LootItem
        {
            public string itemId;
            public int quantity;
        }

        public class LootTableResult
        {
            /// <summary>
            /// Keyed by item id, so repeated adds of the same id accumulate in one LootItem instead
            /// of creating duplicate entries.
            /// </summary>
            private Dictionary<string, LootItem> results = new Dictionary<string, LootItem>();

            public void AddItem(string id, int quantity)
            {
                var item = GetOrCreate(id);
                item.quantity += quantity;
            }

            public List<LootItem> GetItems()
            {
                // The list is new on each call, but its entries are the live LootItem objects held
                // in the dictionary.
                return results.Values.ToList();
            }

            private LootItem GetOrCreate(string id)
            {
                var item = results.GetValueOrDefault(id);
                if (item == null)
                {
                    item = new LootItem{
                        itemId = id,
                        quantity = 0
                    };
                    results.Add(id, item);
                }
                return item;
            }
        }

        private readonly ILootItemGenerator itemGenerator;
        
        public LootTable(ILootItemGenerator generator)
        {
            itemGenerator = generator;
        }

        public LootTableResult Get()
        {
            // Each roll starts from an empty result, so quantities never carry over between Get
            // calls.
            var result = new LootTableResult();
            itemGenerator.Process(result);
            return result;
        }

        public ILootItemGenerator ItemGenerator => itemGenerator;
    }

    public abstract class LootItemGenerator : ILootItemGenerator
    {
        public Func<int> quantity;

        public void Process(LootTable.LootTableResult loot)
        {
            // The quantity function is read once per Process call. A result of zero or less skips
            // the loop and adds nothing.
            var quant = quantity();
            for (int i = 0; i < quant; i++)
            {
                AddItems(loot);
            }
        }
        
        protected abstract void AddItems(LootTable.LootTableResult loot);
    }

    public class LootItemGeneratorSimple : LootItemGenerator
    {
        public string itemId;

        protected override void AddItems(LootTable.LootTableResult loot)
        {
            loot.AddItem(itemId, 1);
        }
    }
}
