/*
 * Chooses a teleport hex near heroes and outside a magic aspect's pattern, then runs child actions
 * with that hex bound in a read-only child context. Execute first zeroes, in a clone of the
 * "FreeHexas" map, the first magic aspect's pattern from
 * SBFAspectMagicTeleportTarget.HexesInPattern and the area around that aspect's hex. Hero
 * influence is then masked by that map, and the best hex outside the minDistance area around
 * MainHexa wins. If no such hex scores, the scored hexes farthest from MainHexa are the fallback.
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
    public class SBFAspectPhysicalTeleportTarget : AbilityAction
    {
        IDictionary<string, IExpression> attributes;

        public SBFAspectPhysicalTeleportTarget(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            var source = (Model.Game.Units.Unit)attributes["Source"].GetObject(context);

            var targetHexaName = (string)attributes.GetObject("TargetHexaName", context);
            var actions = (List<AbilityAction>)attributes.GetObject("Actions", context);

            var mainHexa = (HexGridItem<GameHexGridItemData>)attributes.GetObject("MainHexa", context);
            var minDistance = Mathf.RoundToInt(attributes.GetFloat("MinDistance", context, 0));

            HexGridItem<GameHexGridItemData> chosenHex = null;

            var heroFilter = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context);
            var magicAspectFilter = ((UnitTargetHelper)attributes["MagicAspectFilter"].GetObject(context)).Execute(context);
            var influenceMap = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();

            var heroes = heroFilter.Filter(Model.Game.Stage.instance.units);

            // Only the first unit MagicAspectFilter matches is used; with none, the free map stays
            // unchanged.
            var magicAspect = magicAspectFilter.Filter(Model.Game.Stage.instance.units).FirstOrDefault();

            if (magicAspect != null)
            {
                // Pattern length comes from the aspect's rangedAttackRange stat, rounded to a
                // whole number.
                var range = Mathf.RoundToInt(magicAspect.stats.GetStatValue("rangedAttackRange"));

                var hexesInPattern = SBFAspectMagicTeleportTarget.HexesInPattern(magicAspect.HexGridItem, magicAspect.isFlipped, range);

                // Cells zeroed here stay 0 in every score below, since the hero map is multiplied
                // by this map.
                foreach (var hexa in hexesInPattern)
                {
                    influenceMap.values[hexa.index] = 0;
                }

                InfluenceMapLogic.SetConstantInfluenceAroundHex(
                Model.Game.Stage.instance.board.HexGrid, 
                magicAspect.HexGridItem,
                influenceMap,
                0,
                1,
                0);
            }

            {
                var explosivityMap = InfluenceMapLogic.Create();
                explosivityMap.Set(0);

                // All heroes write into one map with arguments 1, 2, 0, through
                // ConstantInfluenceAroundHex rather than the Set variant used for the masks.
                foreach (var hero in heroes)
                {
                    InfluenceMapLogic.ConstantInfluenceAroundHex(
                        Model.Game.Stage.instance.board.HexGrid, 
                        hero.HexGridItem, 
                        explosivityMap,
                        1,
                        2,
                        0);
                }
                explosivityMap.Multiply(influenceMap);

                // Cloned before the MainHexa area is zeroed; only the fallback branch reads this
                // clone.
                var hardToReachExplosivityMap = explosivityMap.Clone();

                // Zeroes cells around MainHexa out to minDistance, so a hex inside that area can
                // win only through the fallback.
                InfluenceMapLogic.SetConstantInfluenceAroundHex(
                    Model.Game.Stage.instance.board.HexGrid, 
                    mainHexa, 
                    explosivityMap, 
                    0, 
                    minDistance, 
                    0);

                var maxValue = explosivityMap.values.Max();

                // A maximum above 0.1 means some hex outside the cleared area still scores; every
                // hex equal to it within float tolerance joins the pool, which always holds at
                // least the maximum's own cell.
                if (maxValue > 0.1f)
                {
                    var hexasToTeleport = new List<int>();
                    explosivityMap.Filter(hexasToTeleport, (i, f) => { return Mathf.Approximately(f, maxValue); });
                    var randomHexaId = hexasToTeleport.Random();

                    chosenHex = Model.Game.Stage.instance.board.HexGrid.mapData[randomHexaId];
                }
                else
                {
                    var hexasToTeleport = new List<int>();
                    // Fallback: among scored hexes, keeps the group farthest from MainHexa and
                    // picks one at random. If no hex scores, the list is empty and no teleport
                    // happens.
                    hardToReachExplosivityMap.Filter(hexasToTeleport, (i, f) => { return f > 0.1f; });
                    if (hexasToTeleport.Count == 0)
                    {
                        // Leaving here skips the child actions altogether, so they never run
                        // without a target.
                        return;
                    }
                    // Groups candidates by hex distance to MainHexa and takes a random member of
                    // the farthest group. Example: candidates at distances 1, 1 and 3 leave only
                    // the distance-3 hex.
                    var randomHexaId = hexasToTeleport.GroupBy(
                        i => HexCoord.Distance(Model.Game.Stage.instance.board.HexGrid.mapData[i].coord, mainHexa.coord)
                    ).OrderByDescending(
                        hexas => hexas.Key
                    ).ToList()[0]
                    .Random();

                    chosenHex = Model.Game.Stage.instance.board.HexGrid.mapData[randomHexaId];
                }
            }



            // Parent links the child context to the caller's, and ReadOnly is set before any
            // action runs.
            var newContext = new AbilityContext();
            newContext.SetObject(targetHexaName, chosenHex);
            newContext.ReadOnly = true;
            newContext.Parent = context;
            foreach (var action in actions)
            {
                action.Execute(newContext);
            }
        }

        /// <summary>
        /// Declares the attribute kinds; both filters must resolve to UnitTargetHelper objects for
        /// the casts in Execute.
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
                    { "MagicAspectFilter", new ParseConfig() {
                        kind = "GENERIC_OBJECT_EXPRESSION",
                        extraParams = new List<object>()
                        {
                            "UnitTargetHelper"
                        }
                    }},
                    { "Actions", new ParseConfig() { kind = "ACTION_LIST_EXPRESSION" } },
                    { "MainHexa", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
                    { "MinDistance", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
                    { "TargetHexaName", new ParseConfig() { kind = "GENERIC_EXPRESSION" } }
                }
            };
        }
    }
}
