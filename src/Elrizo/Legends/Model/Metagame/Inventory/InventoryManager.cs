/*
 * Keeps the item definition registry, named loot tables and the player's list of held item stacks,
 * one ItemInstance per definition id. Definitions are registered first; Load then rebuilds the
 * list from an InventorySave by looking up each archetype, and Save maps it back to ids,
 * archetypes and quantities. The list stays null until Load runs and again after Unload, so the
 * lookup, add and consume methods need a loaded inventory. Adding an item stacks onto an existing
 * entry, runs the use handler at once when its definition auto-consumes, and otherwise takes one
 * of twelve slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Map.Loot;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Inventory {

    public class InventoryManager : IInventoryManager
    {

        public Dictionary<string, ItemDefinition> itemDefinitions = new Dictionary<string, ItemDefinition>();
        
        public List<ItemInstance> inventory;

        private Dictionary<string, LootTable> namedLootTables = new Dictionary<string, LootTable>();
        
        public void Init()
        {
            
        }

        public void RegisterItemDefinition(ItemDefinition itemDefinition)
        {
            // A duplicate id is logged and ignored, so the first definition registered under an id
            // stays in place.
            if (itemDefinitions.ContainsKey(itemDefinition.id))
            {
                Debug.LogErrorFormat("Inventory: Trying to register an itemdefinition that already exists: {0}",
                    itemDefinition.id);
                return;
            }

            itemDefinitions.Add(itemDefinition.id, itemDefinition);
        }

        public ItemDefinition GetItemDefinition(string id)
        {
            // Unknown ids throw rather than return null, so AddItem, HasRoom and Load all fail on
            // an id that was never registered.
            var ret = itemDefinitions.GetValueOrDefault(id, null);
            
            if (ret != null)
            {
                return ret;
            }

            throw new System.Exception("Items: Could not find item " + id);
        }

        public List<ItemDefinition> GetAllItemDefinitions()
        {
            return itemDefinitions.Values.ToList();
        }

        public void RemoveConsumedItems()
        {
            inventory.RemoveAll((instance => instance.Consumed));
        }

        public ItemInstance GetItem(string itemDefinitionId)
        {
            return inventory.FirstOrDefault((instance => instance.itemDefinition.id == itemDefinitionId));
        }

        public void AddItem(string itemDefinitionId)
        {
            var instance = GetItem(itemDefinitionId);

            // An item already held only raises its stack count, with no slot check and no
            // auto-consume handling.
            if (instance != null)
            {
                instance.quantity++;
                return;
            }

            instance = new ItemInstance()
            {
                itemDefinition = GetItemDefinition(itemDefinitionId),
                quantity = 1
            };

            // Auto-consumed items are never stored: the use handler runs once with a null target
            // and the new instance is dropped.
            if (instance.itemDefinition.autoConsume)
            {
                instance.itemDefinition.mapUseHandler.Invoke(instance, null);
                return;
            }
            
            // With InventorySize at 12, a thirteenth distinct item is not added and only a warning
            // is logged.
            if (inventory.Count < InventorySize)
            {
                inventory.Add(instance);
                return;
            }

            Debug.LogWarningFormat("Inventory: discarding items because the inventory is full {0}",
                itemDefinitionId);
        }

        public bool HasRoom(string itemDefinitionId)
        {
            var currentInstance = GetItem(itemDefinitionId);
            var itemDefinition = GetItemDefinition(itemDefinitionId);

            // Follows AddItem's branches: a held stack or an auto-consumed item always fits, while
            // a new stack needs a free slot.
            if (currentInstance != null)
            {
                return true;
            }

            if (itemDefinition.autoConsume)
            {
                return true;
            }

            return inventory.Count < InventorySize;
        }

        public bool HasItemInInventory(string itemId)
        {
            var item = inventory.FirstOrDefault(instance => instance.itemDefinition.id == itemId);
            return item != null && item.quantity > 0;
        }

        public void ConsumeInventoryItem(string itemId)
        {
            var item = inventory.FirstOrDefault(instance => instance.itemDefinition.id == itemId);

            if (item != null)
            {
                // Unknown ids change nothing; a stack brought to zero leaves the list in the sweep
                // that follows, e.g. quantity 1 becomes 0 and the entry is removed.
                item.quantity--;
            }

            RemoveConsumedItems();
        }

        public List<ItemInstance> Inventory
        {
            get
            {
                return inventory;
            }
        }

        public int InventorySize => 12;
        
        public LootTable GetLootTable(string id)
        {
            return namedLootTables.GetValueOrDefault(id,null);
        }

        public void AddLootTable(string id, LootTable lootTable)
        {
            // Dictionary.Add throws when the id is already present, unlike RegisterItemDefinition,
            // which only logs.
            namedLootTables.Add(id, lootTable);
        }

        [Serializable]
        public class InventoryItemSave
        {
            public string id;
            public string itemArchetype;
            public int quantity;
        }
        
        [Serializable]
        public class InventorySave
        {
            public List<InventoryItemSave> inventory = new List<InventoryItemSave>();
        }

        public InventorySave Save()
        {
            return new InventorySave()
            {
                inventory = inventory.Select((instance => new InventoryItemSave()
                {
                    id = instance.id,
                    itemArchetype = instance.itemDefinition.id,
                    quantity = instance.quantity
                })).ToList()
            };
        }

        public void Load(InventorySave save)
        {
            // Replaces the whole list; an archetype with no registered definition throws before
            // the assignment, leaving the previous list in place.
            inventory = save.inventory.Select((itemSave => new ItemInstance()
            {
                id = itemSave.id,
                quantity = itemSave.quantity,
                itemDefinition = GetItemDefinition(itemSave.itemArchetype)
            })).ToList();
        }

        public void Unload()
        {
            // Lookups, adds and consumes need another Load before they run again.
            inventory = null;
        }
    }
}
