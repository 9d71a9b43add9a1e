/*
 * Chooses a teleport hex and an orientation flag, then runs child actions with both bound in a
 * read-only child context. For each of the two orientations, Execute builds a score map: every hex
 * in a hero's ray pattern gains 1, every hex in an aspect's pattern drops to 0, and the result is
 * masked by a clone of the "FreeHexas" map. The orientations that reach the highest score pool
 * their best free cells, each tagged with its orientation, and one entry is taken at random.
 * HexesInPattern is public and static and is also called by SBFAspectPhysicalTeleportTarget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Content.Abilities
{
    public class SBFAspectMagicTeleportTarget : AbilityAction
    {
        IDictionary<string, IExpression> attributes;

        public SBFAspectMagicTeleportTarget(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            var source = (Model.Game.Units.Unit)attributes["Source"].GetObject(context);

            var targetHexaName = (string)attributes.GetObject("TargetHexaName", context);
            var flipInfoName = (string)attributes.GetObject("FlipInfoName", context);
            var actions = (List<AbilityAction>)attributes.GetObject("Actions", context);

            var mainHexa = (HexGridItem<GameHexGridItemData>)attributes.GetObject("MainHexa", context);
            var minDistance = Mathf.RoundToInt(attributes.GetFloat("MinDistance", context, 0));
            var attackRange = Mathf.RoundToInt(attributes.GetFloat("AttackRange", context, 0));

            HexGridItem<GameHexGridItemData> chosenHex = null;
            var flipped = false;

            // Both filters are evaluated once against the context and then applied to all units on
            // the stage.
            var heroFilter = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context);
            var aspectFilter = ((UnitTargetHelper)attributes["AspectFilter"].GetObject(context)).Execute(context);
            var influenceMap = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();

            var heroes = heroFilter.Filter(Model.Game.Stage.instance.units);
            var aspects = aspectFilter.Filter(Model.Game.Stage.instance.units);

            bool[] flips = { false, true };

            var influenceMaps = new List<InfluenceMap>();

            foreach (var flip in flips)
            {
                var flippedInfluenceMap = InfluenceMapLogic.Create();
                // Starts from 0 so a cell's score is only its count of hero pattern hits.
                flippedInfluenceMap.Set(0);
                AddSourcesFromHeroes(flippedInfluenceMap, heroes, aspects, flip, attackRange);
                // Masking by the free map zeroes every cell that map scores 0.
                flippedInfluenceMap.Multiply(influenceMap);
                influenceMaps.Add(flippedInfluenceMap);
            }

            {
                // Takes the best score per orientation and the overall best; an orientation whose
                // best falls short adds no candidates, and on a tie both orientations feed the
                // pool.
                var alternateMapValues = influenceMaps.Select(map => map.values.Max()).ToArray();
                var maxValue = alternateMapValues.Max();
                var bestHexas = new List<Tuple<bool, int>>();

                // The loop index is also the position in influenceMaps, so flips[i] and
                // influenceMaps[i] always describe the same orientation.
                for (int i = 0; i < flips.Length; i++)
                {
                    var flip = flips[i];
                    var maxHexaValues = alternateMapValues[i];

                    // Uses Unity's float tolerance rather than ==, since the scores come from sums
                    // and products of floats.
                    if (Mathf.Approximately(maxValue, maxHexaValues))
                    {
                        var hexasToTeleport = new List<int>();
                        // Only free cells can match and join the pool, even when every score is 0.
                        influenceMaps[i].Filter(hexasToTeleport, (i, f) => { return influenceMap.values[i] > 0 && Mathf.Approximately(f, maxValue); });
                        bestHexas.AddRange(hexasToTeleport.Select(i => new Tuple<bool, int>(flip, i)));
                    }
                }

                // An empty pool here would leave nothing to pick; while any cell is free, at least
                // one free cell matches the maximum.
                var randomHex = bestHexas.Random();
                var randomHexaIndex = randomHex.Item2;

                chosenHex = Model.Game.Stage.instance.board.HexGrid.mapData[randomHexaIndex];
                flipped = randomHex.Item1;
            }


            var newContext = new AbilityContext();
            newContext.SetObject(targetHexaName, chosenHex);
            // The chosen orientation reaches the actions as a float under FlipInfoName via
            // BoolToFloat, while the hex goes under TargetHexaName.
            newContext.SetFloat(flipInfoName, flipped.BoolToFloat());
            newContext.ReadOnly = true;
            newContext.Parent = context;
            foreach (var action in actions)
            {
                action.Execute(newContext);
            }
        }

        /// <summary>
        /// Adds 1 per hero pattern covering a cell, then sets 0 on every cell any aspect pattern
        /// covers; because the zeroing runs after all additions, one aspect cancels any number of
        /// heroes. Example: two heroes reaching cell X give it 2, and an aspect reaching X resets
        /// it to 0. Patterns use !flipped, so orientation false scores with the 3, 1, 5 direction
        /// set.
        /// </summary>
        void AddSourcesFromHeroes(InfluenceMap influenceMap, List<Model.Game.Units.Unit> heroes, List<Model.Game.Units.Unit> aspects, bool flipped, int range)
        {
            foreach (var hero in heroes)
            {
                foreach (var hexa in HexesInPattern(hero.HexGridItem, !flipped, range))
                {
                    influenceMap.values[hexa.index] += 1;
                }
            }

            foreach (var aspect in aspects)
            {
                foreach (var hexa in HexesInPattern(aspect.HexGridItem, !flipped, range))
                {
                    influenceMap.values[hexa.index] = 0;
                }
            }
        }

        /// <summary>
        /// Walks three rays of range steps each out from center: directions 0, 2 and 4 when not
        /// flipped, and 3, 1 and 5 when flipped. Range 2 unflipped gives steps 1 and 2 along 0, 2
        /// and 4, six entries at most; a range of 0 or below gives an empty list. Each entry comes
        /// straight from board.GetHexItem, and Distinct drops repeats.
        /// </summary>
        public static List<HexGridItem<GameHexGridItemData>> HexesInPattern(HexGridItem<GameHexGridItemData> center, bool flipped, int range)
        {
            var board = Model.Game.Stage.instance.board;

            var hexesInPattern = new List<HexGridItem<GameHexGridItemData>>();

            for (int i = 0; i < range; i++)
            {
                var topHexCoord = HexCoord.GetInDirection(center.coord, flipped ? 3 : 0, i + 1);
                var topHex = board.GetHexItem(topHexCoord);
                hexesInPattern.Add(topHex);

                var leftHexCoord = HexCoord.GetInDirection(center.coord, flipped ? 1 : 2, i + 1);
                var leftHex = board.GetHexItem(leftHexCoord);
                hexesInPattern.Add(leftHex);

                var rightHexCoord = HexCoord.GetInDirection(center.coord, flipped ? 5 : 4, i + 1);
                var rightHex = board.GetHexItem(rightHexCoord);
                hexesInPattern.Add(rightHex);
            }

            return hexesInPattern.Distinct().ToList();
        }

        /// <summary>
        /// Declares the attribute kinds; HeroFilter and AspectFilter must resolve to
        /// UnitTargetHelper objects, which Execute casts them to.
        /// </summary>
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig()
            {
                type = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    { "Source", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "%SOURCE" } },
                    { "Ability", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY" } },
                    { "HeroFilter", new ParseConfig() {
                        kind = "GENERIC_OBJECT_EXPRESSION",
                        extraParams = new List<object>()
                        {
                            "UnitTargetHelper"
                        }
                    }},
                    { "AspectFilter", new ParseConfig() {
                        kind = "GENERIC_OBJECT_EXPRESSION",
                        extraParams = new List<object>()
                        {
                            "UnitTargetHelper"
                        }
                    }},
                    { "Actions", new ParseConfig() { kind = "ACTION_LIST_EXPRESSION" } },
                    { "MainHexa", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
                    { "MinDistance", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
                    { "AttackRange", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
                    { "TargetHexaName", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
                    { "FlipInfoName", new ParseConfig() { kind = "GENERIC_EXPRESSION" } }
                }
            };
        }
    }
}
