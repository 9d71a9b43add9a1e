/*
 * Evaluates the "Function" attribute, parsed as a reflection action expression, to an
 * AbilityAction and executes it with the caller's own context. No child context is created, so
 * anything the called action writes lands in the caller's context.
 */
using System.Collections.Generic;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class CallFunction : AbilityAction
    {
        private readonly IDictionary<string, IExpression> attributes;

        public CallFunction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            // The attribute is required and must evaluate to an AbilityAction; a result that is
            // not one makes the cast throw.
            var abilityAction = (AbilityAction)this.attributes[AbilityFunctionsParams.Function].GetObject(context);
            abilityAction.Execute(context);
        }

        /**
         * GetParseConfig defines the current action type and every parameter used by it
         **/
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(CallFunction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {AbilityFunctionsParams.Function, new ParseConfig {kind = ExpressionKinds.reflection_action_expression}},
                }
            };
        }
    }
}
