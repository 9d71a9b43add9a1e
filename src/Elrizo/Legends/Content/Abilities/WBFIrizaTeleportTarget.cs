/*
 * Chooses a teleport hex near the units matched by HeroFilter and runs a list of actions with it.
 * Hexes within 2 of each hero are marked on a blank map and kept only where a copy of the
 * FreeHexas map allows. Hexes within MinDistance of MainHexa are then zeroed, and one top-scoring
 * hex above 0.1 is drawn at random. When no score exceeds 0.1, the scores from before the
 * MinDistance cut are used, and a hex is drawn from the candidates farthest from MainHexa. No
 * threat map or aspect filter enters the scoring, and when no candidate exists the actions are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Content.Abilities
{
    public class WBFIrizaTeleportTarget : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public WBFIrizaTeleportTarget(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            _ = ((Unit)attributes["Source"].GetObject(context));
            var targetContextName = (string)attributes.GetObject("TargetHexaName", context);
            var actions = (List<AbilityAction>)attributes.GetObject("Actions", context);
            var mainHexa = (HexGridItem<GameHexGridItemData>)attributes.GetObject("MainHexa", context);
            // Rounded by Unity's rule, halves to even: 2.5 gives 2 and 3.5 gives 4.
            var minDistance = Mathf.RoundToInt(attributes.GetFloat("MinDistance", context));

            HexGridItem<GameHexGridItemData> target = null;
            var hero = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context);

            // Cloned so this call's products never alter the map held by InfluenceMapManager.
            var freeHexas = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();
            var heroes = hero.Filter(Stage.instance.units);

            {
                var enemiesInfluence = InfluenceMapLogic.Create();
                enemiesInfluence.Set(0f);
                foreach (var enemy in heroes)
                {
                    // Each hero contributes value 1 with radius 2 through
                    // ConstantInfluenceAroundHex, a different call from the Set variant used for
                    // MainHexa below.
                    InfluenceMapLogic.ConstantInfluenceAroundHex(Stage.instance.board.HexGrid, enemy.HexGridItem, enemiesInfluence, 1f, 2, 0);
                }
                // Hexes marked as not free drop to zero here and stay excluded from both the main
                // and fallback picks.
                enemiesInfluence.Multiply(freeHexas, 1f);

                // Cloned before the MinDistance cut, so the fallback can still offer hexes close
                // to MainHexa.
                var influenceMap = enemiesInfluence.Clone();
                // Writes 0 within MinDistance of MainHexa on the main map only.
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, mainHexa, enemiesInfluence, 0f, minDistance, 0);

                var finalInfluenceMap = enemiesInfluence;

                var max = finalInfluenceMap.values.Max();
                // Example: with MinDistance 3 and every hero 1 step from MainHexa, each hex within
                // 2 of a hero is at most 3 from MainHexa, so all are zeroed and the fallback runs.
                if (max > 0.1f)
                {
                    var result = new List<int>();
                    finalInfluenceMap.Filter(result, (i, f) =>
                    {
                        // Float tolerance keeps all tied maxima as candidates for the random draw.
                        return Mathf.Approximately(f, max);
                    });
                    var idx = result.Random();
                    target = Stage.instance.board.HexGrid.mapData[idx];
                } 
                else
                {
                    var result = new List<int>();
                    influenceMap.Filter(result, (i, f) =>
                    {
                        return f > 0.1f;
                    });

                    // Returning here skips the child context, so no action runs when nothing near
                    // a hero scores above 0.1.
                    if (result.Count == 0)
                        return;
                    // Fallback picks randomly among the candidate hexes at the greatest distance
                    // from MainHexa; with an empty candidate list no teleport happens.
                    var farthestHexas = result.GroupBy(i => HexCoord.Distance(Stage.instance.board.HexGrid.mapData[i].coord, mainHexa.coord)).OrderByDescending(hexas => hexas.Key).ToList()[0];
                    // One hex from the farthest distance group is drawn at random.
                    var idx = farthestHexas.Random();

                    target = Stage.instance.board.HexGrid.mapData[idx];
                }
            }

            var newContext = new AbilityContext();
            newContext.SetObject(targetContextName, target);
            // The hex is stored before the context is marked read-only, and the caller's context
            // is linked as Parent rather than written to.
            newContext.ReadOnly = true;
            newContext.Parent = context;

            // Actions run in list order and share the same child context.
            foreach (var attributeAction in actions)
            {
                attributeAction.Execute(newContext);
            }
        }

        public static ParseConfig GetParseConfig()
        {
            // Keys must match those Execute reads; there is no MagicAspectFilter entry, since no
            // aspect unit is consulted here.
            var parseConfig = new ParseConfig()
            {
                type = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    { "Source", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION, defaultValue = "%SOURCE"} },
                    { "Ability", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION, defaultValue = "%ABILITY"} },
                    { "HeroFilter", new ParseConfig() { kind = ParseKind.GENERIC_OBJECT_EXPRESSION, extraParams = new List<object>() {nameof(UnitTargetHelper)}} },
                    { "Actions", new ParseConfig() { kind = ParseKind.ACTION_LIST_EXPRESSION} },
                    { "MainHexa", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION} },
                    { "MinDistance", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION} },
                    { "TargetHexaName", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION} },
                }
            };

            return parseConfig;
        }
    }
}
