/*
 * Runs the Lua balance scripts in one MoonSharp script and turns them into quest definitions, loot
 * tables, map modifiers and item definitions. Init loads the script folders into the script
 * manager and registers the CLR types and delegate shapes that Lua code touches. LoadData then
 * works with those same folders. It creates a script, publishes helper objects as globals and runs
 * the Config file. Next it runs the custom functions, loot tables, modifiers and items, and
 * finally the quest definition files. Because every file shares one script, later files can use
 * globals that earlier ones set. Quests reach the returned dictionary only through
 * Helper.AddQuest.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Map.Loot;
using Elrizo.Legends.Model.Metagame.Common;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map.Logic;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using PriorityAndSlots = Elrizo.Legends.View.Map.EmergentEventManager.PriorityAndSlots;
using Elrizo.Legends.View.Map.Screens.Darkness;
using Elrizo.Legends.View.Map.Visuals;
using Elrizo.Localization;
using JetBrains.Annotations;
using MoonSharp.Interpreter;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Map.Quests.Lua
{
    public class LuaMapQuestDefinitionLoader : IMapQuestDefinitionLoader
    {
        /// <summary>
        /// Runtime switch for ValidateQuest. That method also needs an editor build to exist at
        /// all.
        /// </summary>
        public static bool VALIDATE_QUESTS = false;
        /// <summary>
        /// Dependencies are public fields that the creator assigns. scriptManager must be set
        /// before Init. The other three are used only by LoadData and the loaders it calls.
        /// </summary>
        public IScriptManager scriptManager;
        public IMapManager mapManager;
        public IInventoryManager inventoryManager;
        public IHeroManager heroManager;

        /// <summary>
        /// ValidateQuest reads this static as the quest whose declared encounters it checks. Every
        /// loader instance shares it.
        /// </summary>
        public static MapQuestDefinition currentQuestDefinition;

        public void Init()
        {
            // LoadData later lists and runs the files in these same folders, apart from Configs,
            // whose Config file it runs by name.
            scriptManager.LoadScripts("Balance/QuestsDefinitions");
            scriptManager.LoadScripts("Balance/Configs");
            scriptManager.LoadScripts("Balance/LootTables");
            scriptManager.LoadScripts("Balance/MapModifiers");
            scriptManager.LoadScripts("Balance/Items");
            scriptManager.LoadScripts("Balance/QuestsCustomFunctions");

            // The types are registered in the default mode. NoReflectionAllowed needs a prebuilt
            // descriptor for each type and none is built here, so MoonSharp refused every such
            // registration ("Can't create a StandardUserDataDescriptor under a NoReflectionAllowed
            // access mode") and the metagame could not start.
            UserData.RegisterType<Helper>(InteropAccessMode.Default);
            UserData.RegisterType<MapQuestDefinition>(InteropAccessMode.Default);
            UserData.RegisterType<QuestCondition>(InteropAccessMode.Default);

            // Enums are registered so Lua can read their values. LoadData also publishes
            // MapQuestType as a static global.
            UserData.RegisterType<MapQuestType>(InteropAccessMode.Default);
            UserData.RegisterType<MapQuestStatus>(InteropAccessMode.Default);

            UserData.RegisterType<Cinematic>(InteropAccessMode.Default);
            UserData.RegisterType<CinematicItem>(InteropAccessMode.Default);
            UserData.RegisterType<CinematicMapHelper>(InteropAccessMode.Default);
            UserData.RegisterType<Vector3>(InteropAccessMode.Default);
            UserData.RegisterType<GameObject>(InteropAccessMode.Default);
            UserData.RegisterType<AbilityContext>(InteropAccessMode.Default);
            UserData.RegisterType<SerializableAbilityContext>(InteropAccessMode.Default);

            UserData.RegisterType<Color>(InteropAccessMode.Default);
            // Registering Color as user data is what lets LoadData publish it as the static
            // "Color" global.
            ScriptHelper.RegisterSimpleFunc<Color>();

            ScriptHelper.RegisterSimpleFunc<Vector3>();
            ScriptHelper.RegisterSimpleFunc<bool>();
            ScriptHelper.RegisterSimpleFunc<float>();
            ScriptHelper.RegisterSimpleFunc<int>();
            ScriptHelper.RegisterSimpleFunc<List<Vector3>>();
            ScriptHelper.RegisterSimpleFunc<string>();
            ScriptHelper.RegisterSimpleFunc<List<string>>();
            ScriptHelper.RegisterSimpleFunc<List<GameObject>>();
            ScriptHelper.RegisterSimpleFunc<MapQuestDefinition>();
            ScriptHelper.RegisterSimpleAction();
            ScriptHelper.RegisterSimpleAction<AbilityContext>();
            
            ScriptHelper.RegisterSimpleFunc<Dictionary<string, System.Action<AbilityContext>>>();
            ScriptHelper.RegisterDictionary<string, System.Func<AbilityContext>>();
            ScriptHelper.RegisterSimpleFunc<Hero,int>();
            ScriptHelper.RegisterSimpleAction<bool>();

            //DIALOGS
            UserData.RegisterType<DialogLuaHelperLoader.Helper>(InteropAccessMode.Default);
            UserData.RegisterType<Dialog>(InteropAccessMode.Default);
            UserData.RegisterType<DialogNode>(InteropAccessMode.Default);
            UserData.RegisterType<DialogNode.DialogNodeType>(InteropAccessMode.Default);
            ScriptHelper.RegisterSimpleFunc<Dialog, DialogNode, bool>();
            ScriptHelper.RegisterSimpleFunc<Dialog, DialogNode, string>();
            ScriptHelper.RegisterSimpleAction<Dialog>();
            ScriptHelper.RegisterSimpleAction<Dialog, DialogNode>();

            UserData.RegisterType<IGuildManager>(InteropAccessMode.Default);
            UserData.RegisterType<MapNodeDataComponent>(InteropAccessMode.Default);
            UserData.RegisterType<MapNodeNeighbourComponent>(InteropAccessMode.Default);
            UserData.RegisterType<MapNodeRuntimeComponent>(InteropAccessMode.Default);

            ScriptHelper.RegisterSimpleFunc<MapQuestStatus, bool>();
            ScriptHelper.RegisterSimpleFunc<MapNodeDataComponent, bool>();
            UserData.RegisterType<List<MapNodeDataComponent>>(InteropAccessMode.Default);
			
            UserData.RegisterType<ResultProvider>(InteropAccessMode.Default);
            UserData.RegisterType<ResultLuaHelper.LuaResultProvider>(InteropAccessMode.Default);
            ScriptHelper.RegisterSimpleFunc<ResultProvider>();
            UserData.RegisterType<Result>(InteropAccessMode.Default);
            UserData.RegisterType<List<Result>>(InteropAccessMode.Default);
            ScriptHelper.RegisterDictionary<string, object>();
            ScriptHelper.RegisterSimpleFunc<Dictionary<string, object>>();

            UserData.RegisterType<Hero>(InteropAccessMode.Default);
            UserData.RegisterType<HeroDefinition>(InteropAccessMode.Default);
            UserData.RegisterType<Elrizo.Legends.Model.Game.Units.UnitDefinition>(InteropAccessMode.Default);
            UserData.RegisterType<List<Hero>>(InteropAccessMode.Default);
            ScriptHelper.RegisterSimpleAction<List<Hero>>();

            UserData.RegisterType<Challenge>(InteropAccessMode.Default);
            UserData.RegisterType<RandomChallenge>(InteropAccessMode.Default);

            UserData.RegisterType<StoreContent>(InteropAccessMode.Default);
            ScriptHelper.RegisterSimpleFunc<StoreContent>();

            UserData.RegisterType<IStoreContentProvider>(InteropAccessMode.Default);
            ScriptHelper.RegisterSimpleFunc<IStoreContentProvider>();

            UserData.RegisterType<PersistentStoreContentProvider>(InteropAccessMode.Default);

            UserData.RegisterType<MapNodeVisual>(InteropAccessMode.Default);
            UserData.RegisterType<List<string>>(InteropAccessMode.Default);
            UserData.RegisterType<List<MapQuestStatus>>(InteropAccessMode.Default);
            
            ScriptHelper.RegisterSimpleAction<object>();
            ScriptHelper.RegisterSimpleAction<System.Collections.IList>();
            UserData.RegisterType<List<object>>(InteropAccessMode.Default);
            UserData.RegisterType<System.Collections.IList>(InteropAccessMode.Default);
            
            UserData.RegisterType<PriorityAndSlots>(InteropAccessMode.Default);

            ScriptHelper.RegisterSimpleFunc<PriorityAndSlots>();
            ScriptHelper.RegisterSimpleFunc<int[]>();
            ScriptHelper.RegisterSimpleFunc<int>();
            ScriptHelper.RegisterSimpleFunc<float>();
            ScriptHelper.RegisterSimpleFunc<Table>();
            
            UserData.RegisterType<DarknessBar>(InteropAccessMode.Default);

            // These static initialisers run only after every type and delegate shape above is
            // registered.
            MapLogicHelper.Init();
            MapModifierLuaParser.Init();
            ItemLuaParser.Init();
        }

        public Dictionary<string, MapQuestDefinition> LoadData()
        {
            // The helper gets this same instance as its quests field, so AddQuest calls made from
            // Lua fill the dictionary that is returned.
            Dictionary<string, MapQuestDefinition> result = new Dictionary<string, MapQuestDefinition>();
            // A single script instance is used for the config and every balance file, which is why
            // globals set by one file are visible to the next.
            var script = ScriptManager.CreateScript();
            scriptManager.DebuggerAttachToScript(script, "questScripts");

            Helper helper = new Helper();
            helper.quests = result;
            helper.mapManager = mapManager;
            script.Globals["helper"] = helper;
            // typeof(MapQuestType).Name makes the global name match the enum name, and
            // CreateStatic exposes its static members to Lua.
            script.Globals[typeof(MapQuestType).Name] =UserData.CreateStatic<MapQuestType>();

            DialogLuaHelperLoader.Helper dialogLoaderHelper = new DialogLuaHelperLoader.Helper();
            script.Globals["dialogs"] = dialogLoaderHelper;
            script.Globals["cinematicMapHelper"] = new CinematicMapHelper();
            script.Globals["DialogType"] = UserData.CreateStatic<DialogNode.DialogNodeType>();
            script.Globals["Color"] = UserData.CreateStatic<Color>();
            // Util.DiceRoll is exposed as a plain function from two ints to an int.
            script.Globals["dice"] = (System.Func<int, int, int>)Util.DiceRoll;
            script.Globals["logicHelper"] = new MapLogicHelper();

            const string configFile = "Config";
            Table config = null;
            // A config that fails to load is logged by file name and rethrown, so LoadData stops
            // before any balance file runs.
            try
            {
                Debug.LogFormat("SriptFile: {0}", configFile);
                var debugScriptPath = scriptManager.GetDebugScriptPath((string) configFile);
                config = script.DoFile((string) configFile, null, debugScriptPath).Table;
            }
            catch (System.Exception e)
            {
                Debug.LogFormat("Error while loading config {0}", configFile);
                throw e;
            }
            // The same config table is stored both as the Lua global "config" and, wrapped in a
            // ConfigContainer, on the map manager for C# code.
            script.Globals["config"] = config;

            var configContainer = new ConfigContainer(config);
            mapManager.Config = configContainer;

            // Localization functions and custom functions come first so later files can call them.
            // Loot tables, modifiers and items are in place before any quest file runs.
            SetupLocalizationFunctions(script);
            LoadCustomFunctions(script);
            LoadLootTables(script);
            LoadModifiers(script);
            LoadItems(script);
			
            // Quest files run last. If one throws, the whole load is abandoned and no partial
            // dictionary is returned.
            var scripts = scriptManager.GetScriptsInPath("Balance/QuestsDefinitions");
            foreach (string text in scripts)
            {
                try
                {
                    var debugScriptPath = scriptManager.GetDebugScriptPath((string) text);
                    script.DoFile((string)text, null, debugScriptPath);
                }
                catch (System.Exception e)
                {
                    Debug.LogFormat("Error while loading file {0}", text);
                    throw e;
                }
            }

            return result;
        }

        private void SetupLocalizationFunctions(Script script)
        {
            var localizationFuncs = new LocalizationFunctionsQuests();
            // Each localization function takes an int and a string and returns a string. They are
            // exposed under their C# names unchanged.
            script.Globals["__D"] = (System.Func<int, string, string>)localizationFuncs.__D;
            script.Globals["__R"] = (System.Func<int, string, string>)localizationFuncs.__R;
            script.Globals["__N"] = (System.Func<int, string, string>)localizationFuncs.__N;
            script.Globals["__UNDEFINED"] = (System.Func<int, string, string>)localizationFuncs.__UNDEFINED;
        }

        private void LoadLootTables(Script script)
        {
            var ltScripts = scriptManager.GetScriptsInPath("Balance/LootTables");
            // The lambda looks the id up in inventoryManager when it is invoked, not when it is
            // created. This lets a loot table name another table as a sub-generator.
            System.Func<string, ILootItemGenerator> subgeneratorProvider = (s) => inventoryManager.GetLootTable(s)
                .ItemGenerator;
            var luaLootTableLoader = new LootTableLuaLoader
            {
                sublistGeneratorProvider = subgeneratorProvider
            };

            foreach (string text in ltScripts)
            {
                try
                {
                    Debug.LogFormat("SriptFile-LootTables: {0}", text);
                    var debugScriptPath = scriptManager.GetDebugScriptPath(text);
                    // Each loot file must return a table whose values are tables with "id" and
                    // "items" fields; the keys are ignored. For example, returning {a = {id = "x",
                    // items = {...}}} registers table "x".
                    var loaded = script.DoFile(text, null, debugScriptPath).Table;
                    foreach (var lootDynV in loaded.Values)
                    {
                        var loot = lootDynV.Table;
                        var id = loot.TableValue<string>("id");
                        var items = loot.Get("items").Table;
                        LootTable itemsTable = luaLootTableLoader.ParseLootTable(items as Table);
                        Debug.LogFormat("Loading LootTable: {0}", id);
                        // Each parsed table is registered under its id as soon as it is read,
                        // before the next entry or file is processed.
                        inventoryManager.AddLootTable(id, itemsTable);
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogFormat("Error while loading file {0}", text);
                    throw e;
                }
            }
        }
        
        
        private void LoadModifiers(Script script)
        {
            var scripts = scriptManager.GetScriptsInPath("Balance/MapModifiers");
            // Lua modifier files reach this parser through the "modifiersHelper" global, and each
            // modifier is passed on to heroManager.RegisterMapModifier.
            MapModifierLuaParser parser = new MapModifierLuaParser{registerAction = heroManager.RegisterMapModifier};
            script.Globals["modifiersHelper"] = parser;

            foreach (string text in scripts)
            {
                try
                {
                    Debug.LogFormat("SriptFile-MapModifiers: {0}", text);
                    var debugScriptPath = scriptManager.GetDebugScriptPath(text);
                    script.DoFile(text, null, debugScriptPath);
                }
                catch (System.Exception e)
                {
                    Debug.LogFormat("Error while loading file {0}", text);
                    throw e;
                }
            }
        }

        private void LoadItems(Script script)
        {
            var scripts = scriptManager.GetScriptsInPath("Balance/Items");
            // Same pattern as modifiers: item files use "itemsHelper", and the parser forwards
            // each definition to inventoryManager.RegisterItemDefinition.
            ItemLuaParser parser = new ItemLuaParser {registerAction = this.inventoryManager.RegisterItemDefinition};
            script.Globals["itemsHelper"] = parser;

            foreach (string text in scripts)
            {
                try
                {
                    Debug.LogFormat("SriptFile-Items: {0}", text);
                    var debugScriptPath = scriptManager.GetDebugScriptPath(text);
                    script.DoFile(text, null, debugScriptPath);
                }
                catch (System.Exception e)
                {
                    Debug.LogFormat("Error while loading file {0}", text);
                    throw e;
                }
            }
        }

        private void LoadCustomFunctions(Script script)
        {
            var customScripts = scriptManager.GetScriptsInPath("Balance/QuestsCustomFunctions");
            // An empty "custom" table is installed before the custom function files run, so they
            // can add their functions as fields of it.
            script.Globals["custom"] = new Table(script);
            foreach (string customText in customScripts)
            {
                try
                {
                    Debug.LogFormat("SriptFile-QuestCustomFunctions: {0}", customText);
                    var debugScriptPath = scriptManager.GetDebugScriptPath(customText);
                    script.DoFile(customText, null, debugScriptPath);
                }
                catch (System.Exception e)
                {
                    Debug.LogFormat("Error while loading file {0}", customText);
                    throw e;
                }
            }
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method unless UNITY_EDITOR is
        /// defined. VALIDATE_QUESTS gates it again at runtime.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void ValidateQuest([NotNull] string scriptName, string debugScriptPath) {
            if (!VALIDATE_QUESTS) return;
            
            // Strips everything from "--" to the end of the line, including a "--" inside a string
            // literal, before the assignment pattern is tried.
            var commentRegex = new System.Text.RegularExpressions.Regex(@"--.*");
            var encounterCinematicRegex =
                new System.Text.RegularExpressions.Regex(@"cinematicMapHelper\.CurrentQuestStatus\(\)\.encounters\s*=\s*(.*{.*)");
            // Picks out quoted ids made only of letters, digits and underscores. From the example
            // above, encSet gets orc_camp and bridge.
            var encListRegex = new System.Text.RegularExpressions.Regex(@"[""']([A-Za-z0-9_]*)[""']");
            
            var questDefinition = currentQuestDefinition;
            var lines = File.ReadAllLines(debugScriptPath);

            var encSet = new HashSet<string>();
            foreach (var l in lines) {
                string lne = commentRegex.Replace(l, "");
                var ecMatch = encounterCinematicRegex.Match(lne);
                if (ecMatch.Success) {
                    string encs = ecMatch.Groups[1].Value;
                    var hmm = encListRegex.Matches(encs);
                    foreach (System.Text.RegularExpressions.Match mm in hmm) {
                        if (mm.Success) encSet.Add(mm.Groups[1].Value);
                    }
                }
            }

            // Nothing is checked when no assignment is found. Otherwise both lists are sorted and
            // compared in order. Because encSet drops duplicates, a declared list with a repeated
            // id never matches.
            if (encSet.Count > 0) {
                var luaEncounters = encSet.OrderBy(s => s).ToList();
                var questEncounters = questDefinition.encounters?.OrderBy(s => s).ToList() ?? new List<string>();
                if (!luaEncounters.SequenceEqual(questEncounters)) {
                    Debug.LogError("QUEST VALIDATOR: In quest " + questDefinition.id + " - declared:" + "[" +
                                   questEncounters.ToStringArray(",") + "] - assigned:" + "[" +
                                   luaEncounters.ToStringArray(",") + "]");
                }

                // This is a relative path, so File.Exists resolves it against the process working
                // directory. Each assigned id needs a file such as orc_camp.prefab there.
                string encounterPath = "Assets/ResourcesBundle/Prefabs/EncounterTemplates/";
                foreach (var enc in encSet) {
                    var fileName = enc + ".prefab";
                    var datapath = Path.Combine(encounterPath, fileName);
                    if (!File.Exists(datapath)) {
                        Debug.LogError("QUEST VALIDATOR: In quest " + questDefinition.id +
                                       " - Missing Encounter Prefab: " + enc);
                    }
                }
            }
        }

        /// <summary>
        /// Published to Lua as "helper". Its quests field is the dictionary LoadData returns, and
        /// mapManager is the loader's own.
        /// </summary>
        public class Helper
        {
            public Dictionary<string, MapQuestDefinition> quests;
            public IMapManager mapManager;
            /// <summary>
            /// Wraps a Lua closure. Each Eval calls the closure again with no arguments, so the
            /// condition is recomputed every time rather than cached.
            /// </summary>
            private class LuaQuestCondition : QuestCondition
            {
                private Closure closure;

                public LuaQuestCondition(Closure closure)
                {
                    this.closure = closure;
                }

                public override bool Eval()
                {
                    return this.closure.Call().Boolean;
                }
            }

            public MapQuestDefinition QuestDefinition()
            {
                // Returns a fresh definition with default callbacks: it runs until visited, allows
                // abandoning combat, auto-reveals when close, is never blocked and cannot be
                // re-entered.
                return new MapQuestDefinition()
                {
                    shouldRun = (MapQuestStatus status) =>
                    {
                        return !status.visited;
                    },
                    canAbandonCombat = (MapQuestStatus status) =>
                    {
                        return true;
                    },
                    init = (MapQuestStatus status) =>
                    {
                        var node =
                            MonoSingleton<
                                    NewMapManagerComponent>
                                .Instance.FindNodeByQuestInstanceId(
                                    status.questInstanceId);
				
                        // The cast means a non-string "visualState" in the context throws. A null
                        // value falls back to "default".
                        var initialState = (string)status.context.GetObject("visualState") ?? "default";
                        node.SetVisualState(initialState);
                        // Any value above zero marks the node revealed, so 1 reveals it and 0 does
                        // not.
                        var revealed = status.context.GetInt("visualRevealed") > 0;
                        // The definition is looked up through MetagameManager's map manager by
                        // questName, not through this helper's mapManager field.
                        var questDefinition = MetagameManager.instance.MapManager.GetMapQuestDefinition(status.questName);
				
                        if (revealed || questDefinition.startRevealed)
                        {
                            node.RevealNode();
                        }
                    },
                    autoRevealWhenClose = (MapQuestStatus status) =>
                    {
                        return true;
                    },
                    isBlocked = (MapQuestStatus status) =>
                    {
                        return false;
                    },
                    canReenter = (MapQuestStatus status) =>
                    {
                        return false;
                    }
                };
            }

            public QuestCondition QuestCondition(Closure closure)
            {
                 return new LuaQuestCondition(closure);
            }


            public void AddQuest(MapQuestDefinition quest)
            {
                // The warning is logged first. Dictionary.Add then throws for an existing key, so
                // a duplicate id still ends the load after its id has been logged.
                if (this.quests.ContainsKey(quest.id))
                {
                    UnityEngine.Debug.LogWarningFormat("QUEST: Trying to add duplicate quest: {0}", quest.id);
                }

                this.quests.Add(quest.id, quest);
            }
            
            [CanBeNull]
            public MapQuestDefinition CloneQuestDefinition(string questId)
            {
                // Only quests already added earlier in the load can be cloned. An unknown id
                // returns null.
                var quest = quests.GetValueOrDefault(questId);
                if (quest != null) {
                    var questClone = quest.Clone();
                    // The clone keeps the id it was copied from in localizationIdOverride.
                    questClone.localizationIdOverride = questId;
                    return questClone;
                }
                return null;
            }

            public PriorityAndSlots PriorityAndSlots(int priority, int slots) {
                return new PriorityAndSlots()
                {
                    priority = priority,
                    slots = slots
                };
            }

            public bool IsLastDemoAdventure()
            {
                // Outside demo builds this always returns false. In a demo it expects
                // demo.adventures to be non-empty and compares the current adventure with its last
                // entry.
                var configFlavor = BuildFlavors.config;
                if (configFlavor.IsDemo()) {
                    var currentAdventure = MetagameManager.instance.GameManager.CurrentAdventure;
                    var lastAdventure = configFlavor.demo.adventures[configFlavor.demo.adventures.Length - 1];
                    return currentAdventure == lastAdventure;
                }
                return false;
            }

            public int GetDemoMaxStep()
            {
                var configFlavor = BuildFlavors.config;
                // Returns demo.maxSteps in demo builds and 0 otherwise.
                return configFlavor.IsDemo() ? configFlavor.demo.maxSteps : 0;
            }
        }
    }
}
