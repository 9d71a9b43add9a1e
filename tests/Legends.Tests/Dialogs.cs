using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Model.Metagame.Encounters;
using Elrizo.Legends.Model.Metagame.Map.Quests.Lua;
using Elrizo.Legends.Model.Metagame.Scripts;
using MoonSharp.Interpreter;
using Xunit;
using Path = System.IO.Path;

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
    }
}
