/*
 * Heals a target unit by an amount, both evaluated against the ability context at run time;
 * GetParseConfig declares the Target and HealAmount parameters.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class HealAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public HealAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            // Target must evaluate to a Unit; a null result passes the cast and then fails at the
            // Heal call.
            var target = (Unit)attributes["Target"].GetObject(context);
            var healAmount = attributes["HealAmount"].GetFloat(context);

            // The amount is passed on as is, with no rounding or clamping here.
            target.Heal(healAmount);
        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(HealAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Target", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
                    {"HealAmount", new ParseConfig {kind = "GENERIC_EXPRESSION"}}
                }
            };
        }
    }
}
