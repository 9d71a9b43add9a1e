/*
 * Base for a unit's action. Subclasses supply per-frame Update, Execute with options naming the
 * units involved, and their own interface and controller objects. isExecuting and isInterruptible
 * can be set only by subclasses and both start false. End clears isExecuting and then calls the
 * UpdateActionPoints hook, which does nothing unless overridden. ActionPointsRequired defaults to
 * zero.
 */
using Elrizo.Legends.Controller.Game.Units;
using System;
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Game.Units {

    public abstract class Activity {
        public bool isExecuting { get; protected set; }
        public bool isInterruptible { get; protected set; }

        public Unit owner;
        public string activityId;

        public abstract void Update();
        public abstract void Execute(ActivityOptions options);
        public virtual int ActionPointsRequired() { return 0; } // overriden by movement
        public abstract ActivityInterface GetInterfaceInstance();
        public abstract ActivityController GetControllerInstance();

        public Activity() {
            this.isExecuting = false;
            this.isInterruptible = false;
        }

        public virtual void End() {
            this.isExecuting = false;
            this.UpdateActionPoints();
        }

        public virtual void HandleViewEvent(String stringParam) { }

        protected virtual void UpdateActionPoints() { }

        public virtual void Interrupt() { }
    }

    public class ActivityInterface {
    }

    public class ActivityOptions {
        public List<Unit> units = new List<Unit>();

        /// <summary>
        /// Returns the same options object so calls can be chained.
        /// </summary>
        public ActivityOptions AddUnit(Unit unit) {
            units.Add(unit);
            return this;
        }
    }
}
