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
