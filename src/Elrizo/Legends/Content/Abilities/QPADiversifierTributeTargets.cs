/*
 * Picks up to a given number of new tribute hexes at random and runs a nested action list once for
 * each pick. Execute sets 1 around every unit from UnitFilter out to MaxDistanceToUnits and
 * multiplies that mask by a copy of "FreeHexas" in which the areas around existing tributes from
 * TributesFilter were set to 0. It then draws hexes one at a time from those with a positive
 * value, zeroing a spacing radius around each pick so that later picks stay apart, and stops early
 * when no candidate remains. Each pick gets its own read-only child context holding the hex and,
 * when those names are configured, its index and the total count.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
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
    public class QPADiversifierTributeTargets : AbilityAction
    {
        /// <summary>
        /// Parsed attribute expressions keyed by the names in GetParseConfig and evaluated again on
        /// each Execute.
        /// </summary>
        IDictionary<string, IExpression> attributes;

        public QPADiversifierTributeTargets(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context) {
            var source = (Unit) attributes["Source"].GetObject(context);
            var iteratorName = (string) attributes.GetObject("IteratorName", context, null);
            var iteratorIndexName = (string) attributes.GetObject("IteratorIndexName", context, null);
            var iteratorCountName = (string) attributes.GetObject("IteratorCountName", context, null);
            var actions = (List<AbilityAction>) attributes.GetObject("Actions", context, null);
            // Defaults to 3 when Tributes is absent, and a negative value throws; 0 is allowed and
            // makes the selection loop below skip entirely, so no actions run.
            var amount = Mathf.RoundToInt(attributes.GetFloat("Tributes", context, 3));
            if (amount < 0) {
                throw new Exception("Tributes cant be less than 0");
            }
            // Each distance is rounded to whole hex steps and defaults to 1 when unset.
            var minDistanceFromOldTributes = Mathf.RoundToInt(attributes.GetFloat("MinDistanceFromOldTributes", context, 1));
            var minDistanceBetweenNewTributes = Mathf.RoundToInt(attributes.GetFloat("MinDistanceBetweenNewTributes", context, 1));
            var maxDistanceToUnits = Mathf.RoundToInt(attributes.GetFloat("MaxDistanceToUnits", context, 1));

            var newTributes = new List<HexGridItem<GameHexGridItemData>>();
            
            // Cloned so the zeroing below edits a private copy and not the manager's shared map.
            var safeMap = InfluenceMapManager.Instance.influenceMaps["FreeHexas"].Clone();
            
            List<Unit> mobs = null;
            mobs = ((UnitTargetHelper)attributes["UnitFilter"].GetObject(context)).Execute(context).Filter(Stage.instance.units);

            foreach (var tribute in ((UnitTargetHelper)attributes["TributesFilter"].GetObject(context)).Execute(context).Filter(Stage.instance.units))
            {
                // Each existing tribute zeroes its surroundings out to MinDistanceFromOldTributes,
                // which keeps new picks away from old ones.
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, tribute.HexGridItem, safeMap, 0, minDistanceFromOldTributes);
            }
            
            // Starts from a fresh map, so only hexes near some unit picked by UnitFilter get the
            // value 1 in the loop below.
            var unsafeMap = InfluenceMapLogic.Create();

            foreach (var mob in mobs)
            {
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, mob.HexGridItem, unsafeMap, 1, maxDistanceToUnits);
            }
            
            // Multiplying by the safe map carries the zeros around old tributes into the candidate
            // mask.
            unsafeMap.Multiply(safeMap,1);

            // Holds map indices; Filter adds every hex whose value is still positive.
            var candidate = new List<int>();
            while (newTributes.Count < amount)
            {
                unsafeMap.Filter(candidate, (i, f) => f > 0);
                if (candidate.Count == 0)
                {
                    break;
                }
                // The random index is looked up directly in the grid's mapData, so map indices and
                // grid indices must line up.
                var newTribute = Stage.instance.board.HexGrid.mapData[candidate.Random()];
                newTributes.Add(newTribute);
                // Zeroes the area around the pick out to MinDistanceBetweenNewTributes; for
                // example, with Tributes at 3, if the second pick's radius removes the last
                // positive hex, the third pass finds no candidate and the loop ends with two.
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, newTribute, unsafeMap, 0, minDistanceBetweenNewTributes);
                // Cleared so the next Filter pass starts from an empty list instead of indices
                // that were just zeroed.
                candidate.Clear();
            }

            // The actions run once for each tribute in pick order; with two picks they see index 0
            // and then 1, and count 2 both times.
            for(int i=0;i<newTributes.Count;i++)
            {
                var newTribute = newTributes[i];
                
                var newContext = new AbilityContext();
                newContext.SetObject(iteratorName, newTribute);
                // The index and count are bound only when their optional names were configured.
                if (iteratorIndexName != null)
                {
                    newContext.SetInt(iteratorIndexName, i);
                }

                if (iteratorCountName != null)
                {
                    newContext.SetInt(iteratorCountName, newTributes.Count);
                }
                newContext.ReadOnly = true;
                newContext.Parent = context;
                foreach (var AbilityAction in actions) {
                    AbilityAction.Execute(newContext);
                }
            }
        }

        /// <summary>
        /// IteratorName is required because each child context stores the hex under it, while
        /// IteratorIndexName and IteratorCountName are optional.
        /// </summary>
        public static ParseConfig GetParseConfig() {
            return new ParseConfig {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig> {
                    {"Source", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%SOURCE"}},
                    {"Ability", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY"}},
                    {
                        "UnitFilter", new ParseConfig {
                            kind = "GENERIC_OBJECT_EXPRESSION", extraParams = new List<object> {"UnitTargetHelper"}
                        }
                    },
                    {
                        "TributesFilter", new ParseConfig {
                            kind = "GENERIC_OBJECT_EXPRESSION", extraParams = new List<object> {"UnitTargetHelper"}
                        }
                    },
                    {"MinDistanceFromOldTributes", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
                    {"MinDistanceBetweenNewTributes", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
                    {"MaxDistanceToUnits", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
                    {"Actions", new ParseConfig {kind = "ACTION_LIST_EXPRESSION"}},
                    {"IteratorName", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
                    {"IteratorIndexName", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"IteratorCountName", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"Tributes", new ParseConfig {kind = "GENERIC_EXPRESSION"}}
                }
            };
        }
    }
}
