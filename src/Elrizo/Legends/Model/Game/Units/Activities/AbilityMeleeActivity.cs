/*
 * Runs one use of an ability by a unit as an activity. Execute logs the use, picks the target (the
 * first listed unit, else the target point), works out a backstab flag, raises OnAbilityStart on
 * the owner and then on the ability, marks the ability executed and finally starts the cast FX and
 * the animation. HandleViewEvent turns the view's "AbilityAction", "AbilityEnd" and custom events
 * into ability events and ends the activity; abilities whose animation is "NOANIMATION" get both
 * events at once. HandleViewEvent reuses the options and the isBackstab value stored by Execute,
 * so Execute must run first. Update feeds the turn action controller each frame, and
 * UpdateActionPoints charges the owner's actions and movement.
 */
using UnityEngine;

using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;

namespace Elrizo.Legends.Model.Game.Units.Activities
{

    public class AbilityMeleeActivity : Activity
    {
        private AbilityInstance ability = null;
        private ActivityOptions options = null;
        private Vector3 targetPosition;

        /// <summary>
        /// Stored as a float, 1 or 0, because it reaches effects through AbilityContext.SetFloat
        /// under the BACKSTAB key.
        /// </summary>
        private float isBackstab = 0;

        private static string BACKSTAB = "BACKSTAB";
                
        public AbilityMeleeActivity(AbilityInstance ability)
        {
            this.ability = ability;
        }

        public override void Execute(ActivityOptions options)
        {
            isExecuting = true;
            // Kept for HandleViewEvent, which casts it to ActivityOptionsAttack again to rebuild
            // the target.
            this.options = options;
            var attackOptions = (ActivityOptionsAttack)options;

            CombatLog.instance.ReportAbilityUsed(owner, ability.AbilityId);

            object target;

            // A listed unit takes precedence over the point, and only the first unit is used even
            // if several are listed.
            if (attackOptions.units.Count > 0)
            {
                target = attackOptions.units[0];
                targetPosition = ((Unit) (target)).position;
            }
            else
            {
                target = attackOptions.targetPoint;
                targetPosition = attackOptions.targetPoint;
            }

            if (target is Unit && ability.IsMeleeAbility) 
            {
                Unit unitTarget = (Unit)target;
                // The comparison reads as (owner left of target) == (target not flipped), so it is
                // 1 when the owner stands on the side the target is turned away from. Example:
                // owner x = 2, target x = 5 and the target not flipped gives true == true, so 1;
                // the same target flipped gives 0. An owner at the same x counts as not being on
                // the left. Point targets and non-melee abilities leave the field unchanged.
                isBackstab = ((owner.position.x < targetPosition.x == !unitTarget.isFlipped)?1:0);
            }

            if (!owner.states.IsOn("NO_FLIP_ON_SKILL"))
            {
                owner.LookAt(targetPosition);
            }
            // The owner's context also carries the ability itself under "ABILITY", and it names
            // the target "ABILITYTARGET" rather than "TARGET" as in the ability's own context.
            var ownerEffectContext = new AbilityContext();

            ownerEffectContext.SetObject("ABILITYTARGET", target);
            ownerEffectContext.SetFloat(BACKSTAB, isBackstab);

            ownerEffectContext.SetObject("ABILITY", ability);
            ownerEffectContext.ReadOnly = true;

            owner.OnEvent("OnAbilityStart", ownerEffectContext);

            AbilityContext effectContext = new AbilityContext();
            effectContext.SetObject("TARGET", target);
            effectContext.SetFloat(BACKSTAB, isBackstab);

            effectContext.ReadOnly = true;

            ability.OnEvent("OnAbilityStart", effectContext);

            // Runs after both start events, so anything they trigger has already happened when the
            // death check below runs.
            ability.Executed();

            //if the ability killed the unit return and dont play the animation
            if (owner.states.IsOn("DEAD"))
            {
                return;
            }


            if (ability.AnimationID.Equals("NOANIMATION"))
            {
                // With no animation, no view events will arrive, so the action and the end are
                // fired here in that order; the end call finishes the activity and raises
                // UnitEndedActivity.
                HandleViewEvent("AbilityAction");
                HandleViewEvent("AbilityEnd");
                return;
            }

            if (ability.CastFXID != null)
            {
                // The "CAST" tag lets DeathActivity force this effect to finish if the owner dies.
                MonoSingleton<FXManager>.Instance.AddFXMegaToUnit(ability.CastFXID, owner).AddTag("CAST");
            }

            AnimationExtraData animationData;
            animationData = new AnimationExtraData();
            // Only the x and y of the target reach the animation.
            animationData.targetPosition = (Vector2)targetPosition;

            owner.unitView.masterAnimationController.PlayAnimation(ability.AnimationID, animationData);
            Events.instance.Raise(new UnitStartedActivity(owner, ability.AnimationID, ability.CastFXID));

        }

        /// <summary>
        /// Each frame sends the owner's position as the active unit (skipped while "DISABLED") and
        /// the target position as the target to the turn action controller.
        /// </summary>
        public override void Update()
        {
            if (!owner.states.IsOn("DISABLED"))
            {
                Stage.instance.turnActionController.Tick(
                    new TurnActionController.TickInfo
                    {
                        position = owner.position,
                        type = TurnActionController.TickInfoType.ActiveUnit,
                        referenceGameobject = owner.unitView.gameObject
                    }
                );
            }
            Stage.instance.turnActionController.Tick(
                new TurnActionController.TickInfo
                {
                    position = targetPosition,
                    type = TurnActionController.TickInfoType.Target,
                    referenceGameobject = owner.unitView.gameObject
                }
            );
        }


        public override void HandleViewEvent(string stringParam)
        {
            var attackOptions = (ActivityOptionsAttack)options;

            object target;

            if (attackOptions.units.Count > 0)
            {
                target = attackOptions.units[0];
                Vector3 targetPosition = ((Unit)(target)).position;
            }
            else
            {
                target = attackOptions.targetPoint;
                Vector3 targetPosition = attackOptions.targetPoint;
            }
            // "AbilityEnd" only ends the activity and raises UnitEndedActivity; it raises no
            // ability event.
            if ("AbilityEnd".Equals(stringParam))
            {
                End();
                Events.instance.Raise(new UnitEndedActivity(owner, ability.AnimationID));
            }
            else if ("AbilityAction".Equals(stringParam))
            {
                // The action context repeats the target and the backstab value computed in
                // Execute.
                var effectContext = new AbilityContext();
                effectContext.SetObject("TARGET", target);
                effectContext.SetFloat(BACKSTAB, isBackstab);

                effectContext.ReadOnly = true;

                ability.OnEvent("OnAbilityAction", effectContext);
            }
            else
            {
                // Any other view event name is passed to the ability under "customEvent", without
                // the backstab value.
                var ownerEffectContext = new AbilityContext();
                ownerEffectContext.SetObject("customEvent", stringParam);
                ownerEffectContext.SetObject("TARGET", target);

                ownerEffectContext.ReadOnly = true;

                ability.OnEvent("OnAbilityCustomEvent", ownerEffectContext);
            }
        }


        /// <summary>
        /// Treats the target's "evasion" stat as a probability: a uniform roll from 0 to 1 below it
        /// counts as evaded, so 0.25 evades about a quarter of the time and 0 never does.
        /// </summary>
        private bool CheckEvasionTriggered(Unit source, Unit target)
        {
            float chanceToHit = target.stats.GetStatValue("evasion");

            if (UnityEngine.Random.Range(0.00f, 1.00f) < chanceToHit)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports a miss when the roll exceeds the ability's chance to hit against the target;
        /// abilities without a chance to hit use 1.0, which the roll can't exceed, so they never
        /// miss.
        /// </summary>
        private bool CheckMissTriggered(Unit source, Unit target)
        {
            float chanceToHit = (ability.HasChanceToHit ? ability.ChanceToHit(target) : 1.0f);

            if (UnityEngine.Random.Range(0.00f, 1.00f) > chanceToHit)
            {
                return true;
            }

            return false;
        }

        public override ActivityInterface GetInterfaceInstance()
        {
            return new MoveAndSkillInterface(ability);
        }

        public override ActivityController GetControllerInstance()
        {
            return new MoveAndSkillController();
        }
        public override int ActionPointsRequired()
        {
            return ability.AbilityAPCost;
        }
        protected override void UpdateActionPoints()
        {
            // Fake actions leave actionsAvailable and actionsTaken untouched; movement below is
            // handled either way.
            bool fakeAction = ((AbilityBehavior)ability.AbilityBehavior).HasFlag(AbilityBehavior.FAKE_ACTION);
            if (!fakeAction)
            {
                owner.stats.IncreseStatValue("actionsAvailable", -1);
                owner.stats.IncreseStatValue("actionsTaken", 1.0f);
            }

            if (ability.ConsumesMove)
            {
                // Movement is kept only when the owner has "ACTION_DOESNT_CONSUME_MOVE", the
                // ability costs fewer than 2 AP and walking doesn't end the turn, or when the
                // owner has "HAS_EXTRA_STEP". Example: a cost of 1 with the first state on keeps
                // walkSpeedAvailable, while a cost of 2 sets it to 0 unless the extra step state
                // is on.
                bool dontConsumeMovement =
                    owner.states.IsOn("ACTION_DOESNT_CONSUME_MOVE") && ability.AbilityAPCost < 2 && !owner.states.IsOn("WALKING_ENDS_TURN");

                if (!dontConsumeMovement && !owner.states.IsOn("HAS_EXTRA_STEP"))
                {
                    owner.stats.SetStatValue("walkSpeedAvailable", 0);
                }
            }

            // Raised whether or not a stat changed, for example also for a fake action that
            // doesn't consume movement.
            Events.instance.Raise(new UnitStatsChangedEvent(owner));
        }
    }

}
