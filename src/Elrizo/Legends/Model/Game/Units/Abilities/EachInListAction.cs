/*
 * Runs an action list once for each element of a list, exposing the element, and optionally its
 * index, to the actions under names the caller chooses; a fallback list runs when the list is
 * empty. Every parameter is evaluated once against the caller's context before any action runs.
 * Each pass then gets a fresh read-only context whose parent is the caller's context.
 */
using System.Collections;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class EachInListAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public EachInListAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            // List must evaluate to a non-generic IList; its Count is read on every loop pass and
            // again for the empty case.
            IList objects = (IList)attributes["List"].GetObject(context);
            string iteratorName = (string)attributes.GetObject("IteratorName", context);
            List<AbilityAction> actions = (List<AbilityAction>)attributes.GetObject("Actions", context);
            List<AbilityAction> actionsIfEmpty = (List<AbilityAction>)attributes.GetObject("ActionsIfEmpty", context);
            string iteratorIndexName = (string)attributes.GetObject("IteratorIndexName", context);
            // Actions, ActionsIfEmpty and IteratorIndexName are optional in the parse config, and
            // a null value skips the loop, the fallback or the index variable.
            if (actions != null)
            {
                for (int i = 0; i < objects.Count; i++)
                {
                    object theObject = objects[i];
                    AbilityContext innerContext = new AbilityContext();
                    innerContext.SetObject(iteratorName, theObject);
                    if (iteratorIndexName != null) innerContext.SetInt(iteratorIndexName, i);
                    innerContext.ReadOnly = true;
                    innerContext.Parent = context;
                    foreach (var action in actions)
                    {
                        action.Execute(innerContext);
                    }
                }
            }

            // The fallback runs with the caller's own context, because there is no element to
            // bind.
            if (actionsIfEmpty != null && objects.Count == 0)
            {
                foreach (var action in actionsIfEmpty)
                {
                    action.Execute(context);
                }
            }
        }
        
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(EachInListAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"List", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"Actions", new ParseConfig
                        {
                            kind = "ACTION_LIST_EXPRESSION",
                            optional = true
                        }
                    },
                    {"ActionsIfEmpty", new ParseConfig
                        {
                            kind = "ACTION_LIST_EXPRESSION",
                            optional = true
                        }
                    },
                    {"IteratorName", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"IteratorIndexName", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION",
                            optional = true
                        }
                    }
                }
            };
        }
    }
}
