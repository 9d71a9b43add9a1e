/*
 * Plays a unit's death. Unless the options ask for an instant kill, the unit turns toward the
 * active unit, its "CAST" effects are forced to finish, and the death animation and sound start;
 * the view's "AbilityEnd" event then calls DeathEnded. An instant kill skips all of that and calls
 * DeathEnded right away. DeathEnded raises UnitEndedActivity, ends the activity and only then
 * tells the owner its death has finished.
 */
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Utils;


namespace Elrizo.Legends.Model.Game.Units.Activities
{
    public class DeathActivity : Activity
    {
        public class DeathActivityOptions : ActivityOptions
        {
            public bool instaKill;
        }

        #region local variables
        private DeathActivityOptions options;
        private float timeStart;
        #endregion

        #region other implementations
        public override void Execute(ActivityOptions options)
        {
            this.options = (DeathActivityOptions)options;
            // Null options mean a normal, animated death.
            bool instaKill = (this.options != null) ? this.options.instaKill : false;

            isExecuting = true;
            if(!instaKill)
            {
                if (!owner.states.IsOn("NO_FLIP_ON_HIT"))
                {
                    // Flips when the active unit is to the left of the owner, so the dying unit
                    // faces whoever is acting.
                    owner.isFlipped = (Stage.instance.initiative.ActiveUnit.position.x < owner.position.x);
                }

                owner.unitView.ForceFXMegaWithTagToFinish("CAST");
                owner.unitView.PlayAnimation("Death");
            }
            // Raised for both kinds of death; DeathEnded raises the matching end event.
            Events.instance.Raise(new UnitStartedActivity(owner, "Death", null));

            timeStart = UnityEngine.Time.time;
            if(!instaKill)
            {
                owner.PlaySound("death", null);
            }

            if (instaKill)
            {
                DeathEnded();
            }
        }

        public override void HandleViewEvent(string stringParam)
        {
            if ("AbilityEnd".Equals(stringParam))
            {
                timeStart = UnityEngine.Time.time;
                DeathEnded();
            }
        }

        private void DeathEnded()
        {
            Events.instance.Raise(new UnitEndedActivity(owner, "Death"));

            End();
            owner.DeathFinished();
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
        #endregion
    }
}
