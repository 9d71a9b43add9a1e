/*
 * Keeps a shop's stock alive across visits by storing it as text in an ability context under a
 * key. StoreContent writes each entry as "id@quantity" with entries joined by "|", and rebuilds
 * items through caller-supplied lookups, so prices are never stored and are recomputed on load.
 * The provider loads lazily on the first GetContent, falls back to the generator when nothing is
 * stored, and writes the current stock back on Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Metagame.Map
{
    public class StoreContent
    {
        public List<StoreItem> content;
        
        public class StoreItem
        {
            public ItemDefinition item;
            public int price;
            public int quantity;

            /// <summary>
            /// Removes one unit, but never goes below zero, so consuming an item at quantity 0
            /// leaves it at 0.
            /// </summary>
            public void Consume()
            {
                quantity--;
                if (quantity < 0)
                {
                    quantity = 0;
                }
            }
        }
        
        public string Serialize()
        {
            // Only id and quantity are written; price is dropped and recomputed by Deserialize. A
            // two-entry list gives "idA@3|idB@1".
            return content.Select(item => $"{item.item.id}@{item.quantity}").ToStringArray("|");
        }

        public static StoreContent Deserialize(string data, Func<string, ItemDefinition> itemDefinitionProvider, Func<ItemDefinition, int> priceProvider)
        {
            // Empty entries are skipped, so an empty string or a trailing "|" gives an empty
            // content list rather than an error.
            var content = data.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries).Select(s =>
            {
                // Each entry must contain '@'; without it query[1] throws
                // IndexOutOfRangeException, and a non-numeric quantity makes int.Parse throw
                // FormatException.
                var query = s.Split('@');
                var id = query[0];
                var qty = query[1];
                var itemDef = itemDefinitionProvider(id);
                var price = priceProvider(itemDef);
                return new StoreItem{item = itemDefinitionProvider(id), quantity = int.Parse(qty), price = price};
            }).ToList();
            return new StoreContent {content = content};
        }
    }
    
    public class PersistentStoreContentProvider : IStoreContentProvider
    {
        public string key;
        public IAbilityContext context;
        public Func<StoreContent> generator;
        
        private StoreContent currentContent = null;
        
        /// <summary>
        /// Resolves content once and caches it; later calls return the same object until ReRoll
        /// replaces it.
        /// </summary>
        public StoreContent GetContent()
        {
            if (currentContent == null)
            {
                if (context != null && !string.IsNullOrWhiteSpace(key))
                {
                    var stringContent = (string) context.GetObject(key);
                    if (stringContent != null)
                    {
                        // Stored prices are not kept, so each item is priced at its definition's
                        // current baseCost when loaded.
                        currentContent = StoreContent.Deserialize(stringContent, MetagameManager.instance.InventoryManager.GetItemDefinition, definition => definition.baseCost);
                        return currentContent;
                    }
                }

                // Reached when there is no context, the key is blank, or nothing is stored under
                // the key yet.
                currentContent = generator();
            }

            return currentContent;
        }

        /// <summary>
        /// Replaces the cached stock with a fresh generation; it is only persisted when Done is
        /// called.
        /// </summary>
        public void ReRoll()
        {
            currentContent = generator();
        }

        /// <summary>
        /// Needs GetContent or ReRoll to have run first; with currentContent still null, Serialize
        /// is called on null and throws.
        /// </summary>
        public void Done()
        {
            if (context != null && !string.IsNullOrWhiteSpace(key))
            {
                context.SetObject(key, currentContent.Serialize());
            }
        }
    }
}
