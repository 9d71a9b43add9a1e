/*
 * Runs a callback supplied through the ability context as an action step. Execute evaluates the
 * Callback expression, casts the result to Action<AbilityContext> and calls it with the same
 * context it received.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class InvokeCallbackAction : AbilityAction
    {
        public IExpression callbackExpression;
        #region [Constructor]
        public InvokeCallbackAction(IDictionary<string, IExpression> attributes)
        {
            callbackExpression = attributes.GetValueOrDefault("Callback", null);
        }

        #endregion
        #region [Execute]
        public override void Execute(AbilityContext context)
        {
            // A value of any other delegate or object type makes the cast throw
            // InvalidCastException, and a null value makes the Invoke call throw
            // NullReferenceException.
            Action<AbilityContext> callback = (Action<AbilityContext>)callbackExpression.GetObject(context);
            callback.Invoke(context);
        }
        #endregion
        #region [GetParseConfig]
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(InvokeCallbackAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Callback", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    }
                }
            };
        }
        #endregion

    }
}
