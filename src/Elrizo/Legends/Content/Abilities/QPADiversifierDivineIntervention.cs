/*
 * Chooses one target hex for an ability effect and runs a nested action list with that hex bound
 * under a configured name. Execute starts from a copy of the global "ValidHexas" map, multiplies
 * in a distance band around enemy units and then one around hero units, and zeroes an area around
 * an optional previous hex. It saves copies of the map along the way, and if SelectBestHexaFromMap
 * finds nothing on the strictest map, it retries on those copies, dropping the later constraints
 * one at a time. GetParseConfig declares the attribute names that the parser puts into the
 * dictionary the constructor stores.
 */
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
    public class QPADiversifierDivineIntervention : AbilityAction
    {
        /// <summary>
        /// Parsed attribute expressions keyed by the names in GetParseConfig, evaluated afresh
        /// against the context on every Execute call.
        /// </summary>
        IDictionary<string, IExpression> attributes;

        public QPADiversifierDivineIntervention(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context) {
            var source = (Unit) attributes["Source"].GetObject(context);
            var targetHexaKey = (string) attributes.GetObject("TargetHexaName", context, null);
            var actions = (List<AbilityAction>) attributes.GetObject("Actions", context, null);
            var oldHexaItem = (HexGridItem<GameHexGridItemData>) attributes.GetObject("OldHexa", context, null);
            var oldHexaMinDistance = Mathf.RoundToInt(attributes.GetFloat("OldHexaMinDistance", context, 0));
            HexGridItem<GameHexGridItemData> newHexInfluenceSpot = null;
            var units = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context).Filter(Stage.instance.units);
            var enemyUnits = ((UnitTargetHelper)attributes["EnemiesFilter"].GetObject(context)).Execute(context).Filter(Stage.instance.units);
            // Cloned so the in-place edits below land on a private copy instead of the manager's
            // shared map.
            var influenceMap = InfluenceMapManager.Instance.influenceMaps["ValidHexas"].Clone();

            // Distances are rounded to whole hex steps, and unset bounds default to 0; the enemy
            // band map is multiplied by the valid map and then replaces it.
            var minDistanceToEnemies = Mathf.RoundToInt(attributes.GetFloat("MinDistanceToEnemies", context, 0));
            var maxDistanceToEnemies = Mathf.RoundToInt(attributes.GetFloat("MaxDistanceToEnemies", context, 0));
            var mapB = InfluenceMapHelpers.NearUnitMapGenerator(enemyUnits,maxDistanceToEnemies,minDistanceToEnemies);
            mapB.Multiply(influenceMap,1);
            influenceMap = mapB;
            
            // Snapshot with only the enemy constraint applied, used as the last fallback.
            var safeMap = influenceMap.Clone();

            var minDistanceToHeroes = Mathf.RoundToInt(attributes.GetFloat("MinDistanceToHeroes", context, 0));
            var maxDistanceToHeroes = Mathf.RoundToInt(attributes.GetFloat("MaxDistanceToHeroes", context, 0));
            var mapA = InfluenceMapHelpers.NearUnitMapGenerator(units,maxDistanceToHeroes,minDistanceToHeroes);
            mapA.Multiply(influenceMap,1);
            influenceMap = mapA;
            
            // Snapshot with the enemy and hero constraints but taken before the old-hex exclusion,
            // used as the second try.
            var lastMap = influenceMap.Clone();
            
            // Sets influence to 0 around the previous target out to OldHexaMinDistance so the new
            // pick lands elsewhere; skipped when no OldHexa was given.
            if (oldHexaItem != null) {
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, oldHexaItem, influenceMap, 0, oldHexaMinDistance);
            }

            // A null result means no hex qualified; the first fallback drops the old-hex
            // exclusion, and the second also drops the hero band.
            newHexInfluenceSpot = InfluenceMapHelpers.SelectBestHexaFromMap(influenceMap);
            if (newHexInfluenceSpot == null) {
                newHexInfluenceSpot = InfluenceMapHelpers.SelectBestHexaFromMap(lastMap);
            }
            if (newHexInfluenceSpot == null) {
                newHexInfluenceSpot = InfluenceMapHelpers.SelectBestHexaFromMap(safeMap);
            }

            // The nested actions get a fresh read-only child context holding only the chosen hex
            // under TargetHexaName, with the caller's context as parent, and each action runs once
            // in list order; if every map fails, only a log line is written.
            if (newHexInfluenceSpot != null) {
                var context2 = new AbilityContext();
                context2.SetObject(targetHexaKey, newHexInfluenceSpot);
                context2.ReadOnly = true;
                context2.Parent = context;
                foreach (var AbilityAction in actions) {
                    AbilityAction.Execute(context2);
                }
            }
            else {
                Debug.Log("TARGET HEXA NOT FOUND");
            }
        }

        /// <summary>
        /// Source and Ability default to %SOURCE and %ABILITY, and both filters must parse as
        /// UnitTargetHelper objects; the distance attributes are optional, so Execute reads them
        /// with a default of 0.
        /// </summary>
        public static ParseConfig GetParseConfig() {
            return new ParseConfig {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig> {
                    {"Source", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%SOURCE"}},
                    {"Ability", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY"}},
                    {
                        "HeroFilter", new ParseConfig {
                            kind = "GENERIC_OBJECT_EXPRESSION", extraParams = new List<object> {"UnitTargetHelper"}
                        }
                    },
                    {
                        "EnemiesFilter", new ParseConfig {
                            kind = "GENERIC_OBJECT_EXPRESSION", extraParams = new List<object> {"UnitTargetHelper"}
                        }
                    },
                    {"Actions", new ParseConfig {kind = "ACTION_LIST_EXPRESSION"}},
                    {"OldHexa", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"OldHexaMinDistance", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"MinDistanceToHeroes", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"MinDistanceToEnemies", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"MaxDistanceToHeroes", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"MaxDistanceToEnemies", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"TargetHexaName", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
                }
            };
        }
    }
}
