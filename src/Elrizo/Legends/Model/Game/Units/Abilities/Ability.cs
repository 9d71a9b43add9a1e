/*
 * Ability is a data object whose behavior, targeting, area, cost and cooldown settings are
 * expressions evaluated later against a context. It also holds a map from event id to the
 * execution that handles that event. OnEvent looks up that map, and SetConfigurationContext
 * installs the ability's read-only context with an isMelee value derived from its behavior flags.
 * AbilityAction is the base for script actions, each run with an AbilityContext.
 */
using Elrizo.Legends.Controller.Game.AI;
using Elrizo.Legends.Model.Common.Parsers;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class Ability
    {
        public Unit owner;
        public string abilityId;
        public string animationId;
        public string castFXId;
        public string LocalizationId;

        public AbilityBehavior AbilityBehavior { get; set; }
        public TeamFilter AbilityTeamFilter     { get; set; }
        public UnitFilter.UnitFilterFlag AbilityTargetFilterFlags  { get; set; }
        public IExpression AbilityCustomTargetFilter { get; set; }
        public IExpression AbilityShowDetailFilter { get; set; }
        public IExpression AbilityAOECustomTargetFilter{ get; set; }

        public IExpression AbilityCastRange     { get; set; }
        public IExpression AbilityCastMinRange  { get; set; }
        public TeamFilter AbilityAOETeamFilter   { get; set; }
        public IExpression AbilityAOERange       { get; set; }
        public IExpression AbilityAOEMinRange    { get; set; }
        public AOEKind AbilityAOEKind            { get; set; }
        public IExpression AbilityAOEWidth       { get; set; }
        public bool AbilityAOECenterOnCaster        { get; set; }
        public bool AbilityAOEAffectsCaster         { get; set; }

        public IExpression AbilityCooldown        { get; set; }
        public IExpression AbilityPrewarmCooldown { get; set; }
        public IExpression AbilityAPCost { get; set; }
        public IExpression AbilityCanExecute { get; set; }
 
        public string Icon                { get; set; }

        public List<Modifier> Modifiers { get; set; }

        public AIBrain Brain { get; set; }

        public float HitChanceSkillModifier { get; set; }

        /// <summary>
        /// Starts as an empty context and is replaced whole by SetConfigurationContext.
        /// </summary>
        private AbilityContext abilitySpecialContext = new AbilityContext();

        public Dictionary<string, AIBrain> brains = new Dictionary<string, AIBrain>();

        public IDictionary<string,IAbilityEventExecution> eventExecutions = new Dictionary<string, IAbilityEventExecution>();

        public Ability()
        {
        }

        public void Update()
        {            
        }

        public void Execute(ActivityOptions options)
        {
        }

        public ActivityInterface GetInterfaceInstance()
        {
            return null;
        }

        /// <summary>
        /// Runs the execution registered for eventId and returns its result; an id with no entry
        /// returns 0.
        /// </summary>
        public int OnEvent(string eventId, AbilityContext context)
        {
            if (eventExecutions.TryGetValue(eventId, out IAbilityEventExecution execution))
            {
                return execution.Execute(context);
            }
            return 0;
        }

        public AbilityContext GetConfigurationContext()
        {
            return abilitySpecialContext;
        }

        /// <summary>
        /// The given context object itself is stored and then changed, not copied. isMelee is
        /// written as 1 when AbilityBehavior has the MELEE flag and as 0 otherwise, and this write
        /// happens before ReadOnly is set to true.
        /// </summary>
        public void SetConfigurationContext(AbilityContext context)
        {
            this.abilitySpecialContext = context;
            this.abilitySpecialContext.SetFloat("isMelee", this.AbilityBehavior.HasFlag(AbilityBehavior.MELEE) ? 1f : 0f);
            this.abilitySpecialContext.ReadOnly = true;
        }

    }

    /// <summary>
    /// Base for every scripted step; subclasses evaluate their argument expressions at Execute
    /// time, so the same action can yield different values in different contexts.
    /// </summary>
    public abstract class AbilityAction
    {
        public abstract void Execute(AbilityContext context);

        public virtual string ActionContextId { get; set; }
    }
}
