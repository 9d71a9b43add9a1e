/*
 * Turns a named state on a unit on or off. Target is evaluated to a Unit and State to the state's
 * name. Value is evaluated as a float, where a positive number enables the state and anything else
 * disables it. All three parameters are required.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using System.Reflection;
using UnityEngine;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class SetStateAction : AbilityAction
    {
        public IExpression targetExpression;
        public IExpression valueExpression;
        public IExpression stateExpression;

        public SetStateAction(IDictionary<string, IExpression> attributes)
        {
            targetExpression = attributes.GetValueOrDefault("Target", null);
            valueExpression = attributes.GetValueOrDefault("Value", null);
            stateExpression = attributes.GetValueOrDefault("State", null);
        }

        public override void Execute(AbilityContext context)
        {
            Unit target = (Unit)targetExpression.GetObject(context);
            // A non-string State result throws InvalidCastException before anything changes.
            string state = (string)stateExpression.GetObject(context);

            // The test is strictly greater than zero. For example 1 or 0.5 enable the state, while
            // 0 and -1 disable it.
            if (valueExpression.GetFloat(context) > 0)
            {
                target.states.Enable(state);
            }
            else
            {
                target.states.Disable(state);
            }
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
                { "Target", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "Value", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "State", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
            };

            return parseConfig;
        }
    }

}
