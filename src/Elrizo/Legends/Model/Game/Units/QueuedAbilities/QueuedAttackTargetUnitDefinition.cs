/*
 * Queued attack on an adjacent unit. It is dropped if the attacker is dead or stunned, the target
 * is dead, or they are more than one hex apart. Otherwise the attacker's default activity runs
 * against the target.
 */
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Activities;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.QueuedAbilities
{
    public class QueuedAttackTargetUnitDefinition : QueuedAbilityDefinition
    {
        public Unit target;
    }

    public class QueuedAttackTargetUnitProcessor : BaseQueuedAbilityProcessor<QueuedAttackTargetUnitDefinition>
    {
        public override void Process(Unit unit, QueuedAttackTargetUnitDefinition definition)
        {
            if (unit.states.IsOn("DEAD") || unit.states.IsOn("STUNNED") || definition.target.states.IsOn("DEAD"))
            {
                return;
            }

            // If not in hex distance of target, don't attack
            if (HexCoord.Distance(unit.HexGridItem.coord, definition.target.HexGridItem.coord) > 1)
            {
                return;
            }

            ActivityOptionsAttack options = new ActivityOptionsAttack(definition.target);
            unit.UseSkill(unit.GetDefaultActivity().activityId, options);
        }
    }
}
