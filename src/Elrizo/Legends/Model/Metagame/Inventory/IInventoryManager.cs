    /*
     * Declares the inventory. Item definitions are registered and read by id, and items are added,
     * checked, consumed and removed. It also offers a room check and size, loot tables by id, and
     * Save and Load through InventoryManager.InventorySave.
     */
    using System.Collections.Generic;
    using Elrizo.Legends.Model.Metagame.Map.Loot;

    namespace Elrizo.Legends.Model.Metagame.Inventory
    {
        public interface
            IInventoryManager
        {
            void RegisterItemDefinition(ItemDefinition itemDefinition);

            ItemDefinition GetItemDefinition(string id);

            List<ItemDefinition> GetAllItemDefinitions();

            ItemInstance GetItem(string itemDefinitionId);

            void AddItem(string itemDefinitionId);

            /// <summary>
            /// Consuming and removing are separate calls: ConsumeInventoryItem takes an item id,
            /// and RemoveConsumedItems takes none.
            /// </summary>
            void RemoveConsumedItems();

            bool HasItemInInventory(string itemId);

            bool HasRoom(string id);

            void ConsumeInventoryItem(string itemId);
            int InventorySize { get; }

            List<ItemInstance> Inventory { get; }

            LootTable GetLootTable(string id);
            void AddLootTable(string id, LootTable lootTable);

            InventoryManager.InventorySave Save();
            void Load(InventoryManager.InventorySave save);
        }
    }
