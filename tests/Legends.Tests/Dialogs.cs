using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Model.Metagame.Encounters;
using Elrizo.Legends.Model.Metagame.Map.Quests.Lua;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.View.Game.Dialogs;
using Elrizo.Legends.View.Map;
using Elrizo.Localization;
using MoonSharp.Interpreter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Path = System.IO.Path;
using Kind = Elrizo.Legends.Model.Metagame.Dialogs.Challenges.DiceChallenge.DiceResult.DiceKind;

namespace Legends.Tests
{
    // Dialog sets are read from Resources; ScriptManager sets MoonSharp's default loader; challenges roll the engine's Random.
    [Collection("Engine resources")]
    public class Dialogs
    {
        // Writes a test's own dialog set under a fresh resources root and loads it as MetagameManager wires the dialog manager:
        // the quest loader and encounter helper register the types and callback shapes the dialog scripts use first.
        private static List<Dialog> LoadDialogSet(string setId, string text)
        {
            var previousRoot = UnityEngine.Engine.ResourcesRoot;
            var previousLoader = Script.DefaultOptions.ScriptLoader;
            var previousRethrow = Script.GlobalOptions.RethrowExceptionNested;
            var root = Path.Combine(Path.GetTempPath(), "legends-dialogs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Balance", "DialogDefinitions"));
            File.WriteAllText(Path.Combine(root, "Balance", "DialogDefinitions", setId + ".lua"), text);
            UnityEngine.Engine.ResourcesRoot = root;
            try
            {
                var scriptManager = new ScriptManager();
                scriptManager.Init();
                new LuaMapQuestDefinitionLoader { scriptManager = scriptManager }.Init();
                new EncounterHelper { scriptManager = scriptManager }.Init();
                var loader = new DialogLuaHelperLoader { scriptManager = scriptManager };
                loader.Init();
                var manager = new DialogManager { loader = loader };
                manager.Init();
                return manager.LoadDialogs(setId);
            }
            finally
            {
                Script.DefaultOptions.ScriptLoader = previousLoader;
                Script.GlobalOptions.RethrowExceptionNested = previousRethrow;
                UnityEngine.Engine.ResourcesRoot = previousRoot;
                Directory.Delete(root, true);
            }
        }

        // A dialog set of its own, for the rules the shipped dialog doesn't use: a start callback, flags, a reply
        // enabled by a flag, a condition, a jump and a response that is never offered.
        private const string gate = @"
return {
  dialogs:CreateDialog('gate', function(d) dialogs:SetFlag(d, 'started') end, {
    { type = DialogType.Dialog, id = 'halt', text = function(d, n) return 'Halt!' end, who = function() return 'guard' end,
      children = {
        { type = DialogType.Response, id = 'bribe', text = function() return 'Pay' end,
          enabled = function(d) return dialogs:HasFlag(d, 'rich') end, exit = true },
        { type = DialogType.Response, id = 'talk', text = function() return 'Talk' end,
          onChoose = function(d) dialogs:SetFlag(d, 'talked') end,
          children = {
            { type = DialogType.Dialog, id = 'reply', jumpTo = 'bye',
              text = function(d) return dialogs:HasFlag(d, 'talked') and 'Fine' or '?' end },
          } },
        { type = DialogType.Response, id = 'sneak', text = function() return 'Sneak' end, condition = function() return false end },
      } },
    { type = DialogType.Dialog, id = 'bye', text = function() return 'Go' end, exit = true },
  }),
}";

        [Fact]
        public void DialogSetIsWalkedAsTheViewsDriveIt()
        {
            var dialog = LoadDialogSet("gate_Dialogs", gate).Single();
            Assert.Equal("gate", dialog.id);

            dialog.Start();
            Assert.Contains("started", dialog.flags);
            Assert.Equal("Halt!", dialog.info.mainText);
            Assert.Equal("guard", dialog.info.mainWhoId);
            Assert.Equal(new[] { "Pay", "Talk" }, dialog.info.responses.Select(r => r.text));
            Assert.Equal(new[] { false, true }, dialog.info.responses.Select(r => r.enabled));

            dialog.HandleReply(1);
            Assert.False(dialog.Exit);
            Assert.Equal("Fine", dialog.info.mainText);
            Assert.Empty(dialog.info.responses);

            dialog.HandleContinue();
            Assert.Equal("Go", dialog.info.mainText);
            dialog.HandleContinue();
            Assert.True(dialog.Exit);

            dialog.Start();
            dialog.HandleReply(0);
            Assert.True(dialog.Exit);
        }

        [Fact]
        public void MalformedDialogNodeStopsTheLoadNamingItsPlace()
        {
            var log = new List<string>();
            UnityEngine.Application.LogCallback record = (condition, stack, type) => log.Add(condition);
            UnityEngine.Application.logMessageReceived += record;
            try
            {
                Assert.ThrowsAny<Exception>(() => LoadDialogSet("camp_Dialogs", @"
return { dialogs:CreateDialog('camp', {
  { type = DialogType.Dialog, id = 'fire', children = {
      { type = DialogType.Response, id = 'rest' },
      { type = DialogType.Custom, subtype = 'dance' },
  } },
}) }"));
            }
            finally
            {
                UnityEngine.Application.logMessageReceived -= record;
            }
            var error = log.Single(line => line.StartsWith("Error while loading dialog"));
            Assert.Contains("Error loading dialog node: root:0", error);
            Assert.Contains("unknown subtype: dance in custom node: root:0:1", error);
        }

        [Fact]
        public void ChallengesResolveByTheirRules()
        {
            // A random challenge as a quest script asks cinematicMapHelper for it: weights pick the result.
            var lua = new Script();
            Func<string, Challenge> parse = results => new ChallengeLuaHelper().ParseChallenge(
                lua.DoString("return { type = 'random', results = " + results + " }").Table);
            UnityEngine.Random.InitState(7);
            var rolls = Enumerable.Range(0, 4000).Select(_ => parse("{ success = 3, failure = 1 }").Result).ToList();
            Assert.InRange(rolls.Count(result => result == "success"), 2800, 3200);
            UnityEngine.Random.InitState(7);
            Assert.Equal(rolls.Take(50), Enumerable.Range(0, 50).Select(_ => parse("{ success = 3, failure = 1 }").Result));
            Assert.All(Enumerable.Range(0, 200), _ => Assert.Equal("failure", parse("{ success = 0, failure = 1 }").Result));
            Assert.ThrowsAny<Exception>(() => new ChallengeLuaHelper().ParseChallenge(lua.DoString("return { type = 'random' }").Table));
            Assert.ThrowsAny<Exception>(() => new ChallengeLuaHelper().ParseChallenge(lua.DoString("return { type = 'coin' }").Table));

            // A dice challenge after the throw, the success of each die written as the dice spawner does:
            // every successful Doom die dooms one successful hero die. "s"/"f": a hero die's success or failure, "S"/"F": a Doom die's.
            Func<string, DiceChallenge> thrown = dice => new DiceChallenge
            {
                diceResults = dice.Select(die => new DiceChallenge.DiceResult
                {
                    kind = char.IsUpper(die) ? DiceChallenge.DiceResult.DiceKind.Doom : DiceChallenge.DiceResult.DiceKind.Hero,
                    success = char.ToLower(die) == 's',
                }).ToList(),
            };
            var challenge = thrown("sfsS");
            challenge.Calc();
            Assert.Equal("success", challenge.Result);
            Assert.Equal(new[] { true, false, false, false }, challenge.diceResults.Select(die => die.doomed));
            challenge.diceResults[3].success = false; // thrown again, as the reroll cheat does
            challenge.Calc();
            Assert.Equal(new[] { false, false, false, false }, challenge.diceResults.Select(die => die.doomed));
            Assert.Equal("success", challenge.Result);
            foreach (var dice in new[] { "sS", "ssSS", "ffS", "" })
            {
                challenge = thrown(dice);
                challenge.Calc();
                Assert.Equal("failure", challenge.Result);
            }
            challenge = thrown("sF");
            challenge.Calc();
            Assert.Equal("success", challenge.Result);
        }

        // The map scene's part that shows a quest's dialog: the map's windows, the map manager (its own start,
        // which lays the board out of the asset bundles, is left out) with the party token and the input
        // blocker, the dialog book and the dice table. The party stands on the shrine's node, as the map
        // leaves it on reaching a node.
        private static (NewMapManagerComponent map, DialogViewManagerMap book) ShrineScene(MetagameManager metagame)
        {
            foreach (var hero in new[] {"gerald1", "ranger1", "arcanemage1"})
            {
                metagame.HeroManager.AddHero(hero);
            }
            // The map as its save holds it once the quests are laid on its nodes.
            ((MapManager)metagame.MapManager).Load(new MapManager.MapSave
            {
                questStatuses = new List<MapQuestStatus> { MapQuestStatus.Create("shrine", "altar") },
                questsInAdventure = new List<string>(), questsInGame = new List<string>(), ephemeralQuests = new List<string>(),
            });
            metagame.MapManager.LastNodeVisited = "altar";

            MapHud.HeroScreen();
            MapHud.Build<FadeScreen>();
            MapHud.Build<MapLogicComponentNew>(depth: 0);
            var map = MapHud.Build<NewMapManagerComponent>(manager =>
            {
                manager.enabled = false;
                manager.partyToken = MapHud.Child<PartyTokenComponent>(manager, 0);
                manager.blockAllInputCanvas = new GameObject("BlockAllInputCanvas");
                manager.blockAllInputCanvas.transform.SetParent(manager.transform);
            }, 0);
            var book = MapHud.Build<DialogViewManagerMap>(view =>
            {
                foreach (var button in new[] {view.responsePrefab, view.clickToContinuePrefab, view.clickToEndPrefab})
                {
                    MapHud.Add<DialogViewResponseButton>(button.transform);
                }
                // The event description is the book's typed text; the description balloon holds an icon and a text.
                MapHud.Add<TextMeshProUGUI>(view.mapConfig.eventDescription.transform);
                MapHud.Add<TweenTextConsoleSimulator>(view.mapConfig.eventDescription.transform);
                MapHud.Child<Image>(view.descriptionBallon.transform);
                MapHud.Child<TextMeshProUGUI>(view.descriptionBallon.transform);
                // The item icons hold the potion's.
                var potion = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
                potion.name = "potion";
                view.itemIconsDB.sprites.Add(potion);
            });
            // The dice table: a die is a cube whose six faces look out along its axes.
            MapHud.Build<DiceSpawner>(spawner =>
            {
                var die = MapHud.Add<DiceController>(spawner.diceTemplate.transform);
                die.body = MapHud.Add<Rigidbody>(die);
                MapHud.Add<BoxCollider>(die).material = new PhysicMaterial();
                var sides = new[] {Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back};
                die.faces = sides.Select(side =>
                {
                    var face = MapHud.Child<MeshFilter>(die);
                    MapHud.Add<MeshRenderer>(face);
                    face.transform.rotation = Quaternion.LookRotation(-side);
                    face.mesh.vertices = new Vector3[4];
                    face.mesh.uv = new Vector2[4];
                    return face;
                }).ToList();
                var outline = MapHud.Child<MeshRenderer>(die);
                outline.material = new Material(Shader.Find("Outline"));
                die.outlinesRenderer = new List<MeshRenderer> { outline };
                die.kindAsset.diceKindConfig = Enum.GetValues(typeof(DiceChallenge.DiceResult.DiceKind)).Cast<DiceChallenge.DiceResult.DiceKind>()
                    .Select(kind => new DiceKindConfig
                    {
                        kind = kind,
                        trueTextureSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero),
                        falseTextureSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero),
                    }).ToList();
                // The dice fall on the table, not on themselves.
                die.ground = spawner.transform;
            });
            UnityEngine.Engine.RunFrames(1);
            return (map, book);
        }

        private static string Text(Component label) => label.GetComponent<TextMeshProUGUI>().text;

        private static string[] Answers(DialogViewManagerMap book) =>
            book.responses.Select(button => MapHud.Get<TextMeshProUGUI>(button, "description").text).ToArray();

        // The shrine's quest opens its dialog on the map through its cinematic (cinematicMapHelper's
        // ShowDialogInstance): the book shows the Spanish text and answers; walking on ends the dialog, and
        // its end callback lets the cinematic finish and gives the map its input back.
        [Fact]
        public void MapDialogIsShownInTheBookAndAnsweredToItsEnd()
        {
            Metagame.Run(metagame =>
            {
                try
                {
                    LocalizationManager.instance.Load(LocalizationManager.LanguageCode.ES);
                    var (map, book) = ShrineScene(metagame);
                    var ended = false;
                    map.RunCinematic(metagame.MapManager.LastQuestStatus.quest.cinematics["onReach"], () => ended = true);
                    UnityEngine.Engine.RunFrames(30);
                    Assert.True(book.IsWindowOpen());
                    Assert.False(map.blockAllInputCanvas.activeSelf);
                    Assert.Equal("Un viejo santuario se alza junto al camino.", Text(book.mapConfig.eventDescription.transform));
                    // The description balloon holds the node's narrator and the icon it names.
                    var balloon = book.mapConfig.ballons.Single();
                    Assert.Equal("Aún arden velas ante él.", balloon.GetComponentInChildren<TextMeshProUGUI>().text);
                    Assert.Equal("potion", balloon.GetComponentInChildren<Image>().sprite.name);
                    Assert.Equal(new[] {"Rezar en el santuario.", "Seguir adelante."}, Answers(book));

                    book.responses[1].Click();
                    UnityEngine.Engine.RunFrames(30);
                    Assert.True(ended);
                    Assert.False(map.IsCinematicRunning);
                    Assert.False(book.IsWindowOpen());
                    Assert.True(map.blockAllInputCanvas.activeSelf);
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }

        // A dialog that the end of another opens, from that one's end callback, keeps its own callback.
        [Fact]
        public void DialogOpenedByTheEndOfAnotherKeepsItsCallback()
        {
            Metagame.Run(metagame =>
            {
                try
                {
                    var (map, book) = ShrineScene(metagame);
                    map.RunCinematic(metagame.MapManager.LastQuestStatus.quest.cinematics["onReach"], () => { });
                    UnityEngine.Engine.RunFrames(30);
                    var dialog = metagame.DialogManager.CurrentDialog;
                    var secondEnded = false;
                    book.ShowDialog(() =>
                    {
                        dialog.Start();
                        book.ShowDialog(() => secondEnded = true);
                    });
                    book.responses[1].Click();
                    UnityEngine.Engine.RunFrames(30);
                    Assert.True(book.IsWindowOpen());
                    book.responses[1].Click();
                    UnityEngine.Engine.RunFrames(30);
                    Assert.True(secondEnded);
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }

        // The shrine's prayer is a dice challenge: each hero throws a regular die with the shrine's three
        // success faces, and the Arcane Mage's stats add a Doom die with two faces. The dice are thrown on the
        // table and read from the face that lands up; with this seed one hero die and the Doom die succeed, so
        // the Doom die dooms the only success, the prayer fails and the shrine stays silent.
        [Fact]
        public void DiceChallengeIsThrownWithTheHeroesDoomDice()
        {
            Metagame.Run(metagame =>
            {
                try
                {
                    var (map, book) = ShrineScene(metagame);
                    UnityEngine.Random.InitState(5);
                    map.RunCinematic(metagame.MapManager.LastQuestStatus.quest.cinematics["onReach"], () => { });
                    UnityEngine.Engine.RunFrames(30);
                    var pray = (DiceChallenge)metagame.DialogManager.CurrentDialog.info.responses[0].challenge;
                    Assert.Equal(new[] {Kind.Hero, Kind.Hero, Kind.Hero, Kind.Doom}, pray.diceResults.Select(die => die.kind));
                    Assert.Equal(new[] {3, 3, 3, 2}, pray.diceResults.Select(die => die.successFaces));
                    // The answer is framed as one with Doom dice.
                    Assert.Same(book.doomFrame, book.responses[0].whoPortrait.sprite);

                    book.responses[0].Click();
                    Assert.Equal("Throw the dice", Text(book.mapConfig.eventDescription.transform));
                    // The book waits for the dice to settle before it goes on.
                    Assert.False(book.responses.Single().gameObject.activeSelf);
                    UnityEngine.Engine.RunFrames(1000);
                    Assert.True(book.responses.Single().gameObject.activeSelf);
                    Assert.Equal(1, pray.diceResults.Count(die => die.kind == Kind.Hero && die.success));
                    Assert.True(pray.diceResults.Single(die => die.kind == Kind.Hero && die.success).doomed);
                    Assert.True(pray.diceResults.Single(die => die.kind == Kind.Doom).success);
                    Assert.Equal("failure", pray.Result);

                    book.responses.Single().Click();
                    Assert.Equal("The shrine stays silent.", Text(book.mapConfig.eventDescription.transform));
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }
    }
}
