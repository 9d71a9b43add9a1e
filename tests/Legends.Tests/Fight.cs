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
        // The fight scene's part before Stage.StartFight: the encounter's random source, the board,
        // the scene's obstacle keeper, and each unit on its hex with a view, as the encounter's spawn does.
        private static void WithFight(Action<Stage, Func<string, UnitGroup, int, Unit>> test)
        {
            var views = new List<GameObject>();
            Metagame.Run(metagame =>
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

        // The shipped strike deals 3 damage; Gerald has 20 health and the goblin 10. Initiative has a
        // random part, so each turn acts for whoever the initiative makes active.
        [Fact]
        public void HeroStrikesInInitiativeOrderAndWinsWhenTheLastFoeFalls()
        {
            WithFight((stage, spawn) =>
            {
                var goblin = spawn("goblin", UnitGroup.BadSide, 2);
                var gerald = spawn("gerald1", UnitGroup.GoodSide, 1);
                Assert.Equal(20f, gerald.stats.GetStatValue(Unit.HEALTH));

                stage.StartFight();
                while (true)
                {
                    var active = stage.initiative.ActiveUnit;
                    var target = active == gerald ? goblin : gerald;
                    var health = target.stats.GetStatValue(Unit.HEALTH);
                    Strike(active, target);
                    Assert.Equal(Math.Max(0f, health - 3f), target.stats.GetStatValue(Unit.HEALTH));
                    Assert.Equal(0f, active.stats.GetStatValue(Unit.ACTIONSAVAILABLE));
                    if (goblin.states.IsOn(Unit.STATE_DEAD))
                    {
                        break;
                    }
                    Assert.Null(FightEnd(stage));

                    EndTurn(stage);
                    Assert.Same(target, stage.initiative.ActiveUnit);
                    Assert.Equal(1f, target.stats.GetStatValue(Unit.ACTIONSAVAILABLE));
                }
                Assert.Equal(UnitGroup.GoodSide, FightEnd(stage));
            });
        }

        [Fact]
        public void TurnsPassOverTheDeadAndTheFightIsLostWhenTheHeroesFall()
        {
            WithFight((stage, spawn) =>
            {
                var gerald = spawn("gerald1", UnitGroup.GoodSide, 1);
                var goblin = spawn("goblin", UnitGroup.BadSide, 2);
                var second = spawn("goblin", UnitGroup.BadSide, 3);
                stage.StartFight();

                for (var i = 0; i < 4; i++)
                {
                    Strike(gerald, goblin);
                }
                Assert.True(goblin.states.IsOn(Unit.STATE_DEAD));
                // One foe is still standing.
                Assert.Null(FightEnd(stage));

                for (var i = 0; i < 4; i++)
                {
                    EndTurn(stage);
                    Assert.NotSame(goblin, stage.initiative.ActiveUnit);
                }
                while (!gerald.states.IsOn(Unit.STATE_DEAD))
                {
                    Strike(second, gerald);
                }
                Assert.Equal(UnitGroup.BadSide, FightEnd(stage));
            });
        }
    }
}
