/*
 * Picks a target hex and runs a list of actions with it. Execute evaluates its attribute
 * expressions against the context, then zeroes every hex in the pattern of the first unit matched
 * by MagicAspectFilter in a copy of the FreeHexas map. Hexes within Range of Source are then
 * weighted by the normalized Threat map and by that free-hex copy. One of the top-scoring hexes is
 * drawn at random, or the source's own hex is used when no score exceeds 0.1. The actions run in a
 * new read-only child context that holds the hex under the name given by TargetHexaName.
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
    public class SBFAspectSummonerAttackTarget : AbilityAction
    {
        /// <summary>
        /// Parsed expressions keyed by parameter name; each is evaluated against the context passed
        /// to Execute, so values can differ between calls.
        /// </summary>
        private IDictionary<string, IExpression> attributes;

        public SBFAspectSummonerAttackTarget(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            var source = ((Unit)attributes["Source"].GetObject(context));
            var targetContextName = (string)attributes.GetObject("TargetHexaName", context);
            var actions = (List<AbilityAction>)attributes.GetObject("Actions", context);
            var mainHexa = (HexGridItem<GameHexGridItemData>)attributes.GetObject("MainHexa", context);
            // Range is rounded by Unity's rule, where halves go to the even neighbour: 2.5 gives 2
            // and 3.5 gives 4.
            var range = Mathf.RoundToInt(attributes.GetFloat("Range", context));


            HexGridItem<GameHexGridItemData> target = null;
            // Each filter attribute evaluates to a helper that is executed with the context; the
            // resulting filters then select units from Stage.instance.units.
            var hero = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context);
            var aspect = ((UnitTargetHelper)attributes["MagicAspectFilter"].GetObject(context)).Execute(context);

            // Cloned so that zeroing hexes below changes only this call's copy, not the map held
            // by InfluenceMapManager.
            var freeHexas = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();
            hero.Filter(Stage.instance.units);

            // Only the first unit matched by the aspect filter counts; if none match, no hex is
            // cleared.
            var aspectEnemy = aspect.Filter(Stage.instance.units).FirstOrDefault();
            if (aspectEnemy != null)
            {
                var rangedAttackRange = Mathf.RoundToInt(aspectEnemy.stats.GetStatValue("rangedAttackRange"));
                foreach (var hexa in SBFAspectMagicTeleportTarget.HexesInPattern(aspectEnemy.HexGridItem, aspectEnemy.isFlipped, rangedAttackRange))
                {
                    // Influence map values share the hex grid's index space, so a zero here
                    // removes that hex from any product that includes freeHexas.
                    freeHexas.values[hexa.index] = 0f;
                }
            }

            {
                var threatMap = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["Threat"].Clone();
                threatMap.Normalize();
                var influenceMap = InfluenceMapLogic.Create();
                influenceMap.Set(0f);
                // The map starts at zero everywhere and gets value 1 with radius Range around the
                // source hex, so only that area can score above zero.
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, source.HexGridItem, influenceMap, 1f, range, 0);
                // After both products, a hex scores zero if it lies outside the range area,
                // carries no threat, or was cleared above.
                influenceMap.Multiply(threatMap, 1f);
                influenceMap.Multiply(freeHexas, 1f);

                var finalInfluenceMap = influenceMap;

                var max = finalInfluenceMap.values.Max();
                // Example: if the highest score is 0.08, no hex is chosen here and the source hex
                // is used below.
                if (max > 0.1f)
                {
                    var result = new List<int>();
                    // Keeps every index whose score equals the maximum within float tolerance, so
                    // ties survive and one is drawn at random.
                    finalInfluenceMap.Filter(result, (i, f) =>
                    {
                        return Mathf.Approximately(f, max);
                    });
                    var idx = result.Random();
                    target = Stage.instance.board.HexGrid.mapData[idx];
                }
            }

            if (target == null)
            {
                // This fallback keeps target non-null, so the actions run on every call.
                target = source.HexGridItem;
            }

 
            var newContext = new AbilityContext();
            newContext.SetObject(targetContextName, target);
            // The hex is stored before the context is marked read-only, and the caller's context
            // is linked as Parent rather than written to.
            newContext.ReadOnly = true;
            newContext.Parent = context;

            foreach (var attributeAction in actions)
            {
                attributeAction.Execute(newContext);
            }
        }

        public static ParseConfig GetParseConfig()
        {
            // Parameter names here must match the keys Execute reads; Source and Ability default
            // to the %SOURCE and %ABILITY expressions.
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
                    { "Range", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION} },
                    { "TargetHexaName", new ParseConfig() { kind = ParseKind.GENERIC_EXPRESSION} },
                }
            };

            return parseConfig;
        }
    }
}
