/*
 * Resets the cooldown of every skill a unit has. Target defaults to the "%TARGET" expression.
 * Execute walks all values of the unit's skills dictionary.
 */
using Elrizo.Legends.Model.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using System.Collections.Generic;
using System.Reflection;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class ResetCooldownAction : AbilityAction
    {
        public IExpression targetExpression;

        public ResetCooldownAction(IDictionary<string, IExpression> attributes)
        {
            targetExpression = attributes.GetValueOrDefault("Target", null);
        }

        public override void Execute(AbilityContext context)
        {
            var target = (Unit)targetExpression.GetObject(context);

            // A skill with a null abilityInstance is skipped. A unit with no skills simply does
            // nothing.
            foreach(var skill in target.skills.Values)
            {
                if (skill.abilityInstance != null)
                    skill.abilityInstance.ResetCooldown();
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
                    kind = ParserKind.GENERIC_EXPRESSION,
                    defaultValue = "%TARGET"
                }},
            };

            return parseConfig;
        }
    }

}
