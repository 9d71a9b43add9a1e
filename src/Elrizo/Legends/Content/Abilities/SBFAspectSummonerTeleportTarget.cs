/*
 * Chooses a teleport hex near the units matched by HeroFilter and runs a list of actions with it.
 * A copy of the FreeHexas map loses every hex in the pattern of the first MagicAspectFilter unit.
 * Hexes within 3 of any matched hero are marked, kept only where free, cut to zero within
 * MinDistance of MainHexa, and weighted by the inverted, normalized Threat map plus one. A top
 * scorer above 0.1 is drawn at random; otherwise the same scores without the MinDistance cut are
 * used, and the candidates farthest from MainHexa are drawn from instead. The actions get the hex
 * in a read-only child context, and when no candidate exists they are skipped.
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
    public class SBFAspectSummonerTeleportTarget : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public SBFAspectSummonerTeleportTarget(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            _ = ((Unit)attributes["Source"].GetObject(context));
            var targetContextName = (string)attributes.GetObject("TargetHexaName", context);
            var actions = (List<AbilityAction>)attributes.GetObject("Actions", context);
            var mainHexa = (HexGridItem<GameHexGridItemData>)attributes.GetObject("MainHexa", context);
            // Rounded by Unity's rule, halves to even: a MinDistance of 1.5 gives 2, and 2.5 gives
            // 2.
            var minDistance = Mathf.RoundToInt(attributes.GetFloat("MinDistance", context));


            HexGridItem<GameHexGridItemData> target = null;
            var hero = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context);
            var aspect = ((UnitTargetHelper)attributes["MagicAspectFilter"].GetObject(context)).Execute(context);

            var freeHexas = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();
            // The matched heroes are kept because each one spreads influence below.
            var heroes = hero.Filter(Stage.instance.units);

            var aspectEnemy = aspect.Filter(Stage.instance.units).FirstOrDefault();
            if (aspectEnemy != null)
            {
                var rangedAttackRange = Mathf.RoundToInt(aspectEnemy.stats.GetStatValue("rangedAttackRange"));
                foreach (var hexa in SBFAspectMagicTeleportTarget.HexesInPattern(aspectEnemy.HexGridItem, aspectEnemy.isFlipped, rangedAttackRange))
                {
                    // Zeroing shares the hex index space with the maps built below, so these hexes
                    // drop out of both the main and fallback scores.
                    freeHexas.values[hexa.index] = 0f;
                }
            }

            {
                var enemiesInfluence = InfluenceMapLogic.Create();
                enemiesInfluence.Set(0f);
                foreach (var enemy in heroes)
                {
                    // Each hero marks hexes with value 1 and radius 3 around its own hex, so
                    // candidates cluster around heroes.
                    InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, enemy.HexGridItem, enemiesInfluence, 1f, 3, 0);
                }
                enemiesInfluence.Multiply(freeHexas, 1f);

                // Cloned before the MinDistance cut, so the fallback can still offer hexes close
                // to MainHexa.
                var influenceMap = enemiesInfluence.Clone();
                // Writes 0 within MinDistance of MainHexa on the main map only.
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, mainHexa, enemiesInfluence, 0f, minDistance, 0);

                var threatMap = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["Threat"].Clone();
                threatMap = threatMap.Normalize();
                threatMap.Invert();
                var ones = InfluenceMapLogic.Create();
                ones.Set(1f);
                // Adding a map of ones raises every threat factor by one, so a hex whose inverted
                // threat is 0 keeps its score instead of being zeroed; an inverted threat of 0.5
                // turns a score of 1 into 1.5.
                threatMap.Add(ones, 1f);

                enemiesInfluence.Multiply(threatMap, 1f);

                // The fallback map gets the same threat weighting, so its scores sit on the same
                // scale as the main map.
                influenceMap.Multiply(threatMap, 1f);

                var finalInfluenceMap = enemiesInfluence;

                var max = finalInfluenceMap.values.Max();
                // Example: if every free hex near the heroes lies within MinDistance of MainHexa,
                // all main scores are 0 and the fallback branch runs.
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

                    // Returning here skips the child context and the action list, unlike the
                    // attack variant, which falls back to the source hex.
                    if (result.Count == 0)
                        return;
                    // Fallback: among hexes near heroes that score above 0.1, take those farthest
                    // from MainHexa. Groups are keyed by distance and sorted descending, so index
                    // 0 holds the farthest ring. With no candidates, no teleport happens.
                    var farthestHexas = result.GroupBy(i => HexCoord.Distance(Stage.instance.board.HexGrid.mapData[i].coord, mainHexa.coord)).OrderByDescending(hexas => hexas.Key).ToList()[0];
                    // Ties at the greatest distance are broken at random.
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
            // Keys must match those Execute reads; MinDistance takes the place of Range in the
            // attack variant.
            var parseConfig = new ParseConfig()
            {
                type = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    { "Source", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION, defaultValue = "%SOURCE"} },
                    { "Ability", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION, defaultValue = "%ABILITY"} },
                    { "HeroFilter", new ParseConfig() { kind = ParseKind.GENERIC_OBJECT_EXPRESSION, extraParams = new List<object>() {nameof(UnitTargetHelper)}} },
                    { "MagicAspectFilter", new ParseConfig() { kind = ParseKind.GENERIC_OBJECT_EXPRESSION, extraParams = new List<object>() {nameof(UnitTargetHelper)}} },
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
