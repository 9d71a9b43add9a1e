/*
 * Binds an ability definition to its owning unit and keeps the per-unit state: context layers, the
 * remaining cooldown and the last hit-chance breakdown. During an event, lookups fall from the
 * event's context to the execution context, then the instance context, then the ability's
 * configuration context. Most properties evaluate the ability's expressions against the instance
 * context. Executed sets the cooldown, TurnStarted counts it down and CanExecute checks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class AbilityInstance
    {
        private Ability ability;
        private Unit owner;
        private AbilityContext instanceContext;
        private AbilityContext executionContext;
        private AbilityContext cinematicContext;
        private int turnsRemainingInCooldown;

        public AbilityInstance(Ability ability, Unit owner)
        {
            this.ability = ability;
            this.owner = owner;

            this.instanceContext = new AbilityContext();
            this.instanceContext.Parent = this.ability.GetConfigurationContext();
            this.instanceContext.SetObject("CASTER", owner);
            this.instanceContext.SetObject("SOURCE", owner);
            this.instanceContext.SetObject("ABILITY", this);

            // Stored as an expression, so the value is computed on each read from the current
            // cooldown and the owner's cooldownOffset stat. Cooldown 3 with offset -1 gives 2, and
            // with offset -5 gives 0. A reader must evaluate the stored expression, as
            // ResolveFloatVariable does.
            instanceContext.SetObject("AbilityEffectiveCooldown", new FuncFloatExpression((context) => 
            {
                var cooldown = this.AbilityCooldown;
                var cooldownModifier = this.owner.stats.GetStatValue("cooldownOffset", 0);
                return Mathf.Max(0, cooldown + cooldownModifier);
            }));

            // This must come after the writes above, because once the context is read-only every
            // write goes up to the configuration context.
            this.instanceContext.ReadOnly = true;

            this.ResetContext();
        }

        /// <summary>
        /// Shared scratch buffer: ChanceToHit clears and refills it, and HitChanceDetail returns
        /// what the last call left in it.
        /// </summary>
        StringBuilder builder = new StringBuilder();

        /// <summary>
        /// Replaces the execution context with an empty one on top of the instance context,
        /// dropping every value written during earlier executions.
        /// </summary>
        public void ResetContext()
        {
            this.executionContext = new AbilityContext(this.instanceContext);
        }

        public Elrizo.Legends.Model.Game.Units.Abilities.AbilityContext ExecutionContext => executionContext;
        public Elrizo.Legends.Model.Game.Units.Abilities.AbilityContext InstanceContext => instanceContext;
        public Elrizo.Legends.Model.Game.Units.Abilities.AbilityContext CinematicContext => cinematicContext ?? (cinematicContext = new AbilityContext());

        /// <summary>
        /// Hangs the event's context chain on the execution context, so the ability's handlers see
        /// event data first and configuration values last.
        /// </summary>
        public int OnEvent(string eventId, Elrizo.Legends.Model.Game.Units.Abilities.AbilityContext abilityContext)
        {
            abilityContext.RootParent = this.executionContext;
            return this.ability.OnEvent(eventId, abilityContext);
        }

        public string AbilityId => this.ability.abilityId;
        public string AnimationID => this.ability.animationId;

        public string CastFXID => this.ability.castFXId;
        public int AbilityCooldown => this.ability.AbilityCooldown.GetInt(this.instanceContext);

        /// <summary>
        /// FORCE_SIMPLE_ACTIONS caps the cost at 1: a cost of 3 becomes 1, while 0 stays 0.
        /// </summary>
        public int AbilityAPCost
        {
            get
            {
                var cost = this.ability.AbilityAPCost.GetInt(this.instanceContext);

                if (this.Owner.states.IsOn("FORCE_SIMPLE_ACTIONS"))
                {
                    cost = Math.Min(cost, 1);
                }

                return cost;
            }
        }

        public int AbilityPrewarmCooldown => this.ability.AbilityPrewarmCooldown.GetInt(this.instanceContext);
        public AbilityBehavior AbilityBehavior => this.ability.AbilityBehavior;
        public TeamFilter AbilityTeamFilter => this.ability.AbilityTeamFilter;
        public float AbilityCastRange => this.ability.AbilityCastRange.GetFloat(this.instanceContext);
        public float AbilityCastMinRange => this.ability.AbilityCastMinRange.GetFloat(this.instanceContext);
        public UnitFilter.UnitFilterFlag AbilityTargetFilterFlags => this.ability.AbilityTargetFilterFlags;
        /// <summary>
        /// Returns null when the ability has no custom filter. Otherwise each read builds a new
        /// wrapper that pairs the expression with the key UNIT, with the instance context as
        /// parent.
        /// </summary>
        public UnitFilterCustomFilter AbilityCustomTargetFilter
        {
            get
            {
                if (this.ability.AbilityCustomTargetFilter == null)
                {
                    return null;
                }

                return new UnitFilterCustomFilterFromAbility
                {
                    expression = this.ability.AbilityCustomTargetFilter,
                    indexer = "UNIT",
                    parent = this.instanceContext,
                };
            }
        }

        public bool ShowInDetailWindow => this.ability.AbilityShowDetailFilter.GetFloat(this.instanceContext).FloatToBool();

        public UnitFilterCustomFilter AbilityAOECustomTargetFilter
        {
            get
            {
                if (this.ability.AbilityAOECustomTargetFilter == null)
                {
                    return null;
                }

                return new UnitFilterCustomFilterFromAbility
                {
                    expression = this.ability.AbilityAOECustomTargetFilter,
                    indexer = "UNIT",
                    parent = this.instanceContext,
                };
            }
        }

        public TeamFilter AbilityAOETeamFilter => this.ability.AbilityAOETeamFilter;
        public float AbilityAOERange => this.ability.AbilityAOERange.GetFloat(this.instanceContext);
        public float AbilityAOEMinRange => this.ability.AbilityAOEMinRange.GetFloat(this.instanceContext);
        public AOEKind AbilityAOEKind => this.ability.AbilityAOEKind;
        public float AbilityAOEWidth => this.ability.AbilityAOEWidth.GetFloat(this.instanceContext);
        public bool AbilityAOECenterOnCaster => this.ability.AbilityAOECenterOnCaster;
        public bool AbilityAOEAffectsCaster => this.ability.AbilityAOEAffectsCaster;

        public float HitChanceSkillModifier => this.ability.HitChanceSkillModifier;

        public Unit Owner => this.owner;

        public float ResolveFloatVariable(string variableName)
        {
            var resolveVar = this.instanceContext.GetObject(variableName);
            if (resolveVar is IExpression expr)
            {
                return expr.GetFloat(this.instanceContext);
            }
            else if (resolveVar == null)
            {
                UnityEngine.Debug.LogError("SkillTooltip: Error while solving variable " + variableName + " in skill $" + this.ability.abilityId + " on unit " + this.owner.unitDefinition.id);
                return 999f;
            }
            else
            {
                return (float)Convert.ToDouble(resolveVar);
            }
        }

        /// <summary>
        /// Returns null for a missing variable or for one whose value is not a string.
        /// </summary>
        public string ResolveStringVariable(string variableName)
        {
            var resolveVar = this.instanceContext.GetObject(variableName);

            return resolveVar as string;
        }

        /// <summary>
        /// True when no turns remain, which is the state CanExecute requires.
        /// </summary>
        public bool IsOnCooldown => this.TurnsRemainingInCooldown == 0;
        public string Icon => this.ability.Icon;

        public bool IsMeleeAbility => this.ability.AbilityBehavior.HasFlag(AbilityBehavior.MELEE);

        /// <summary>
        /// Counts down one turn and stops at 0: 2 becomes 1, and 0 stays 0.
        /// </summary>
        public void TurnStarted()
        {
            this.TurnsRemainingInCooldown--;
            if (this.TurnsRemainingInCooldown <= 0)
            {
                this.TurnsRemainingInCooldown = 0;
            }
        }

        public int TurnsRemainingInCooldown
        {
            get => this.turnsRemainingInCooldown;

            private set
            {
                this.turnsRemainingInCooldown = value;
            }
        }

        /// <summary>
        /// The offset is rounded to whole turns before it is added, and the total stops at 0. For
        /// example, cooldown 3 with offset -1.4 gives 3 + -1 = 2.
        /// </summary>
        public void Executed()
        {
            var cooldownModifier = Mathf.RoundToInt(this.owner.stats.GetStatValue("cooldownOffset"));
            TurnsRemainingInCooldown = Mathf.Max(0, this.AbilityCooldown + cooldownModifier);
        }

        public bool CanExecute
        {
            get
            {
                // The custom condition is optional and is evaluated only when the AP and cooldown
                // checks pass.
                return this.HasEnoughAP && this.IsOnCooldown && (ability.AbilityCanExecute == null || ability.AbilityCanExecute.GetFloat(this.instanceContext).FloatToBool());
            }
        }

        /// <summary>
        /// The cost is never compared with the number of actions available. A cost of exactly 1
        /// needs one action left, and any other cost also needs walkSpeedUsed to be 0. So cost 2
        /// with 1 action left passes if the unit has not walked.
        /// </summary>
        public bool HasEnoughAP
        {
            get
            {
                var abilityCost = this.AbilityAPCost;

                var actionsAvailable = this.owner.stats.GetStatValue("actionsAvailable");
                var walkedThisTurn = this.owner.stats.GetStatValue("walkSpeedUsed") > 0;
                
                if (abilityCost == 1)
                {
                    return actionsAvailable > 0;
                }
                else
                {
                    return actionsAvailable > 0 && !walkedThisTurn;
                }
            }
        }

        /// <summary>
        /// The ability starts at its prewarm cooldown rather than at 0.
        /// </summary>
        public void ResetCooldown()
        {
            this.turnsRemainingInCooldown = this.AbilityPrewarmCooldown;
        }

        /// <summary>
        /// A positive offset extends the cooldown with no upper limit. The result stops at 0, so 1
        /// with offset -3 gives 0.
        /// </summary>
        public void OffsetCooldown(int offset)
        {
            this.turnsRemainingInCooldown += offset;
            if (this.turnsRemainingInCooldown <= 0)
            {
                this.turnsRemainingInCooldown = 0;
            }
        }

        public bool IsPassive => this.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE);
        public List<Modifier> Modifiers => this.ability.Modifiers;
        public Ability Ability => this.ability;
        public bool HasChanceToHit => this.AbilityBehavior.HasFlag(AbilityBehavior.HAS_CHANCE_TO_HIT);

        public bool ConsumesMove => !this.AbilityBehavior.HasFlag(AbilityBehavior.DOESNT_CONSUME_MOVE);

        /// <summary>
        /// Starts from the owner's melee or ranged stat and applies the ranged penalties, the
        /// target's modifier and the immobile and skill modifiers. The result is clamped between
        /// the owner's hitChanceMin and hitChanceMax. For example, ranged base 80 at distance 6,
        /// with free distance 4 and penalty 5, gives 70. A target modifier of -5 then gives 65.
        /// </summary>
        public float ChanceToHit(Unit target)
        {
            builder.Length = 0;

            var isMelee = this.IsMeleeAbility;
            var statToUse = isMelee ? "hitChanceMelee" : "hitChanceRanged";

            var baseHitChance = this.owner.stats.GetStatValue(statToUse);
            builder.AppendFormat("Base: {0}\n", baseHitChance);

            if (!isMelee)
            {
                var enemyInMeleePenalty = this.owner.stats.GetStatValue("hitChanceRangedEnemyInMeleePenalty");

                // Any enemy of the owner that is not disabled and stands one hex from the owner
                // adds the penalty; the enemy need not be the target.
                if (Stage.instance.units.Any(unit => this.owner.unitGroup.MatchesTeam(unit.unitGroup, TeamFilter.TEAM_ENEMY) && !unit.IsDisabled() && HexCoord.Distance(this.owner.HexGridItem.coord, unit.HexGridItem.coord) == 1))
                {
                    builder.AppendFormat("HasEnemyInMelee: {0}\n", -enemyInMeleePenalty);
                    baseHitChance -= enemyInMeleePenalty;
                }

                var distance = (float)HexCoord.Distance(this.owner.HexGridItem.coord, target.HexGridItem.coord);
                var distanceFreePenalty = this.owner.stats.GetStatValue("hitChanceRangedPerDistancePenaltyFreeDistance");
                var distancePenalty = this.owner.stats.GetStatValue("hitChanceRangedPerDistancePenalty");
                // Distance inside the penalty-free range is clamped to zero, so it gives no penalty
                // and no bonus. Example: distance 2, free distance 4, penalty 5 gives 0 * 5 = 0.
                distance -= distanceFreePenalty;

                if (distance < 0)
                {
                    distance = 0;
                }

                var distancePenaltyTotal = distance * distancePenalty;

                builder.AppendFormat("PerDistancePenalty: {0}\n", -distancePenaltyTotal);
                baseHitChance -= distancePenaltyTotal;
            }

            var targetHitChanceModifier = target.stats.GetStatValue("beHitChanceModifier");
            builder.AppendFormat("BeHitChanceModifier: {0}\n", targetHitChanceModifier);
            baseHitChance += targetHitChanceModifier;

            // This modifier comes from the owner's stats and applies only when the target is
            // STUNNED or ROOTED.
            var targetMobilityHitChanceModifier = this.owner.stats.GetStatValue("beHitChanceImmobileModifier");

            if (target.states.IsOn("STUNNED") || target.states.IsOn("ROOTED"))
            {
                builder.AppendFormat("BeHitChanceImmobileModifier: {0}\n", targetMobilityHitChanceModifier);
                baseHitChance += targetMobilityHitChanceModifier;
            }

            var skillHitChanceModifier = this.HitChanceSkillModifier;
            builder.AppendFormat("SkillModifier: {0}\n", skillHitChanceModifier);
            baseHitChance += skillHitChanceModifier;

            var minHitChance = (float)this.owner.stats.GetStatValue("hitChanceMin");
            var maxHitChance = (float)this.owner.stats.GetStatValue("hitChanceMax");

            var finalChanceToHit = Mathf.Clamp(baseHitChance, minHitChance, maxHitChance);
            builder.AppendFormat("FINAL HIT CHANCE: {0}\n", finalChanceToHit);

            return finalChanceToHit;
        }

        public string HitChanceDetail()
        {
            return builder.ToString();
        }

        public bool ListensToEvent(string eventKey)
        {
            return this.ability.eventExecutions.ContainsKey(eventKey);
        }

        /// <summary>
        /// Only the definition and the instance context's parent change. The instance entries, the
        /// execution context and the cooldown stay as they were.
        /// </summary>
        public void Reload(Ability newAbility)
        {
            this.ability = newAbility;
            this.instanceContext.Parent = this.ability.GetConfigurationContext();
        }
    }
}
