/*
 * Calls Unit.ChargeStepCost for one path step, with true as its second argument. Unit must
 * evaluate to a Unit and Step to a Path.Step. Neither parameter is marked optional or given a
 * default.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using System.Reflection;
using UnityEngine;
using Elrizo.Legends.Utils;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class ReturnStepAction : AbilityAction
    {
        public IExpression unitExpression;
        public IExpression stepExpression;

        public ReturnStepAction(IDictionary<string, IExpression> attributes)
        {
            unitExpression = attributes.GetValueOrDefault("Unit", null);
            stepExpression = attributes.GetValueOrDefault("Step", null);
        }

        public override void Execute(AbilityContext context)
        {
            Unit unit = (Unit)unitExpression.GetObject(context);
            // Step must be a Path.Step object. Any other value throws InvalidCastException before
            // the unit is touched.
            Path.Step step = (Path.Step)stepExpression.GetObject(context);
            // The true here is the only difference from a plain call. The step object itself is
            // passed as evaluated.
            unit.ChargeStepCost(step, true);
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
                { "Unit", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "Step", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
            };

            return parseConfig;
        }
    }

}
