/*
 * Takes health from a target unit on behalf of a source unit. Source defaults to the "%SOURCE"
 * expression, while Target and HealthToRemove must be given. Execute evaluates all three and
 * rounds the amount to an int. It then calls Unit.RemoveHealth with the action's ActionContextId.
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
    public class RemoveHealthAction : AbilityAction
    {
        public IExpression sourceExpression;
        public IExpression targetExpression;
        public IExpression healthToRemoveExpression;

        public RemoveHealthAction(IDictionary<string, IExpression> attributes)
        {
            sourceExpression = attributes.GetValueOrDefault("Source", null);
            targetExpression = attributes.GetValueOrDefault("Target", null);
            healthToRemoveExpression = attributes.GetValueOrDefault("HealthToRemove", null);
        }

        public override void Execute(AbilityContext context)
        {
            Unit source = (Unit)sourceExpression.GetObject(context);
            Unit target = (Unit)targetExpression.GetObject(context);
            // Mathf.RoundToInt rounds to the nearest integer and sends halves to the even
            // neighbour. For example 2.4 gives 2, 2.5 gives 2, 3.5 gives 4 and 2.6 gives 3, so a
            // fractional amount never reaches RemoveHealth.
            int healthToRemove = Mathf.RoundToInt(healthToRemoveExpression.GetFloat(context));

            // ActionContextId comes from the AbilityAction base class and goes along with the
            // source and the amount.
            target.RemoveHealth(source, healthToRemove, ActionContextId);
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
                { "Source", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                    defaultValue = "%SOURCE"
                }},
                { "Target", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "HealthToRemove", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
            };

            return parseConfig;
        }
    }

}
