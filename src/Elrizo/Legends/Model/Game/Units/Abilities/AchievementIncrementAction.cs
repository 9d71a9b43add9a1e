/*
 * Script action that adds to the player's progress on one achievement. It evaluates the
 * achievement id, an index and an amount from the running context and passes all three to the
 * achievement manager.
 */
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Metagame;
using System.Collections.Generic;
using System.Reflection;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class AchievementIncrementAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public AchievementIncrementAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            string achievementId = (string)attributes["Achievement"].GetObject(context);
            // Index and Increment are declared in the parse config with defaults 0 and 1, so a
            // script that names only Achievement adds 1 at index 0.
            int index = attributes["Index"].GetInt(context);
            int increment = attributes["Increment"].GetInt(context);
            MetagameManager.instance.Player.AchievementManager.IncrementProgress(achievementId, index, increment);
        }

        /// <summary>
        /// Declares the three arguments for the parser, with this class found by reflection as the
        /// target type.
        /// </summary>
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = MethodInfo.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    { "Achievement", new ParseConfig { kind = "GENERIC_EXPRESSION" } },
                    { "Index", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue = "0" } },
                    { "Increment", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue = "1" } },
                }
            };
        }
    }
}
