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
    [Collection("Engine resources")]
    public class Inventory
    {
        // Item scripts that hold the rules the shipped potion doesn't: a stack of other items to fill the bag
        // and an item used at once when taken (autoConsume). Registered beside the shipped items.
        private const string moreItems = @"
itemsHelper:RegisterItem('gold', { baseCost = 0, autoConsume = true, mapUseHandler = function(item, hero) print('gold used') end })
for i = 1, 12 do itemsHelper:RegisterItem('rock' .. i, { baseCost = 1 }) end
";

        private static void WithItems(Dictionary<string, string> files, Action<IInventoryManager> use)
        {
            Metagame.Run(files, metagame => use(metagame.InventoryManager));
        }

        // The shipped potion heals the hero it is used on by 10 and is used up.
        [Fact]
        public void ItemsFromLuaAreAddedUsedKeptInTheRunSaveAndTrashed()
        {
            Metagame.Run(metagame =>
            {
                var inventory = metagame.InventoryManager;
                var potion = inventory.GetItemDefinition("potion");
                Assert.Equal(20, potion.baseCost);
                Assert.True(potion.targetUnit);
                Assert.Empty(inventory.Inventory);

                inventory.AddItem("potion");
                inventory.AddItem("potion");
                var held = Assert.Single(inventory.Inventory);
                Assert.Equal(2, held.quantity);

                // Using, as UIInventoryItem.UseItem does: the item's own handler on its target, then the consumed ones go.
                var hero = metagame.HeroManager.AddHero("gerald1");
                hero.DoDamage(15);
                held.itemDefinition.mapUseHandler(held, hero);
                inventory.RemoveConsumedItems();
                Assert.Equal(15f, hero.stats.GetStatValue("health"));
                Assert.Equal(1, Assert.Single(inventory.Inventory).quantity);

                // The run save keeps the item, and a new metagame restores it onto its Lua definition.
                metagame.SaveGameManager.Save();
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
            WithItems(new Dictionary<string, string> { ["Balance/Items/more.lua"] = moreItems }, inventory =>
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

        // Loot rules the shipped store table doesn't use: quantities, oneOf by slots, chance, a named list,
        // with items of a second variant of the items.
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
            WithItems(new Dictionary<string, string>
            {
                ["Balance/LootTables/loot.lua"] = lootTables,
                ["Balance/Items/more.lua"] = moreItems + "itemsHelper:RegisterItem('bomb', { baseCost = 10 })",
            }, inventory =>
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

        // A store whose loot table gives nothing keeps its empty stock: the next visit reads it back from the
        // node instead of failing.
        [Fact]
        public void EmptyStoreStockIsReadBackOnTheNextVisit()
        {
            Metagame.Run(metagame =>
            {
                var helper = new CinematicMapHelper();
                var lootTable = new MoonSharp.Interpreter.Script().DoString("return { }").Table;
                var node = new AbilityContext();
                var store = helper.StoreContentProvider(node, "store", lootTable);
                Assert.Empty(store.GetContent().content);
                store.Done();
                Assert.Empty(helper.StoreContentProvider(node, "store", lootTable).GetContent().content);
            });
        }

        [Fact]
        public void StoreSpendsLootAndKeepsItsStockUntilRerolled()
        {
            Metagame.Run(metagame =>
            {
                var inventory = metagame.InventoryManager;
                var guild = metagame.GuildManager;
                guild.AddLoot(50);
                // The merchant's store, as its quest's ShowStoreNew makes it: the provider of the node's context
                // for the shipped 'store' table, each item priced at its base cost. Its generator is counted.
                var helper = new CinematicMapHelper();
                var lootTable = new MoonSharp.Interpreter.Script().DoString("return { { type = 'itemList', id = 'store' } }").Table;
                var node = new AbilityContext();
                int generated = 0;
                Func<PersistentStoreContentProvider> open = () =>
                {
                    var provider = (PersistentStoreContentProvider)helper.StoreContentProvider(node, "store", lootTable);
                    var generate = provider.generator;
                    provider.generator = () =>
                    {
                        generated++;
                        return generate();
                    };
                    return provider;
                };
                var store = open();

                // Buying, as UIStorePanel.BuyItem does once its button is enabled.
                var offer = store.GetContent().content[0];
                Assert.Equal(1, offer.quantity);
                inventory.AddItem(offer.item.id);
                offer.Consume();
                guild.AddLoot(-offer.price);
                Assert.Equal(30, guild.GetLoot());
                Assert.Equal(1, inventory.GetItem("potion").quantity);

                // Leaving the node keeps the stock; coming back finds it bought out.
                store.Done();
                var back = open();
                var stock = back.GetContent().content;
                Assert.Equal(1, generated);
                Assert.Equal(new[] { "potion" }, stock.Select(item => item.item.id));
                Assert.Equal(new[] { 0 }, stock.Select(item => item.quantity));
                Assert.Equal(new[] { 20 }, stock.Select(item => item.price));

                back.ReRoll();
                Assert.Equal(2, generated);
                Assert.Equal(1, back.GetContent().content[0].quantity);
            });
        }
    }
}
