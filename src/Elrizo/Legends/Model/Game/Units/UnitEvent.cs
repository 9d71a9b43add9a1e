/*
 * Defines payload classes for things that happen to or are done by a unit during a game:
 * activities starting and ending, stages of an attack, stat changes, heals, misses, evasions and
 * deaths. Every class derives from UnitEvent, whose constructor stores the acting unit. Each
 * subclass adds only the extra data its moment needs, such as a second unit or an amount.
 */
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units
{
    public abstract class UnitEvent : GameEvent
    {
        /// <summary>
        /// Set by the constructor. In the attack, heal, miss and evade events this is the acting
        /// unit, and the affected unit is held separately in target.
        /// </summary>
        public Unit unit;
        
        public UnitEvent(Unit unit)
        {
            this.unit = unit;
        }
    }

    public class UnitStartedActivity : UnitEvent
    {
        public string activityId;
        public string castFXId;

        /// <summary>
        /// castFXId is optional and stays null when the caller passes none, so code reading it must
        /// allow for a missing id.
        /// </summary>
        public UnitStartedActivity(Unit unit, string activityId, string castFXId = null) : base(unit)
        {
            this.activityId = activityId;
            this.castFXId = castFXId;
        }
    }
    
    public class UnitEndedActivity : UnitEvent
    {
        public string activityId;
    
        public UnitEndedActivity(Unit unit, string activityId) : base(unit)
        {
            this.activityId = activityId;
        }
    }

    public class UnitStartedAttack : UnitEvent
    {
        public UnitStartedAttack(Unit unit) : base(unit)
        {
        }
    }

    public class UnitAttackPreDamage : UnitEvent
    {
        public Unit target;
        /// <summary>
        /// The damage amount before it is applied. The post-damage event carries damageDone as its
        /// own value, so readers should not assume the two match.
        /// </summary>
        public float damageToDo;

        public UnitAttackPreDamage(Unit unit, Unit target, float damageToDo) : base(unit)
        {
            this.target = target;
            this.damageToDo = damageToDo;
        }
    }

    public class UnitAttackPostDamage : UnitEvent
    {
        public Unit target;
        public float damageDone;
        public bool isCritical;
        public int damageType;
        public bool showHurt;

        /// <summary>
        /// isCritical and showHurt default to false, so callers that omit them report a
        /// non-critical hit with showHurt off.
        /// </summary>
        public UnitAttackPostDamage(Unit unit, Unit target, float damageDone, int damageType,
            bool isCritical = false, bool showHurt = false) : base(unit)
        {
            this.target = target;
            this.damageDone = damageDone;
            this.isCritical = isCritical;
            this.damageType = damageType;
            this.showHurt = showHurt;
        }
    }

    public class UnitStatsChangedEvent : UnitEvent
    {
        public UnitStatsChangedEvent(Unit unit) : base(unit)
        {
            this.unit = unit;
        }
    }

    public class UnitHealedEvent : UnitEvent
    {
        public Unit target;
        /// <summary>
        /// The heal amount is an int, whereas both attack damage amounts are floats.
        /// </summary>
        public int healedAmount;

        public UnitHealedEvent(Unit unit, Unit target, int healedAmount) : base(unit)
        {
            this.target = target;
            this.healedAmount = healedAmount;
        }
    }

    public class UnitMissedAttack : UnitEvent
    {
        public Unit target;

        /// <summary>
        /// The source unit goes into the base unit field, and target holds the other unit passed
        /// in.
        /// </summary>
        public UnitMissedAttack(Unit source, Unit target) : base(source)
        {
            this.target = target;
        }
    }

    public class UnitEvadedAttack : UnitEvent
    {
        public Unit target;
    
        public UnitEvadedAttack(Unit source, Unit target) : base(source)
        {
            this.target = target;
        }
    }

    public class UnitDiedEvent : UnitEvent
    {
        public UnitDiedEvent(Unit unit) : base(unit)
        {
        }
    }
}
