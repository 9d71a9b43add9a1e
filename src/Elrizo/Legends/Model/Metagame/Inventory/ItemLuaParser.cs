/*
 * Lets MoonSharp scripts define items: a script calls RegisterItem with an id and a table,
 * ParseItem reads the table's fields into an ItemDefinition, and the result is passed to
 * registerAction. Init must register the exposed types and the callback shapes with the
 * interpreter before scripts can pass functions as the use and target-check handlers.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Utils;
using MoonSharp.Interpreter;

namespace Elrizo.Legends.Model.Metagame.Inventory
{
    public class ItemLuaParser
    {
        [MoonSharpHidden]
        public Action<ItemDefinition> registerAction; 
        
        [MoonSharpHidden]
        public static void Init()
        {
            UserData.RegisterType<ItemLuaParser>(InteropAccessMode.Default);
            UserData.RegisterType<ItemDefinition>(InteropAccessMode.Default);
            UserData.RegisterType<ItemInstance>(InteropAccessMode.Default);
            
            ScriptHelper.RegisterSimpleAction<ItemInstance, object>();
            ScriptHelper.RegisterSimpleFunc<ItemInstance, object, bool>();
        }

        public void RegisterItem(string id, Table table)
        {
            var itemDefinition = ParseItem(id, table);

            // registerAction must be assigned before any script registers an item.
            registerAction.Invoke(itemDefinition);
        }

        [MoonSharpHidden]
        public ItemDefinition ParseItem(string id, Table table)
        {
            return new ItemDefinition()
            {
                id = id,
                icon = table.TableValue<string>("icon"),
                canBeStacked = true,
                baseCost = table.TableValue<int>("baseCost"),
                autoConsume = table.TableValue<bool>("autoConsume"),
                targetUnit = table.TableValue<bool>("targetUnit"),
                mapUseHandler = table.TableValue<Action<ItemInstance, object>>("mapUseHandler"),
                mapCanUseOnTarget = table.TableValue<Func<ItemInstance, object, bool>>("mapCanUseOnTarget"),
                parameters = table.TableValue<Dictionary<string, int>>("parameters", new Dictionary<string, int>() )
            };
        }
    }
}
