/*
 * Tests loading map quest definitions from Lua scripts, using both the shipped scripts and scripts
 * each test writes. LoadQuests writes the given files under a fresh temporary resources root and
 * runs the same init sequence the game uses. Before deleting the folder, it restores the engine's
 * resources root, MoonSharp's default script loader and its nested-rethrow option, so later tests
 * in the shared collection see those globals unchanged. LoadFails wraps LoadQuests, expects it to
 * throw, and records every log message written during the load. The tests check definitions, a
 * clone, config values, reentry rules and event dispatch, then several broken scripts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Model.Metagame.Map.Quests.Lua;
using Elrizo.Legends.Model.Metagame.Scripts;
using MoonSharp.Interpreter;
using Xunit;
using Path = System.IO.Path;

namespace Legends.Tests
{
    // The quest scripts are read from Resources and ScriptManager sets MoonSharp's default loader.
    [Collection("Engine resources")]
    public class MapQuests
    {
        /// <summary>
        /// The config script must be present; without it the load fails with a message naming
        /// Config. Its darkness.start value of 2 becomes the quest's instance limit, and its name
        /// is read back as a string.
        /// </summary>
        private const string config = "return { darkness = { start = 2 }, name = 'test' }";

        // Writes a test's own Lua files under a fresh resources root and loads the quests as MetagameManager wires it:
        // ScriptManager.Init, the Lua loader's Init, then MapManager.Init.
        private static MapManager LoadQuests(params (string file, string text)[] files)
        {
            // These three process-wide values are saved first so that the finally block can
            // restore them, whatever the init steps change.
            var previousRoot = UnityEngine.Engine.ResourcesRoot;
            var previousLoader = Script.DefaultOptions.ScriptLoader;
            var previousRethrow = Script.GlobalOptions.RethrowExceptionNested;
            // The "N" format gives 32 hex digits with no hyphens, so each call gets a folder of
            // its own.
            var root = Path.Combine(Path.GetTempPath(), "legends-quests-" + Guid.NewGuid().ToString("N"));
            foreach (var (file, text) in files)
            {
                var path = Path.Combine(root, "Balance", file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text);
            }
            UnityEngine.Engine.ResourcesRoot = root;
            try
            {
                var scriptManager = new ScriptManager();
                var mapManager = new MapManager();
                scriptManager.Init();
                var loader = new LuaMapQuestDefinitionLoader
                {
                    scriptManager = scriptManager,
                    mapManager = mapManager,
                    inventoryManager = new InventoryManager(),
                    heroManager = new HeroManager(),
                };
                mapManager.questDefinitionLoaderCustomParser = loader;
                loader.Init();
                mapManager.Init();
                // The folder is deleted in the finally block before the caller uses this result,
                // so every script has to be read during the Init calls; the definitions live only
                // in memory afterwards.
                return mapManager;
            }
            finally
            {
                Script.DefaultOptions.ScriptLoader = previousLoader;
                Script.GlobalOptions.RethrowExceptionNested = previousRethrow;
                UnityEngine.Engine.ResourcesRoot = previousRoot;
                Directory.Delete(root, true);
            }
        }

        // The shipped quests, as the metagame loads them: the fight quest names its encounter, and the
        // map's config gives the store's reroll price.
        [Fact]
        public void ShippedQuestsAreDefinitionsTheMapRuns()
        {
            Metagame.Run(metagame =>
            {
                var map = metagame.MapManager;
                var goblins = map.GetMapQuestDefinition("goblins");
                // The fight quest names its encounter, and a fresh status for it is one the quest
                // will run.
                Assert.Equal(new[] { "goblin_camp" }, goblins.encounters);
                Assert.True(goblins.shouldRun(MapQuestStatus.Create("goblins", "camp")));
                // The reroll price is stored as a function in the config, so it is called to get
                // the 10.
                Assert.Equal(10, map.Config.GetConfig<Func<int>>("stores.reRollPrice")());
                Assert.NotNull(map.GetMapQuestDefinition("devLoseQuest"));
            });
        }

        // A quest script of its own, for the rules the shipped quests don't use: a clone, a limit from the
        // config, a custom function, a reentry rule and a logic event.
        [Fact]
        public void QuestScriptBecomesADefinitionTheMapRuns()
        {
            var map = LoadQuests(("Configs/Config.lua", config),
                ("QuestsCustomFunctions/common.lua", "function custom.rolled(status) return status.context:GetInt('rolled') end"),
                ("QuestsDefinitions/wolves.lua", @"
local q = helper:QuestDefinition()
q.id = 'wolves'
q.type = MapQuestType.Battle
q.encounters = { 'wolves_1', 'wolves_2' }
q.maxInstancesInAdventure = config.darkness.start
q.visual = __D(0, 'Wolves')
q.canReenter = function(status) return custom.rolled(status) > 3 end
q:AddEvent('diceChallengeCompleted', logicHelper:Handler(1, function(ctx)
    ctx:GetObject('QS').context:SetInt('rolled', dice(2, 1) + (ctx:GetObject('challengeSuccess') and 2 or 0))
end))
helper:AddQuest(q)
local night = helper:CloneQuestDefinition('wolves')
night.id = 'night_wolves'
helper:AddQuest(night)"));
            // Cloning registers a second definition under its new id; the ids are sorted because
            // the test does not rely on their listed order.
            Assert.Equal(new[] { "night_wolves", "wolves" }, map.GetAllQuestDefinitionIds().OrderBy(id => id));
            var night = map.GetMapQuestDefinition("night_wolves");
            // The clone keeps the source's id as its localization override but does not carry over
            // the logic event.
            Assert.Equal("wolves", night.localizationIdOverride);
            Assert.Empty(night.logicEvents);
            var quest = map.GetMapQuestDefinition("wolves");
            Assert.Equal(MapQuestType.Battle, quest.type);
            Assert.Equal(new[] { "wolves_1", "wolves_2" }, quest.encounters);
            // This is the config's darkness.start of 2, read through the config table in the
            // script.
            Assert.Equal(2, quest.maxInstancesInAdventure);
            Assert.Equal("test", map.Config.GetConfig<string>("name"));
            Assert.Equal(2, map.Config.GetConfig<int>("darkness.start"));
            Assert.Equal("L^@AUTO@.Wolves^D@@Wolves", quest.visual);

            var status = MapQuestStatus.Create("wolves", "node1");
            Assert.True(quest.shouldRun(status));
            status.visited = true;
            // The quest runs on an unvisited status but not on a visited one. Its reentry rule is
            // false because rolled has not been set, so custom.rolled is not above 3.
            Assert.False(quest.shouldRun(status));
            Assert.False(quest.canReenter(status));

            // Loading a save that holds the status links it to the definition; the other lists are
            // empty but still set.
            map.Load(new MapManager.MapSave
            {
                questStatuses = new List<MapQuestStatus> { status },
                questsInAdventure = new List<string>(), questsInGame = new List<string>(), ephemeralQuests = new List<string>(),
            });
            var live = map.GetAllQuestStatuses().Single();
            Assert.Same(quest, live.quest);
            var context = new AbilityContext();
            context.SetObject("challengeSuccess", true);
            Assert.Single(map.DispatchEvent("diceChallengeCompleted", context));
            // The handler stores the dice result plus 2 for a successful challenge, so the
            // expected 4 requires dice(2, 1) to give 2 here.
            Assert.Equal(4, live.context.GetInt("rolled"));
            // With rolled at 4, which is greater than 3, the reentry rule now allows the quest.
            Assert.True(quest.canReenter(live));
        }

        // A bad script aborts the whole load; the loader logs the failing file and rethrows.
        private static (Exception error, List<string> log) LoadFails(params (string file, string text)[] files)
        {
            var log = new List<string>();
            UnityEngine.Application.LogCallback record = (condition, stack, type) => log.Add(condition);
            UnityEngine.Application.logMessageReceived += record;
            try
            {
                return (Assert.ThrowsAny<Exception>(() => LoadQuests(files)), log);
            }
            finally
            {
                UnityEngine.Application.logMessageReceived -= record;
            }
        }

        [Fact]
        public void BrokenQuestScriptStopsTheLoad()
        {
            // With no Config.lua, the error names Config and the Balance/QuestsDefinitions folder.
            var (missingConfig, _) = LoadFails(("QuestsDefinitions/a.lua", ""));
            Assert.Contains("Cannot load script Config", missingConfig.Message);
            Assert.Contains("Balance/QuestsDefinitions", missingConfig.Message);

            // The unclosed parenthesis raises a MoonSharp syntax error, whose decorated message
            // names the file; the loader also logs the file name.
            var (syntax, syntaxLog) = LoadFails(("Configs/Config.lua", config),
                ("QuestsDefinitions/broken.lua", "local q = helper:QuestDefinition(\nq.id = 'x'"));
            Assert.IsType<SyntaxErrorException>(syntax);
            Assert.Contains("broken", ((SyntaxErrorException)syntax).DecoratedMessage);
            Assert.Contains("Error while loading file broken", syntaxLog);

            var (_, noIdLog) = LoadFails(("Configs/Config.lua", config),
                ("QuestsDefinitions/noid.lua", "helper:AddQuest(helper:QuestDefinition())"));
            Assert.Contains("Error while loading file noid", noIdLog);

            // Two files add the same id; the duplicate is logged and the error is reported against
            // file b.
            var (_, twiceLog) = LoadFails(("Configs/Config.lua", config),
                ("QuestsDefinitions/a.lua", "local q = helper:QuestDefinition() q.id = 'a' helper:AddQuest(q)"),
                ("QuestsDefinitions/b.lua", "local q = helper:QuestDefinition() q.id = 'a' helper:AddQuest(q)"));
            Assert.Contains("QUEST: Trying to add duplicate quest: a", twiceLog);
            Assert.Contains("Error while loading file b", twiceLog);
        }
    }
}
