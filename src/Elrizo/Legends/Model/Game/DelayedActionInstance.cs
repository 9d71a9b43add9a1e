/*
 * Holds work that runs once after a delay in seconds. Stage.UpdateDelayedActions lowers timeLeft
 * by the frame time, calls Execute once it is zero or below, and then drops the instance. One
 * subclass runs a list of ability actions against a stored context; the other invokes a plain
 * callback.
 */
using Elrizo.Legends.Model.Game.Units.Abilities;
using System;
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Game
{
    public abstract class DelayedActionInstance
    {
        /// <summary>
        /// Remaining seconds; Stage sets it to -999 after execution so its removal pass drops the
        /// instance.
        /// </summary>
        public float timeLeft;
        public abstract void Execute();
    }

    public class DelayedActionInstanceRegular : DelayedActionInstance
    {
        AbilityContext context;
        List<AbilityAction> actions;

        public DelayedActionInstanceRegular(float delay, List<AbilityAction> actions, AbilityContext context)
        {
            this.timeLeft = delay;
            this.context = context;
            this.actions = actions;
        }

        public override void Execute()
        {
            // Actions run in list order against the one shared context.
            foreach (AbilityAction action in actions)
            {
                action.Execute(context);
            }
        }
    }

    public class DelayedActionInstanceCallback : DelayedActionInstance
    {
        Action callback;

        public DelayedActionInstanceCallback(float delay, Action callback)
        {
            this.timeLeft = delay;
            this.callback = callback;
        }

        public override void Execute()
        {
            callback();
        }
    }
}
