/*
 * Names the ability events and runs the actions of one event. AbilityEventExecution runs its
 * action list against one shared context and returns a fixed result code. AbilityEvents collects
 * its string constants into allEvents by reflection when the class is first used.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class AbilityEventExecution : IAbilityEventExecution
    {
        /// <summary>
        /// How the actions of an event run: all of them, in order, in one call. The parser passes
        /// it as the result code.
        /// </summary>
        public enum EventLogicType
        {
            PARALLEL
        }

        /// <summary>
        /// Every Execute returns this value, whatever the actions did.
        /// </summary>
        private int resultValue;
        private List<AbilityAction> actions;

        public AbilityEventExecution(int result, List<AbilityAction> actions)
        {
            this.actions = actions;
            this.resultValue = result;
        }

        public AbilityEventExecution(List<AbilityAction> actions) : this(0, actions) { }

        /// <summary>
        /// Later actions see the values that earlier ones set in the context. An exception from one
        /// action stops the rest unless that action is wrapped to catch it.
        /// </summary>
        public int Execute(AbilityContext context)
        {
            for (var i = 0; i < actions.Count; i++)
            {
                actions[i].Execute(context);
            }

            return resultValue;
        }
    }

    public static class AbilityEvents
    {
        public const string ON_ABILITY_START = "OnAbilityStart";
        public const string ON_ABILITY_ACTION = "OnAbilityAction";
        public const string ON_ABILITY_CUSTOM_EVENT = "OnAbilityCustomEvent";
        public const string ON_ATTACK_START = "OnAttackStart";
        public const string ON_ATTACK_ACTION = "OnAttackAction";
        public const string ON_PROJECTILE_HIT_UNIT = "OnProjectileHitUnit";
        public const string ON_PROJECTILE_MISSED_UNIT = "OnProjectileMissedUnit";
        public const string ON_PROJECTILE_DESTINATION_REACHED = "OnProjectileDestinationReached";
        public const string ON_ATTACKED = "OnAttacked";
        public const string ON_CUSTOM_TARGETING = "OnCustomTargeting";
        public const string ON_THINK = "OnThink";

        public static List<string> allEvents;

        static AbilityEvents()
        {
            var events = new List<string>();
            // GetFields returns public fields, constants included. Keeping only strings skips
            // allEvents itself and picks up any new public string constant automatically.
            var fields = typeof(AbilityEvents).GetFields();
            foreach (var field in fields)
            {
                if (field.FieldType == typeof(string))
                {
                    events.Add((string)field.GetValue(null));
                }
            }

            allEvents = events;
        }
    }
}
