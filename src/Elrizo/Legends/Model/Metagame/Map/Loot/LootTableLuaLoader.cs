/*
 * Builds a LootTable generator tree from MoonSharp Lua tables. Each entry table names its kind in
 * "type", which selects one of the registered parsers, and may give a "quantity" function. Nested
 * "items" tables are parsed recursively through ParseGenerator. The top-level table is a plain
 * list of entries, treated as allOf with quantity 1.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using MoonSharp.Interpreter;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Map.Loot {
    
    public class LootTableLuaLoader {
        /// <summary>
        /// Copied into each itemList generator as it is parsed, so it must be set before
        /// ParseLootTable; reassigning it later does not reach generators already built.
        /// </summary>
        public Func<string, ILootItemGenerator> sublistGeneratorProvider;
            
        /// <summary>
        /// Maps the "type" string to its parser; each parser receives the entry table and that
        /// entry's quantity function.
        /// </summary>
        private Dictionary<string, Func<Table, Func<int>, ILootItemGenerator>> parsers
            = new Dictionary<string, Func<Table, Func<int>, ILootItemGenerator>>();

        public LootTableLuaLoader() {
            parsers.Add("item", SimpleParser);
            parsers.Add("allOf", AllOfParser);
            parsers.Add("oneOf", OneOfParser);
            parsers.Add("anyOf", AnyOfParse);
            parsers.Add("itemList", ItemListParser);
        }
            
        public LootTable ParseLootTable(Table table) {
            return new LootTable(ImplicitAllOfParser(table, () => 1));
        }

        private ILootItemGenerator ParseGenerator(Table table) {
            // Quantity is a Lua-supplied function rather than a number; when it is absent, a
            // function returning 1 is used.
            var quantity = table.TableValue<Func<int>>("quantity") ?? (()=>1);
            var typeId = table.TableValue<string>("type");
            var parser = parsers.GetValueOrDefault(typeId);
            return parser(table, quantity);
        }

        private ILootItemGenerator SimpleParser(Table table, Func<int> quantity) {
            var itemId = table.TableValue<string>("id");            
            return new LootItemGeneratorSimple {itemId = itemId, quantity = quantity};
        }
        
        private ILootItemGenerator ImplicitAllOfParser(Table table, Func<int> quantity) {
            var generators = new List<ILootItemGenerator>();
            // Every value must be a table describing one entry; each is parsed through
            // ParseGenerator.
            foreach (var val in table.Values) {
                var generator = ParseGenerator(val.Table);
                generators.Add(generator);
            }
                
            return new LootItemGeneratorAllOf {itemsGenerators = generators, quantity = quantity};
        }
        
        private ILootItemGenerator AllOfParser(Table table, Func<int> quantity) {
            var items = table.Get("items").Table;
            return ImplicitAllOfParser(items, quantity);
        }
        
        private ILootItemGenerator OneOfParser(Table table, Func<int> quantity) {
            var items = table.Get("items").Table;
            var generators = new List<LootItemGeneratorOneOf.Data>();
            foreach (var val in items.Values) {
                var generator = ParseGenerator(val.Table);
                // slots defaults to 1, so entries that leave it out all get the same value.
                var slots = val.Table.TableValue<int>("slots", 1);
                var data = new LootItemGeneratorOneOf.Data() { generator = generator, slots = slots };                
                generators.Add(data);
            }
                
            return new LootItemGeneratorOneOf {generators = generators, quantity = quantity};
        }
        
       
        private ILootItemGenerator AnyOfParse(Table table, Func<int> quantity) {
            var items = table.Get("items").Table;
            var generators = new List<LootItemGeneratorAnyOf.Data>();
            foreach (var val in items.Values) {
                var generator = ParseGenerator(val.Table);
                // chance defaults to 1, the top of the Random.Range roll in
                // LootItemGeneratorAnyOf, so an entry without a chance passes nearly every time.
                var chance = val.Table.TableValue<float>("chance", 1);
                var data = new LootItemGeneratorAnyOf.Data() { generator = generator, chance = chance };                
                generators.Add(data);
            }
                
            return new LootItemGeneratorAnyOf {generators = generators, quantity = quantity};
        }
        
        /// <summary>
        /// Stores only the list id; the referenced list is found through sublistGeneratorProvider
        /// when loot is generated.
        /// </summary>
        private ILootItemGenerator ItemListParser(Table table, Func<int> quantity) {
            var listId = table.TableValue<string>("id");            
            return new LootItemGeneratorSublist()
                {listId = listId, lootGeneratorProvider = sublistGeneratorProvider, quantity = quantity};
        }
    }
}
