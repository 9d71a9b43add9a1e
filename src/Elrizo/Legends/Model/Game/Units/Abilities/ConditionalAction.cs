/*
 * Runs one of two action lists depending on a numeric condition evaluated against the ability
 * context. The constructor keeps the parsed attribute expressions, and GetParseConfig tells the
 * parser which ones to build: Condition and Actions are required and ElseActions is optional.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class ConditionalAction : AbilityAction
    {
        /// <summary>
        /// Parsed expressions keyed by the parameter names declared in GetParseConfig; Execute
        /// looks them up by the same strings, so a key renamed in one place must be renamed in the
        /// other.
        /// </summary>
        private IDictionary<string, IExpression> attributes;

        public ConditionalAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            // The condition counts as true only when it is strictly above 0.5: a value of 1 runs
            // Actions, while 0 or exactly 0.5 goes to the else branch.
            if (attributes["Condition"].GetFloat(context) > 0.5f)
            {
                foreach (var action in (List<AbilityAction>) attributes["Actions"].GetObject(context))
                {
                    action.Execute(context);
                }
            }
            else
            {
                IExpression elseActions;
                // ElseActions may be absent, and a false condition without it does nothing.
                if (attributes.TryGetValue("ElseActions", out elseActions))
                {
                    foreach (var action in (List<AbilityAction>) elseActions.GetObject(context))
                    {
                        action.Execute(context);
                    }
                }
            }
        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(ConditionalAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Condition", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"Actions", new ParseConfig
                        {
                            kind = "ACTION_LIST_EXPRESSION"
                        }
                    },
                    {"ElseActions", new ParseConfig
                        {
                            kind = "ACTION_LIST_EXPRESSION",
                            optional = true
                        }
                    }
                }
            };
        }
    }
}
