/*
 * Script action that clears the player's progress on one achievement, whose id comes from the
 * Achievement expression evaluated in the running context.
 */
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Metagame;
using System.Collections.Generic;
using System.Reflection;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class AchievementClearProgressAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public AchievementClearProgressAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            // The expression's result is cast to string, so a value of another type throws
            // InvalidCastException here.
            string achievementId = (string)attributes["Achievement"].GetObject(context);
            MetagameManager.instance.Player.AchievementManager.ClearProgress(achievementId);
        }

        /// <summary>
        /// Describes the action's arguments to the script parser; type is taken by reflection from
        /// this method's declaring class, so the config names this action.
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
                }
            };
        }
    }
}
