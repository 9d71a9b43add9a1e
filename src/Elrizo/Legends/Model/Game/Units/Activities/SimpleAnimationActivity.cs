/*
 * Plays one named animation on the unit and ends when the view reports AbilityEnd. Every view
 * event is passed to an optional handler from the options.
 */
using Elrizo.Legends.Controller.Game.Units;
using System;

namespace Elrizo.Legends.Model.Game.Units.Activities
{
    public class SimpleAnimationActivityOptions : ActivityOptions
    {
        public string animation;
        public Action<Unit, string> eventHandler;
        public bool interruptible;
    }

    public class SimpleAnimationActivity : Activity
    {
        private SimpleAnimationActivityOptions options;

        /// <summary>
        /// The options must be SimpleAnimationActivityOptions, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void Execute(ActivityOptions options)
        {
            this.options = (SimpleAnimationActivityOptions)options;
            this.isExecuting = true;
            // Interruptibility comes from the options and is false when not set.
            this.isInterruptible = this.options.interruptible;
            owner.unitView.PlayAnimation(this.options.animation);
            Events.instance.Raise(new UnitStartedActivity(owner, this.options.animation));
        }

        /// <summary>
        /// The handler runs for each event, AbilityEnd included, before the activity raises
        /// UnitEndedActivity and ends; events that arrive while not executing still reach the
        /// handler.
        /// </summary>
        public override void HandleViewEvent(string stringParam)
        {
            if (options.eventHandler != null) options.eventHandler(this.owner, stringParam);
            if (this.isExecuting && "AbilityEnd".Equals(stringParam))
            {
                Events.instance.Raise(new UnitEndedActivity(owner, options.animation));
                End();
            }
        }

        public override void Update()
        {
        }

        public override ActivityInterface GetInterfaceInstance()
        {
            return null;
        }

        public override ActivityController GetControllerInstance()
        {
            return null;
        }

        /// <summary>
        /// Costs no action points.
        /// </summary>
        public override int ActionPointsRequired()
        {
            return 0;
        }
    }
}
