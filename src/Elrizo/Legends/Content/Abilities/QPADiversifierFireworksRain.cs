/*
 * Chooses one target hex near hero units that favours high values in the global "Tension" map,
 * then runs a nested action list with that hex bound under a configured name. Execute starts from
 * a copy of "FreeHexas", multiplies in a hero distance band, and optionally zeroes an area around
 * a previous hex, keeping copies taken before and after that step. Each candidate map is weighted
 * by tension, normalized and cut into a 0/1 mask by TensionCutoff before a hex is selected, and
 * the first map that yields a hex is used.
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
    public class QPADiversifierFireworksRain : AbilityAction
    {
        /// <summary>
        /// Parsed attribute expressions keyed by the names in GetParseConfig and evaluated again on
        /// each Execute.
        /// </summary>
        IDictionary<string, IExpression> attributes;

        public QPADiversifierFireworksRain(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context) {
            var source = (Unit) attributes["Source"].GetObject(context);
            var targetHexaKey = (string) attributes.GetObject("TargetHexaName", context, null);
            var actions = (List<AbilityAction>) attributes.GetObject("Actions", context, null);
            var oldHexaItem = (HexGridItem<GameHexGridItemData>) attributes.GetObject("OldHexa", context, null);
            var oldHexaMinDistance = Mathf.RoundToInt(attributes.GetFloat("OldHexaMinDistance", context, 0));
            HexGridItem<GameHexGridItemData> newHexInfluenceSpot = null;
            var heroes = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context).Filter(Stage.instance.units);
            var influenceMap = InfluenceMapManager.Instance.influenceMaps["FreeHexas"].Clone();

            var minDistanceToHeroes = Mathf.RoundToInt(attributes.GetFloat("MinDistanceToHeroes", context, 0));
            var maxDistanceToHeroes = Mathf.RoundToInt(attributes.GetFloat("MaxDistanceToHeroes", context, 0));
            var mapA = InfluenceMapHelpers.NearUnitMapGenerator(heroes,maxDistanceToHeroes,minDistanceToHeroes);
            mapA.Multiply(influenceMap,1);
            influenceMap = mapA;
            
            // Copy taken before the old-hex exclusion, tried last as the loosest option.
            var safeMap = influenceMap.Clone();
            
            if (oldHexaItem != null) {
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, oldHexaItem, influenceMap, 0, oldHexaMinDistance);
            }

            // Copy taken right after the old-hex exclusion.
            var unsafeMap = influenceMap.Clone();

            // Used only as the argument to Multiply below, never as the receiver, so it is read
            // without cloning.
            var tensionMap = InfluenceMapManager.Instance.influenceMaps["Tension"];

            var tensionCutoff = attributes.GetFloat("TensionCutoff", context, 0);

            // The maps are tried in this order, and Multiply and Normalize change each one in
            // place; the loop stops at the first map that gives a hex, so the maps after it are
            // never touched.
            foreach (var map in new[] {influenceMap, unsafeMap, safeMap})
            {
                map.Multiply(tensionMap,1);
                map.Normalize();
                // The mask gives 1 only where the normalized value is positive and at least
                // TensionCutoff; for example, with a cutoff of 0.6 a hex at 0.75 is kept, one at
                // 0.4 is dropped, and a hex at 0 is dropped even if the cutoff is negative.
                newHexInfluenceSpot = InfluenceMapHelpers.SelectBestHexaFromMap(map.WithFunc((i,f)=> (f <= 0 || f < tensionCutoff) ? 0 : 1));
                if (newHexInfluenceSpot != null)
                {
                    break;
                }
            }

            // This is the same hand-off as the divine-intervention action: a read-only child
            // context holds the hex under TargetHexaName, with the caller's context as parent, and
            // if no hex was found only a log line is written.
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
        /// Same shape as the divine-intervention config, without the enemy filter and its distance
        /// band, plus TensionCutoff, which is not marked optional.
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
                    {"Actions", new ParseConfig {kind = "ACTION_LIST_EXPRESSION"}},
                    {"OldHexa", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"OldHexaMinDistance", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"MinDistanceToHeroes", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"TensionCutoff", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
                    {"MaxDistanceToHeroes", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}},
                    {"TargetHexaName", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
                }
            };
        }
    }
}
