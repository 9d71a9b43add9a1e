/*
 * Writes one named stat on a unit to an exact value. Target is evaluated to a Unit and Stat to the
 * stat's name string. Value is evaluated as a float, and the three are handed to SetStatValue on
 * the unit's stats. All three parameters are required.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using System.Reflection;
using UnityEngine;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class SetStatAction : AbilityAction
    {
        public IExpression targetExpression;
        public IExpression valueExpression;
        public IExpression statExpression;

        public SetStatAction(IDictionary<string, IExpression> attributes)
        {
            targetExpression = attributes.GetValueOrDefault("Target", null);
            valueExpression = attributes.GetValueOrDefault("Value", null);
            statExpression = attributes.GetValueOrDefault("Stat", null);
        }

        public override void Execute(AbilityContext context)
        {
            Unit target = (Unit)targetExpression.GetObject(context);
            // The stat name comes from an expression, so a single action can set a stat chosen at
            // run time. A non-string result throws InvalidCastException.
            string stat = (string)statExpression.GetObject(context);
            // The float is passed through unrounded. A value of 2.7 is stored as 2.7, not 3.
            float value = valueExpression.GetFloat(context);
            target.stats.SetStatValue(stat, value);
        }

        /// <summary>
        /// Parameters are looked up by key, so their order in this dictionary does not matter.
        /// </summary>
        public static ParseConfig GetParseConfig()
        {
            ParseConfig parseConfig = new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
            };
            parseConfig.parameters = new Dictionary<string, ParseConfig>
            {
                { "Target", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "Value", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "Stat", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
            };

            return parseConfig;
        }
    }

}
