using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Encounters;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Dialogs;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Localization;
using KVLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Path = System.IO.Path;

namespace Legends.Tests
{
    [Collection("Engine resources")]
    public class Fight
    {
        // The fight scene's part before Stage.StartFight: the encounter's random source, the board,
        // the scene's obstacle keeper, and each unit on its hex with a view bound to it, as the encounter's spawn does.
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
                        // The view knows its unit, as the unit view manager binds them.
                        unit.unitView.SetUnit(unit);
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

        // The fight HUD's skills bar with the five skill slots that its prefabs hold, each with its cost frames,
        // and the action points bar, whose portrait comes from the asset bundles, which the tests don't have. A
        // unit's turn tells both bars whose it is.
        private static SkillsBar BuildBars()
        {
            MapHud.Build<ActionPointsBar>(points => points.name = "ActionPoints");
            return MapHud.Build<SkillsBar>(bar =>
            {
                var parent = MapHud.Child<RectTransform>(bar);
                MapHud.Set(bar, "skillsBarParent", parent.gameObject);
                var costs = ScriptableObject.CreateInstance<SkillButtonAsset>();
                costs.buttonConfig = Enum.GetValues(typeof(ConfirmButtonCostType)).Cast<ConfirmButtonCostType>()
                    .Select(cost => new SkillButtonCostConfig { cost = cost }).ToList();
                for (var i = 0; i < 5; i++)
                {
                    // The prefab's slot holds no unit: the bar binds it.
                    var slot = MapHud.Child<PortraitSkill>(parent);
                    slot.unit = null;
                    slot.skillButtonAsset = costs;
                    MapHud.Child<UnityEngine.UI.Image>(slot).name = "Frame";
                    MapHud.Child<UnityEngine.UI.Image>(slot).name = "HighLight";
                    var mask = MapHud.Child<RectTransform>(slot);
                    mask.name = "Mask";
                    MapHud.Child<UnityEngine.UI.Image>(mask).name = "Icon";
                    bar.skillsList.Add(slot.transform);
                }
            });
        }

        // The goblin camp's fight on the shipped data: the goblin's turn is played by the game's AI. The stage's
        // driver waits for the turn controller to see the board settle, the unit controller hands the AI unit's
        // turn to AIExperiment, which scores the goblin's strike on Gerald beside it and plays it; with no action
        // left the goblin's turn ends and Gerald's begins.
        [Fact]
        public void GoblinsTurnIsPlayedByTheGameAI()
        {
            WithFight((stage, spawn) =>
            {
                try
                {
                    MetagameManager.instance.EncounterManager.LoadEncounterLogic("goblin_camp");
                    var gerald = spawn("gerald1", UnitGroup.GoodSide, 1);
                    var goblin = spawn("goblin", UnitGroup.BadSide, 2);
                    goblin.isAI = true;
                    // The fight scene's parts that play a turn: the touch input and the power bars that an
                    // action switches off, the influence map the AI reads, the unit controller that hands an
                    // AI unit's turn to the AI, the HUD's bars and the stage's driver.
                    MapHud.Build<Lean.Touch.LeanTouch>(depth: 0);
                    MapHud.Build<PowerBarsVisibility>();
                    MapHud.Build<Elrizo.Legends.HexaGrid.Common.InfluenceMaps.InfluenceMapManager>();
                    MapHud.Build<Elrizo.Legends.Controller.Game.UnitController>();
                    BuildBars();
                    MapHud.Build<Elrizo.Legends.Controller.Game.StageControllerComponent>();
                    Unit ended = null;
                    Action<FightEndTurn> listener = e => ended = stage.initiative.ActiveUnit;
                    Events.instance.AddListener(listener);
                    stage.StartFight();
                    if (stage.initiative.ActiveUnit == gerald)
                    {
                        EndTurn(stage);
                    }
                    Assert.Same(goblin, stage.initiative.ActiveUnit);

                    for (var i = 0; i < 300 && ended == null; i++)
                    {
                        UnityEngine.Engine.RunFrames(1);
                    }
                    Events.instance.RemoveListener(listener);
                    Assert.Equal(17f, gerald.stats.GetStatValue(Unit.HEALTH));
                    Assert.Equal(0f, goblin.stats.GetStatValue(Unit.ACTIONSAVAILABLE));
                    Assert.Same(goblin, ended);
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }

        // A tracking projectile that will hit snaps onto its target's hex and reaches it as a hit; one
        // that will miss keeps its aimed end point and is marked missed.
        [Theory]
        [InlineData(1f, false)]
        [InlineData(0f, true)]
        public void TrackingProjectileSnapsOntoItsTargetOnlyWhenItWillHit(float willHit, bool missed)
        {
            WithFight((stage, spawn) =>
            {
                var goblin = spawn("goblin", UnitGroup.BadSide, 3);
                var gerald = spawn("gerald1", UnitGroup.GoodSide, 1);
                var aimed = (Vector3)goblin.position + new Vector3(0f, 0.3f, 0f);
                Elrizo.Legends.Model.Game.Units.Projectiles.Projectile shot = null;
                Action<EntityAddedEvent> listener = e => shot = e.entity as Elrizo.Legends.Model.Game.Units.Projectiles.Projectile;
                Events.instance.AddListener(listener);
                try
                {
                    new TrackingProjectileAction(new Dictionary<string, IExpression>
                    {
                        { "SourcePos", new ConstantObjectExpression((Vector3)gerald.position) },
                        { "TargetPos", new ConstantObjectExpression(aimed) },
                        { "Target", new ConstantObjectExpression(goblin) },
                        { "WillHit", new ConstantFloatExpression(willHit) },
                        { "Model", new ConstantObjectExpression("arrow") },
                        { "Ability", new ConstantObjectExpression(null) },
                        { "Modifier", new ConstantObjectExpression(null) },
                        { "Params", new ConstantObjectExpression(new ParamTypesDefinitions(new Dictionary<string, ParamTypesDefinitions.ParamType>())) },
                    }).Execute(new AbilityContext());
                }
                finally
                {
                    Events.instance.RemoveListener(listener);
                }
                Assert.NotNull(shot);
                Assert.Equal(missed, shot.missed);
                Assert.Equal(missed ? aimed : (Vector3)goblin.HexGridItem.data.position, shot.targetPosition);
            });
        }

        // A cinematic's while loop whose condition is already false is done at once, so the cinematic
        // goes on past it.
        [Fact]
        public void CinematicWhileWhoseConditionIsFalseFinishesAtOnce()
        {
            var helper = new CinematicHelperBase();
            var cinematic = helper.Cinematic(new List<CinematicItem> {
                helper.While(() => false, new CinematicItemWithDelegate((m, i) => i.isDone = true)) });
            Assert.False(cinematic.run(null).MoveNext());
        }

        // A fight won while the camera shakes (as after a killing blow) stops the cinematic camera's
        // framing, and with it the shake; the camera can shake again afterwards.
        [Fact]
        public void FightWonDuringAShakeLetsTheCameraShakeAgain()
        {
            WithFight((stage, spawn) =>
            {
                try
                {
                    var (camera, _) = BuildCinematicScene();
                    UnityEngine.Engine.RunFrames(1);
                    camera.ShakeCamera();
                    camera.FightEndedHandler(new FightEnded(stage, UnitGroup.GoodSide));
                    UnityEngine.Engine.RunFrames(60);
                    Assert.False(camera.IsShaking);
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }

        // The fight scene's parts that a cinematic uses: the level (its own start, which builds the rooms out
        // of the asset bundles, is left out), the camera, the HUD bars and the initiative bar that the
        // cinematic waits for.
        private static (CameraBase, CinematicManagerComponent) BuildCinematicScene()
        {
            MapHud.Build<LevelManager>(level =>
            {
                level.enabled = false;
                level.runCinematics = true;
            }, 0);
            MapHud.Build<FadeScreen>();
            MapHud.Build<PowerBarsVisibility>();
            MapHud.Build<Elrizo.Legends.Controller.Game.UnitController>();
            MapHud.Build<InitiativeBar>(initiative =>
            {
                initiative.name = "Initiative";
                MapHud.Child<RectTransform>(initiative).name = "InitiativeLockBar";
            });
            // The main camera carries the gameplay and the cinematic camera beside the camera base.
            var camera = MapHud.Build<CameraBase>(cameraBase =>
            {
                cameraBase.gameObject.tag = "MainCamera";
                MapHud.Add<Camera>(cameraBase, 0);
                // The gameplay camera's own framing, which follows the targeting view, is left out.
                var gameplay = MapHud.Add<GameplayCamera>(cameraBase, 0);
                gameplay.cameraBase = cameraBase;
                gameplay.enabled = false;
                MapHud.Add<CinematicCamera>(cameraBase, 0).cameraBase = cameraBase;
            }, 0);
            var cinematics = MapHud.Build<CinematicManagerComponent>(manager =>
                MapHud.Child<RectTransform>(manager.skipCinematicButton.transform).name = "BkgImage");
            return (camera, cinematics);
        }

        // The cinematic's parts and those that play the turns between them: the stage's driver, the influence map
        // that the unit controller rebuilds for a new turn, and the initiative bar's portraits, as it makes them
        // from its prefab when a unit's view is added.
        private static CinematicManagerComponent BuildTurnScene(params Unit[] units)
        {
            var (_, cinematics) = BuildCinematicScene();
            MapHud.Build<Elrizo.Legends.HexaGrid.Common.InfluenceMaps.InfluenceMapManager>();
            MapHud.Build<Elrizo.Legends.Controller.Game.StageControllerComponent>();
            var bar = UnityEngine.Object.FindObjectOfType<InitiativeBar>();
            foreach (var unit in units)
            {
                // Its refresh of the bars from the unit's stats is left out.
                var portrait = MapHud.Child<PortraitInitiative>(bar, 0);
                portrait.enabled = false;
                portrait.unit = unit.unitView;
                var content = MapHud.Child<RectTransform>(portrait);
                content.name = "Content";
                MapHud.Child<UnityEngine.UI.Image>(content).name = "FrameBackground";
                bar.portraits.Add(portrait);
            }
            return cinematics;
        }

        // The goblin camp's encounter script adds its OnStart cinematic through cinematicHelper. The fight
        // scene's cinematic manager runs it as the level runs an encounter's cinematic: the camera frames all
        // the units; a second later the goblin's dialog (goblin_camp_Dialogs) is shown in the fight's dialog
        // view, its line in its balloon with two answers; the second answer brings its next line with a
        // continue button, which ends the dialog; the cinematic exits and hands the camera and the HUD back.
        [Fact]
        public void EncounterCinematicShowsItsDialogAndRunsToItsEnd()
        {
            WithFight((stage, spawn) =>
            {
                try
                {
                    MetagameManager.instance.EncounterManager.LoadEncounterLogic("goblin_camp");
                    var (camera, cinematics) = BuildCinematicScene();
                    var view = MapHud.Build<DialogViewManagerInGame>(manager =>
                    {
                        // An answer button is an image, with the speaker's portrait in a frame.
                        MapHud.Add<Image>(manager.responsePrefab.transform);
                        var answer = MapHud.Add<DialogViewResponseButton>(manager.responsePrefab.transform);
                        answer.whoPortrait = MapHud.Child<Image>(MapHud.Child<RectTransform>(answer));
                        MapHud.Add<DialogViewResponseButton>(manager.clickToContinuePrefab.transform);
                        MapHud.Add<Canvas>(manager.balloonPrefab);
                    });
                    // The encounter's spawn gives each foe the id EnemyUnit; the unit's prefab holds the dialog's
                    // attach point.
                    MapHud.Build<CinematicIdsManagerComponent>();
                    var gerald = spawn("gerald1", UnitGroup.GoodSide, 1);
                    var goblin = spawn("goblin", UnitGroup.BadSide, 3);
                    MapHud.Add<CinematicIdsUnitComponent>(goblin.unitView).AddId("EnemyUnit");
                    var attach = MapHud.Add<AttachPointContainerSimple>(goblin.unitView, 0);
                    MapHud.Set(attach, "referenceTransform", goblin.unitView.transform);
                    MapHud.Set(attach, "attachPoints", new List<AttachPointContainerSimple.AttachPoint> { new AttachPointContainerSimple.AttachPoint { name = "dialog", pos = Vector2.up } });
                    MapHud.Add<DialogViewConfigComponent>(goblin.unitView, 0).attachName = "dialog";
                    UnityEngine.Engine.RunFrames(1);

                    var onStart = MetagameManager.instance.EncounterManager.EncounterLogic.GetCinematic(EncounterLogic.ON_START);
                    var level = LevelManager.Instance;
                    level.StartCoroutine(level.RunCinematicCoroutine(onStart));
                    UnityEngine.Engine.RunFrames(10);
                    Assert.True(cinematics.isCinematicRunning);
                    Assert.True(camera.cinematicCamera.CameraAdjust);
                    Assert.False(camera.gameplayCamera.CameraAdjust);
                    Assert.Equal(new[] {gerald.unitView, goblin.unitView}, MapHud.Get<List<UnitViewComponent>>(camera.cinematicCamera, "cinematicUnits"));

                    UnityEngine.Engine.RunFrames(120);
                    var balloon = MapHud.Get<DialogBalloonComponent>(view, "balloon");
                    Assert.Equal("This camp is ours. Turn back!", balloon.text.text.Replace("\n", " ").Trim());
                    Assert.Same(goblin.unitView.GetComponent<DialogViewConfigComponent>(), balloon.tracking);
                    Assert.Equal(new[] {"Not before you fall.", "Who guards it?"},
                        view.responses.Where(button => button.gameObject.activeSelf).Select(button => MapHud.Get<TextMeshProUGUI>(button, "description").text));
                    view.responses[1].Click();
                    Assert.Equal("Every goblin in the woods.", balloon.text.text.Replace("\n", " ").Trim());
                    Assert.Equal(-1, view.responses.Single().index);
                    Assert.True(cinematics.isCinematicRunning);

                    view.responses[0].Click();
                    UnityEngine.Engine.RunFrames(10);
                    Assert.True(MetagameManager.instance.DialogManager.CurrentDialog.Exit);
                    Assert.Empty(view.responses);
                    Assert.False(cinematics.isCinematicRunning);
                    Assert.Equal(EncounterLogic.ON_START, cinematics.lastCinematicName);
                    Assert.False(camera.cinematicCamera.CameraAdjust);
                    Assert.True(camera.gameplayCamera.CameraAdjust);
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }

        // The goblin camp's cinematic at the end of the second turn hides the in-game HUD and leaves it hidden
        // for a turn. The stage's own end-turn step (as the end-turn button starts it) still starts the next
        // turn once the cinematic is over, and the level has counted the turn number up for it.
        [Fact]
        public void TurnAfterAnEndTurnCinematicThatHidesTheHudStarts()
        {
            WithFight((stage, spawn) =>
            {
                try
                {
                    var encounter = MetagameManager.instance.EncounterManager;
                    encounter.LoadEncounterLogic("goblin_camp");
                    // As the level writes it when it loads the encounter's logic.
                    encounter.EncounterLogic.encounterContext.SetInt("turnNumber", 1);
                    var gerald = spawn("gerald1", UnitGroup.GoodSide, 1);
                    var goblin = spawn("goblin", UnitGroup.BadSide, 3);
                    var cinematics = BuildTurnScene(gerald, goblin);
                    UnityEngine.Engine.RunFrames(1);
                    stage.StartFight();

                    for (var turn = 1; turn <= 2; turn++)
                    {
                        var ending = stage.initiative.ActiveUnit;
                        stage.EndTurnByUser();
                        UnityEngine.Engine.RunFrames(240);
                        Assert.NotSame(ending, stage.initiative.ActiveUnit);
                        // The next unit's turn has started: its actions are back.
                        Assert.Equal(1f, stage.initiative.ActiveUnit.stats.GetStatValue(Unit.ACTIONSAVAILABLE));
                    }
                    Assert.False(cinematics.isCinematicRunning);
                    Assert.False(PowerBarsVisibility.Instance.isActive);
                    Assert.False(PowerBarsVisibility.Instance.IsDoingStuff);
                    Assert.Equal(2, encounter.EncounterLogic.encounterContext.GetInt("turnNumber"));
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }

        // Gerald's turns on the goblin camp as the player plays them, the goblin's played by the AI between
        // them. The end-turn button's two steps end his first turn, and on his next one it is on its first step
        // again. There the skills bar's button (the bar told of his turn) chooses his strike, the unit controller
        // confirms it on the goblin, and with his action spent the button refuses a second strike. (A strike ends
        // his walk too, so the stage ends that turn itself.)
        [Fact]
        public void HerosTurnIsPlayedThroughTheSkillsBarAndTheEndTurnButton()
        {
            WithFight((stage, spawn) =>
            {
                try
                {
                    var encounter = MetagameManager.instance.EncounterManager;
                    encounter.LoadEncounterLogic("goblin_camp");
                    encounter.EncounterLogic.encounterContext.SetInt("turnNumber", 1);
                    var gerald = spawn("gerald1", UnitGroup.GoodSide, 1);
                    var goblin = spawn("goblin", UnitGroup.BadSide, 2);
                    goblin.isAI = true;
                    BuildTurnScene(gerald, goblin);
                    MapHud.Build<Lean.Touch.LeanTouch>(depth: 0);
                    var bar = BuildBars();
                    // The button's icons are its children; its Selectable is beside it.
                    var endTurn = MapHud.Build<EndTurn>(button => MapHud.Add<UnityEngine.UI.Button>(button));
                    var controller = UnityEngine.Object.FindObjectOfType<Elrizo.Legends.Controller.Game.UnitController>();
                    UnityEngine.Engine.RunFrames(1);
                    // As the stage's controller adds a hero's view to the HUD.
                    bar.AddSkillsBar(gerald.unitView);
                    stage.StartFight();
                    // The goblin plays the first turn, so that Gerald's are the second and fourth: the camp hides
                    // the HUD for the third.
                    if (stage.initiative.ActiveUnit == gerald)
                    {
                        EndTurn(stage);
                    }
                    // The player acts once the HUD's bars have settled.
                    Action geraldsTurn = () =>
                    {
                        for (var i = 0; i < 600 && !(stage.initiative.ActiveUnit == gerald && controller.CanAcceptInput
                            && !PowerBarsVisibility.Instance.IsDoingStuff); i++)
                        {
                            UnityEngine.Engine.RunFrames(1);
                        }
                        Assert.True(controller.CanAcceptInput);
                    };

                    geraldsTurn();
                    endTurn.OnEndTurnClick();
                    Assert.True(endTurn.secondIcon.gameObject.activeSelf);
                    endTurn.OnEndTurnClick();
                    geraldsTurn();
                    // The goblin has struck him on each of its turns.
                    Assert.Equal(14f, gerald.stats.GetStatValue(Unit.HEALTH));
                    Assert.True(endTurn.firstIcon.gameObject.activeSelf);

                    var strike = bar.skillsList[0].GetComponent<PortraitSkill>();
                    Assert.Same(gerald.unitView, strike.unit);
                    strike.OnSelected();
                    Assert.Equal("strike", controller.CurrentActivity);
                    controller.SelectUnit(goblin.unitView);
                    controller.SelectUnit(goblin.unitView, true);
                    Assert.Equal(7f, goblin.stats.GetStatValue(Unit.HEALTH));
                    Assert.Equal(0f, gerald.stats.GetStatValue(Unit.ACTIONSAVAILABLE));
                    strike.OnSelected();
                    Assert.False(strike.skillPointer.CanExecute);
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }

        // A brain's OnThink that offers Gerald every hex he can walk to this turn scores each hex by
        // that hex: here by its distance from him, with nearer hexes scoring less.
        [Fact]
        public void HexCandidatesOfTheAIAreScoredByTheirOwnHex()
        {
            WithFight((stage, spawn) =>
            {
                var gerald = spawn("gerald1", UnitGroup.GoodSide, 2);
                var root = KVParser.KV1.ParseAll(@"""Abilities"" { ""probe"" {
                    ""AbilityBehavior"" ""UNIT_TARGET | MELEE"" ""AbilityTeamFilter"" ""TEAM_ENEMY"" ""AbilityCastRange"" ""1""
                    ""AbilityCooldown"" ""0"" ""AbilityAPCost"" ""1"" ""AnimationID"" ""NOANIMATION""
                    ""OnThink"" { ""GetInRangeAI"" { ""BrainId"" ""#near"" } }
                    ""AIBrainnear"" { ""Selection"" { ""Weight"" ""1"" ""Considerations"" { ""Far"" {
                        ""Curve"" ""Linear|1|1|0|0"" ""Consideration"" ""DistanceToTarget""
                        ""Params"" { ""MinRange"" ""0"" ""MaxRange"" ""4"" } } } } } } }")[0];
                gerald.AddSkill("probe", new AbilityParser().ParseAbility(root.Children.Single()), false);
                gerald.TurnStarted();
                gerald.moveController.Calculate();

                var candidates = new List<AIActionCandidate>();
                var context = new AbilityContext();
                context.SetObject("UNIT", gerald);
                context.SetObject("POSSIBLEACTIONS", candidates);
                gerald.skills["probe"].abilityInstance.OnEvent("OnThink", context);

                Assert.Equal(InterfaceDataRepository.instance.reachableHexes.walkables.Count, candidates.Count);
                Assert.All(candidates, candidate => Assert.Equal(
                    HexCoord.Distance(gerald.HexGridItem.coord, candidate.pathNew.steps.Last().node.coord) / 4f, candidate.utility));
                Assert.True(candidates.Select(candidate => candidate.utility).Distinct().Count() > 1);
            });
        }

        // Gerald's strike finds its way to the goblin that has walked up to him; walled in on his hex, he
        // no longer reaches it, and the walk found before is not left to be taken.
        [Fact]
        public void TargetThatCanNoLongerBeReachedLeavesNoPathBehind()
        {
            WithFight((stage, spawn) =>
            {
                var gerald = spawn("gerald1", UnitGroup.GoodSide, 1);
                var goblin = spawn("goblin", UnitGroup.BadSide, 4);
                goblin.Move(stage.board.GetHexItem(new OffsetCoord(3, 1)).data.position);
                gerald.TurnStarted();
                var strike = (MoveAndSkillInterface)gerald.skills["strike"].activity.GetInterfaceInstance();
                gerald.moveController.Calculate();
                strike.FindPathToUnit(goblin);
                Assert.True(strike.willReachTarget);
                Assert.NotEmpty(InterfaceDataRepository.instance.path.steps);

                gerald.HexGridItem.neighbours.ForEach(hex => hex.data.isPassable = false);
                gerald.moveController.Calculate();
                strike.FindPathToUnit(goblin);
                Assert.False(strike.willReachTarget);
                Assert.Empty(InterfaceDataRepository.instance.path.steps);
            });
        }

        // A placeholder unit of a test scene, left at its defaults, keeps the initiative its definition gives.
        [Fact]
        public void PlaceholderUnitLeftAtItsDefaultsKeepsItsDefinitionsInitiative()
        {
            WithFight((stage, spawn) =>
            {
                var placeholder = new GameObject("Placeholder").AddComponent<UnitSpawnerPlaceholder>();
                placeholder.units[0] = new StatsData { UnitId = "goblin", unitGroup = UnitGroup.BadSide };
                UnityEngine.Engine.RunFrames(1);

                var definition = UnityDefinitionsParser.instance.GetDefinition("goblin");
                var unspawned = new Unit(Vector2.zero, false, "", UnitClass.Generic, UnitGroup.BadSide, definition);
                Assert.Equal(unspawned.stats.GetOptionalStatValue(Unit.INITIATIVE), stage.units.Single().stats.GetOptionalStatValue(Unit.INITIATIVE));
            });
        }
    }
}
