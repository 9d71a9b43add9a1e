/*
 * Wraps a plain delegate as an ability action; Execute calls it with the inherited ActionContextId
 * and the current context.
 */
using System;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class DelegateAction : AbilityAction
    {
        private Action<string, AbilityContext> theDelegate;

        public DelegateAction(Action<string, AbilityContext> theDelegate)
        {
            this.theDelegate = theDelegate;
        }
        
        public override void Execute(AbilityContext context)
        {
            theDelegate.Invoke(ActionContextId, context);
        }
    }
}
