using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Services.Persistence;
using Xunit;
using Path = System.IO.Path;

namespace Legends.Tests
{
    // MetagameManager.instance as the game builds it: every manager, the script manager and the Lua loaders, on a
    // temporary resources root with the least balance data the managers read plus the test's own files, and a
    // temporary save folder. The instance, the roots and the storage cache are put back afterwards.
    internal static class TestMetagame
    {
        private static readonly Dictionary<string, string> leastBalance = new Dictionary<string, string>
        {
            ["Balance/HeroRoster/HeroRoster.json"] = "{ \"legends\": [], \"companions\": [] }",
            ["Balance/Upgrades/UpgradesConfig.json"] = "{ \"categories\": [] }",
            ["Balance/Achievements/AchievementsConfig.json"] = "{ \"achievements\": [] }",
            ["Balance/Adventures/AdventuresConfig.json"] = "{ \"adventures\": [ { \"id\": \"tutorial\" } ] }",
            ["Balance/Arena/ArenaDiversifiers.json"] = "{ \"diversifiers\": [] }",
            ["Balance/Configs/Config.lua"] = "return {}",
        };

        public static void Run(Dictionary<string, string> files, Action use)
        {
            var previousRoot = UnityEngine.Engine.ResourcesRoot;
            var previousPersistent = UnityEngine.Engine.PersistentDataPath;
            var folder = Path.Combine(Path.GetTempPath(), "legends-metagame-" + Guid.NewGuid().ToString("N"));
            foreach (var file in leastBalance.Concat(files.Where(f => !leastBalance.ContainsKey(f.Key))))
            {
                var text = files.TryGetValue(file.Key, out var own) ? own : file.Value;
                var path = Path.Combine(folder, "Resources", file.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text);
            }
            Directory.CreateDirectory(Path.Combine(folder, "Saves"));
            UnityEngine.Engine.ResourcesRoot = Path.Combine(folder, "Resources");
            UnityEngine.Engine.PersistentDataPath = Path.Combine(folder, "Saves");
            Storage.InvalidateCache();
            MetagameManager.instance = null;
            try
            {
                use();
            }
            finally
            {
                MetagameManager.instance = null;
                Storage.InvalidateCache();
                UnityEngine.Engine.ResourcesRoot = previousRoot;
                UnityEngine.Engine.PersistentDataPath = previousPersistent;
                Directory.Delete(folder, true);
            }
        }
    }

    [Collection("Engine resources")]
    public class Inventory
    {
        // Item scripts as the balance Lua registers them through the loader's "itemsHelper".
        private const string items = @"
itemsHelper.RegisterItem('potion', {
    icon = 'potion', baseCost = 30, targetUnit = true, parameters = { heal = 5 },
    mapUseHandler = function(item, hero) item.Consume() end,
})
itemsHelper.RegisterItem('bomb', { baseCost = 10, mapUseHandler = function(item, hero) item.Consume() end })
itemsHelper.RegisterItem('gold', { baseCost = 0, autoConsume = true, mapUseHandler = function(item, hero) print('gold used') end })
for i = 1, 12 do itemsHelper.RegisterItem('rock' .. i, { baseCost = 1 }) end
";

        private static void WithItems(Dictionary<string, string> more, Action<IInventoryManager> use)
        {
            var files = new Dictionary<string, string>(more) { ["Balance/Items/items.lua"] = items };
            TestMetagame.Run(files, () => use(MetagameManager.instance.InventoryManager));
        }

        [Fact]
        public void ItemsFromLuaAreAddedUsedKeptInTheRunSaveAndTrashed()
        {
            WithItems(new Dictionary<string, string>(), inventory =>
            {
                var potion = inventory.GetItemDefinition("potion");
                Assert.Equal(30, potion.baseCost);
                Assert.True(potion.targetUnit);
                Assert.Equal(5, potion.parameters["heal"]);
                Assert.Empty(inventory.Inventory);

                inventory.AddItem("potion");
                inventory.AddItem("potion");
                inventory.AddItem("bomb");
                var held = Assert.Single(inventory.Inventory, item => item.itemDefinition.id == "potion");
                Assert.Equal(2, held.quantity);

                // Using, as UIInventoryItem.UseItem does: the item's own handler, then the consumed ones go.
                var bomb = inventory.GetItem("bomb");
                bomb.itemDefinition.mapUseHandler(bomb, null);
                held.itemDefinition.mapUseHandler(held, null);
                inventory.RemoveConsumedItems();
                Assert.False(inventory.HasItemInInventory("bomb"));
                Assert.Equal(1, Assert.Single(inventory.Inventory).quantity);

                // The run save keeps the item, and a new metagame restores it onto its Lua definition.
                MetagameManager.instance.SaveGameManager.Save();
                MetagameManager.instance = null;
                inventory = MetagameManager.instance.InventoryManager;
                var restored = Assert.Single(inventory.Inventory);
                Assert.Equal(1, restored.quantity);
                Assert.Same(inventory.GetItemDefinition("potion"), restored.itemDefinition);

                // Trashing, as UIInventoryItem.OnClickTrashButton does, drops the whole stack.
                inventory.AddItem("potion");
                restored.quantity = 0;
                inventory.RemoveConsumedItems();
                Assert.Empty(inventory.Inventory);
            });
        }

        [Fact]
        public void FullInventoryTakesOnlyItemsItHoldsOrUsesAtOnce()
        {
            WithItems(new Dictionary<string, string>(), inventory =>
            {
                for (int i = 1; i <= inventory.InventorySize; i++)
                {
                    Assert.True(inventory.HasRoom("rock" + i));
                    inventory.AddItem("rock" + i);
                }

                Assert.False(inventory.HasRoom("potion"));
                inventory.AddItem("potion");
                Assert.False(inventory.HasItemInInventory("potion"));

                Assert.True(inventory.HasRoom("rock1"));
                inventory.AddItem("rock1");
                Assert.Equal(2, inventory.GetItem("rock1").quantity);

                var logs = new List<string>();
                UnityEngine.Application.LogCallback log = (text, stack, type) => logs.Add(text);
                UnityEngine.Application.logMessageReceived += log;
                try
                {
                    Assert.True(inventory.HasRoom("gold"));
                    inventory.AddItem("gold");
                }
                finally
                {
                    UnityEngine.Application.logMessageReceived -= log;
                }
                Assert.Contains("gold used", logs);
                Assert.Null(inventory.GetItem("gold"));
                Assert.Equal(inventory.InventorySize, inventory.Inventory.Count);

                Assert.Throws<Exception>(() => inventory.AddItem("feather"));
            });
        }

        private const string lootTables = @"
return {
    {
        id = 'adventure-store-woods',
        items = {
            { type = 'item', id = 'potion', quantity = function() return 2 end },
            { type = 'oneOf', items = { { type = 'item', id = 'bomb', slots = 3 }, { type = 'item', id = 'rock1' } } },
            { type = 'anyOf', items = { { type = 'item', id = 'rock2', chance = 0 } } },
            { type = 'itemList', id = 'extras' },
        },
    },
    { id = 'extras', items = { { type = 'item', id = 'potion' } } },
}";

        [Fact]
        public void LootTableFromLuaRollsItsRules()
        {
            WithItems(new Dictionary<string, string> { ["Balance/LootTables/store.lua"] = lootTables }, inventory =>
            {
                var table = inventory.GetLootTable("adventure-store-woods");
                UnityEngine.Random.InitState(7);
                int bombs = 0;
                for (int roll = 0; roll < 400; roll++)
                {
                    var loot = table.Get().GetItems().ToDictionary(item => item.itemId, item => item.quantity);
                    // Two from the table itself and one from the list it names, which is defined after it.
                    Assert.Equal(3, loot["potion"]);
                    Assert.False(loot.ContainsKey("rock2"));
                    Assert.Equal(1, loot.GetValueOrDefault("bomb") + loot.GetValueOrDefault("rock1"));
                    bombs += loot.GetValueOrDefault("bomb");
                }
                // Slots 3 to 1: about three rolls in four pick the bomb.
                Assert.InRange(bombs, 260, 340);
            });
        }

        [Fact]
        public void StoreSpendsLootAndKeepsItsStockUntilRerolled()
        {
            WithItems(new Dictionary<string, string>(), inventory =>
            {
                var guild = MetagameManager.instance.GuildManager;
                guild.AddLoot(50);
                var potion = inventory.GetItemDefinition("potion");
                var bomb = inventory.GetItemDefinition("bomb");
                // As the adventure's store is generated: each rolled item priced at its base cost.
                int generated = 0;
                Func<StoreContent> generator = () =>
                {
                    generated++;
                    return new StoreContent
                    {
                        content = new List<StoreContent.StoreItem>
                        {
                            new StoreContent.StoreItem { item = potion, price = potion.baseCost, quantity = 2 },
                            new StoreContent.StoreItem { item = bomb, price = bomb.baseCost, quantity = 1 },
                        }
                    };
                };
                var node = new AbilityContext();
                var store = new PersistentStoreContentProvider { key = "store", context = node, generator = generator };

                // Buying, as UIStorePanel.BuyItem does once its button is enabled.
                var offer = store.GetContent().content[0];
                inventory.AddItem(offer.item.id);
                offer.Consume();
                guild.AddLoot(-offer.price);
                Assert.Equal(20, guild.GetLoot());
                Assert.Equal(1, inventory.GetItem("potion").quantity);

                // Leaving the node keeps the stock; coming back finds it, priced at the items' base cost.
                store.Done();
                var back = new PersistentStoreContentProvider { key = "store", context = node, generator = generator };
                var stock = back.GetContent().content;
                Assert.Equal(1, generated);
                Assert.Equal(new[] { "potion", "bomb" }, stock.Select(item => item.item.id));
                Assert.Equal(new[] { 1, 1 }, stock.Select(item => item.quantity));
                Assert.Equal(new[] { 30, 10 }, stock.Select(item => item.price));

                back.ReRoll();
                Assert.Equal(2, generated);
                Assert.Equal(2, back.GetContent().content[0].quantity);
            });
        }
    }
}
