using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Metagame;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    /// <summary>
    /// Adds a signed amount to a named counter in the metagame encounter manager's adventure
    /// summary.
    /// </summary>
    public class AdventureSummaryIncrementAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;
        
        /**
         * Uses IDictionary<string, IExpression> as a parameter to be generic for all dictionaries that contain strings as keys and IExpressions as values
         **/
        public AdventureSummaryIncrementAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        /**
         * Execute method must be overriden by all actions as it's the method that will be called in the action execution flow
         **/
        public override void Execute(AbilityContext context)
        {
            // Id has no default and is read by indexer, so a script that omits it cannot run this
            // action.
            var id = (string)this.attributes["Id"].GetObject(context);
            // Increment defaults to "1", so omitting it counts one occurrence. A negative value
            // decrements.
            var increment = this.attributes["Increment"].GetInt(context);

            MetagameManager.instance.EncounterManager.AdventureSummaryIncrement(id, increment);
        }

        /**
         * GetParseConfig defines the current action type and every parameter used by it
         **/
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {"Id", new ParseConfig {kind = ExpressionKinds.generic_expression}},
                    {"Increment", new ParseConfig {kind = ExpressionKinds.generic_expression, defaultValue = "1"}},
                }
            };
        }
    }
}
