/*
 * Marks a hit as legendary. The Hit expression, which falls back to "%HIT" when the attribute is
 * left out, is evaluated to a HitData and its legendary flag is set.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using System.Reflection;
using UnityEngine;
using Elrizo.Legends.Utils;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class MarkHitLegendary : AbilityAction
    {
        public IExpression hitExpression;

        public MarkHitLegendary(IDictionary<string, IExpression> attributes)
        {
            hitExpression = attributes.GetValueOrDefault("Hit", null);
        }

        public override void Execute(AbilityContext context)
        {
            // A value that is not HitData throws InvalidCastException.
            HitData hit = (HitData)hitExpression.GetObject(context);
            // The flag is only set to true here. This action never clears it.
            hit.legendary = true;
        }

        public static ParseConfig GetParseConfig()
        {
            ParseConfig parseConfig = new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
            };
            parseConfig.parameters = new Dictionary<string, ParseConfig>
            {
                { "Hit", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                    defaultValue = "%HIT"
                }},
            };

            return parseConfig;
        }
    }

}
