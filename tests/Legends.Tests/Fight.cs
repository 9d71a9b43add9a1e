using System;
using System.Collections.Generic;
using System.IO;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Localization;
using UnityEngine;
using Xunit;
using Path = System.IO.Path;

namespace Legends.Tests
{
    // The metagame as the game builds it on first use, from the smallest Balance texts it needs, under
    // temp resources and save folders; the data singletons are dropped again afterwards. The home folder
    // is a temp one too, so the mod folder (Documents/My Games/LOKR) that the loaders read and write is
    // never the user's; the home holds a Documents folder and no mod folder, as for a player without mods.
    internal static class Metagame
    {
        private static readonly Dictionary<string, string> baseFiles = new Dictionary<string, string>
        {
            {"activeBuildFlavor.txt", @"{ ""id"": ""test"", ""analytics"": { ""enabled"": false }, ""drm"": { ""afp"": false } }"},
            {"Balance/HeroRoster/HeroRoster.txt", @"{ ""legends"": [], ""companions"": [] }"},
            {"Balance/Upgrades/UpgradesConfig.txt", @"{ ""categories"": [
                { ""categoryId"": ""a"", ""levels"": [] }, { ""categoryId"": ""b"", ""levels"": [] },
                { ""categoryId"": ""c"", ""levels"": [] }, { ""categoryId"": ""d"", ""levels"": [] },
                { ""categoryId"": ""e"", ""levels"": [] }, { ""categoryId"": ""f"", ""levels"": [] } ] }"},
            {"Balance/Achievements/AchievementsConfig.txt", @"{ ""achievements"": [] }"},
            {"Balance/Adventures/AdventuresConfig.txt", @"{ ""adventures"": [ { ""id"": ""tutorial"", ""isTutorial"": true } ] }"},
            {"Balance/Configs/Config.txt", "return {}"},
            {"Balance/Arena/ArenaDiversifiers.txt", @"{ ""diversifiers"": [] }"},
            {"Balance/UnitStats/UnitStats.txt", @"""UnitStats"" { ""health_max_available"" ""stat(#health_max)"" }"},
        };

        public static void Run(IDictionary<string, string> files, Action<MetagameManager> test)
        {
            var previousRoot = UnityEngine.Engine.ResourcesRoot;
            var previousData = UnityEngine.Engine.PersistentDataPath;
            var previousHome = Environment.GetEnvironmentVariable("HOME");
            var root = Path.Combine(Path.GetTempPath(), "legends-metagame-" + Guid.NewGuid().ToString("N"));
            var all = new Dictionary<string, string>(baseFiles);
            foreach (var file in files)
            {
                all[file.Key] = file.Value;
            }
            foreach (var file in all)
            {
                var path = Path.Combine(root, "Resources", file.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.Value);
            }
            Directory.CreateDirectory(Path.Combine(root, "Data"));
            Directory.CreateDirectory(Path.Combine(root, "Home", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(root, "Home"));
            UnityEngine.Engine.ResourcesRoot = Path.Combine(root, "Resources");
            UnityEngine.Engine.PersistentDataPath = Path.Combine(root, "Data");
            Reset();
            try
            {
                Assert.StartsWith(root, ModManager.GetModFolderPath());
                Assert.StartsWith(root, Application.persistentDataPath);
                test(MetagameManager.instance);
            }
            finally
            {
                Reset();
                UnityEngine.Engine.ResourcesRoot = previousRoot;
                UnityEngine.Engine.PersistentDataPath = previousData;
                Environment.SetEnvironmentVariable("HOME", previousHome);
                Directory.Delete(root, true);
            }
        }

        private static void Reset()
        {
            if (Stage.IsInstanceValid)
            {
                Stage.instance.Reset();
                Stage.instance = null;
            }
            MetagameManager.instance = null;
            UnityDefinitionsParser.instance = null;
            AbilitiesDefinitions.instance = null;
            StatsParser.instance = null;
            LocalizationManager.instance = null;
            // The slots and settings are cached in memory apart from the data folder they came from.
            Storage.InvalidateCache();
        }
    }

    [Collection("Engine resources")]
    public class Fight
    {
        // A strike that hits its target for 7 physical damage, resolved without an animation; its hit
        // names no Tags, which are optional.
        private const string abilities = @"
""Abilities""
{
    ""strike""
    {
        ""AbilityBehavior""   ""UNIT_TARGET | MELEE""
        ""AbilityTeamFilter"" ""TEAM_ENEMY""
        ""AbilityCastRange""  ""1""
        ""AbilityCooldown""   ""0""
        ""AbilityAPCost""     ""1""
        ""AnimationID""       ""NOANIMATION""
        ""AbilitySpecial""    { ""damage"" ""7"" }
        ""OnAbilityStart""
        {
            ""Hit""
            {
                ""Target""      ""%TARGET""
                ""InitActions"" { ""AddDamage"" { ""Damage"" ""%damage"" } }
            }
        }
    }
}";

        // Initiative has no random part, so the modifier alone sets the order.
        private const string units = @"
""Units""
{
    ""fighter"" { ""defaultSkill"" ""strike"" ""stats"" { ""actionsAvailableMax"" ""1"" ""initiativeRandomSize"" ""0"" } }
    ""knight""  { ""InheritsFrom"" ""fighter"" ""Name"" ""Knight""  ""stats"" { ""health_max"" ""20"" ""armor_max"" ""2"" ""initiativeModifier"" ""1"" } }
    ""goblin""  { ""InheritsFrom"" ""fighter"" ""Name"" ""Goblin""  ""stats"" { ""health_max"" ""9""  ""initiativeModifier"" ""2"" } }
    ""shaman""  { ""InheritsFrom"" ""fighter"" ""Name"" ""Shaman""  ""stats"" { ""health_max"" ""30"" ""initiativeModifier"" ""3"" } }
}";

        // The fight scene's part before Stage.StartFight: the encounter's random source, the board,
        // the scene's obstacle keeper, and each unit on its hex with a view, as the encounter's spawn does.
        private static void WithFight(Action<Stage, Func<string, UnitGroup, int, Unit>> test)
        {
            var views = new List<GameObject>();
            Metagame.Run(new Dictionary<string, string>
            {
                {"Balance/AbilitiesScript/abilities.txt", abilities},
                {"Balance/UnitsDefinitions/units.txt", units},
            }, metagame =>
            {
                metagame.EncounterManager.StartEncounters();
                var stage = Stage.instance;
                stage.CreateBoard(new Vector2(1f, 1f), Vector2.zero, 6, 4);
                // The fight scene holds the grid's obstacle keeper.
                views.Add(new GameObject("DynamicGridObstacle2D"));
                views[0].AddComponent<DynamicGridObstacle2D>();
                try
                {
                    test(stage, (id, group, column) =>
                    {
                        var hex = stage.board.GetHexItem(new OffsetCoord(column, 1));
                        var unit = new Unit((Vector2)hex.data.position, false, "", UnitClass.Generic, group,
                            UnityDefinitionsParser.instance.GetDefinition(id));
                        unit.HexGridItem = hex;
                        var view = new GameObject(id);
                        views.Add(view);
                        unit.unitView = view.AddComponent<UnitViewComponent>();
                        unit.unitView.enabled = false;
                        stage.AddUnit(unit);
                        return unit;
                    });
                }
                finally
                {
                    views.ForEach(UnityEngine.Object.DestroyImmediate);
                }
            });
        }

        private static void Strike(Unit attacker, Unit target)
        {
            attacker.UseSkill("strike", new ActivityOptionsAttack().AddUnit(target));
        }

        // The model steps of Stage's end-turn coroutine, in its order (its HUD steps need the fight scene).
        private static void EndTurn(Stage stage)
        {
            var ending = stage.initiative.ActiveUnit;
            ending.TurnEnded();
            stage.TurnEnded(ending);
            stage.initiative.EndTurn();
            stage.TurnStarted(stage.initiative.ActiveUnit);
            stage.initiative.ActiveUnit.TurnStarted();
        }

        // Whether the stage ends the fight once the running action has settled, and for which side.
        private static UnitGroup? FightEnd(Stage stage)
        {
            UnitGroup? winner = null;
            Action<FightEnded> listener = e => winner = e.group;
            Events.instance.AddListener(listener);
            try
            {
                UnityEngine.Engine.RunFrames(2);
                Assert.Equal(stage.CheckFightEnd(), winner != null);
                return winner;
            }
            finally
            {
                Events.instance.RemoveListener(listener);
            }
        }

        [Fact]
        public void KnightStrikesInInitiativeOrderAndWinsWhenTheLastFoeFalls()
        {
            WithFight((stage, spawn) =>
            {
                var goblin = spawn("goblin", UnitGroup.BadSide, 2);
                var knight = spawn("knight", UnitGroup.GoodSide, 1);
                Assert.Equal(20f, knight.stats.GetStatValue(Unit.HEALTH));

                stage.StartFight();
                Assert.Same(knight, stage.initiative.ActiveUnit);

                Strike(knight, goblin);
                Assert.Equal(2f, goblin.stats.GetStatValue(Unit.HEALTH));
                Assert.Equal(0f, knight.stats.GetStatValue(Unit.ACTIONSAVAILABLE));
                Assert.Null(FightEnd(stage));

                EndTurn(stage);
                Assert.Same(goblin, stage.initiative.ActiveUnit);
                Assert.Equal(1f, goblin.stats.GetStatValue(Unit.ACTIONSAVAILABLE));
                // The armour takes the first 2 of the 7.
                Strike(goblin, knight);
                Assert.Equal(0f, knight.stats.GetStatValue(Unit.ARMOR));
                Assert.Equal(15f, knight.stats.GetStatValue(Unit.HEALTH));

                EndTurn(stage);
                Assert.Same(knight, stage.initiative.ActiveUnit);
                Strike(knight, goblin);
                Assert.True(goblin.states.IsOn(Unit.STATE_DEAD));
                Assert.Equal(UnitGroup.GoodSide, FightEnd(stage));
            });
        }

        [Fact]
        public void TurnsPassOverTheDeadAndTheFightIsLostWhenTheHeroesFall()
        {
            WithFight((stage, spawn) =>
            {
                var knight = spawn("knight", UnitGroup.GoodSide, 1);
                var goblin = spawn("goblin", UnitGroup.BadSide, 2);
                var shaman = spawn("shaman", UnitGroup.BadSide, 3);
                stage.StartFight();

                Strike(knight, goblin);
                Strike(knight, goblin);
                Assert.True(goblin.states.IsOn(Unit.STATE_DEAD));
                // One foe is still standing.
                Assert.Null(FightEnd(stage));

                EndTurn(stage);
                Assert.Same(shaman, stage.initiative.ActiveUnit);
                for (var i = 0; i < 4; i++)
                {
                    Strike(shaman, knight);
                }
                Assert.True(knight.states.IsOn(Unit.STATE_DEAD));
                Assert.Equal(UnitGroup.BadSide, FightEnd(stage));
            });
        }
    }
}
