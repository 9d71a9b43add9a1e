/*
 * Wraps another ability action so that a failure inside it is logged with a breadcrumb label
 * instead of escaping to the caller. ActionContextId reads and writes straight through to the
 * wrapped action.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class AbilityActionDebugHelper : AbilityAction
    {
        public AbilityAction action;

        private string breadcrumbs;
        /// <summary>
        /// This is static, so switching it on makes every wrapper log its label before it runs.
        /// </summary>
        public static bool printBreadcrumbsOnExecute = false;

        public AbilityActionDebugHelper(AbilityAction action, string breadcrumbs)
        {
            this.action = action;
            this.breadcrumbs = breadcrumbs;
        }

        public override void Execute(AbilityContext context)
        {
            try
            {
                if (printBreadcrumbsOnExecute)
                {
                    Debug.LogFormat("DATA_DRIVEN_ACTION: {0}", this.breadcrumbs);
                }

                this.action.Execute(context);
            }
            catch (Exception e)
            {
                // The exception is logged twice and not rethrown, so a caller running a list of
                // actions goes on to the next one.
                Debug.LogErrorFormat("DATA_DRIVEN_ACTION: FAILED ({0}) - {1}",this.breadcrumbs, e.ToString());
                Debug.LogException(e);
            }
        }

        public override string ActionContextId { get => this.action.ActionContextId; set => this.action.ActionContextId = value; }
    }
}
