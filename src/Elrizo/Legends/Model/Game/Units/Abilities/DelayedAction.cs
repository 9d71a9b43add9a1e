/*
 * Schedules a list of actions to run later instead of running them now. Execute evaluates the
 * delay time, the action list and the custom parameters straight away, builds a read-only context
 * for the later run and adds a DelayedActionInstanceRegular to the stage's delayedActions list.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class DelayedAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public DelayedAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            // Time is read once here, so later changes to whatever it depends on do not alter the
            // scheduled delay.
            float time = attributes["Time"].GetFloat(context);
            List<AbilityAction> actions = (List<AbilityAction>)attributes["Actions"].GetObject(context);
            ParamTypesDefinitions customParams = (ParamTypesDefinitions)attributes["Params"].GetObject(context);
            AbilityContext customContext = ParamsToCurrentAbilityContext.Instantiate(context, customParams);
            customContext.ReadOnly = true;
            // The parent is set to context.Clone() rather than to context itself, and the new
            // context is marked read-only before it is queued.
            customContext.Parent = context.Clone();

            Stage.instance.delayedActions.Add(new DelayedActionInstanceRegular(time, actions, customContext));
        }
        
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(DelayedAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Time", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"Actions", new ParseConfig
                        {
                            kind = "ACTION_LIST_EXPRESSION"
                        }
                    },
                    {"Params", new ParseConfig
                        {
                            kind = "CUSTOM_PARAMS_EXPRESSION",
                            defaultValue = ""
                        }
                    }
                }
            };
        }
    }
}
