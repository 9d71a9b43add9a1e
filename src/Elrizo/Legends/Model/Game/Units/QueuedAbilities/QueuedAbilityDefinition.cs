/*
 * Empty base for queued-ability data, plus a generic processor that explicitly implements
 * QueuedAbilityProcessor. It reports T as its handled type and casts each definition to T before
 * calling the typed Process.
 */
using System;
using Elrizo.Legends.Model.Game.Units;

namespace Elrizo.Legends.Model.Game.Units.QueuedAbilities
{
    public class QueuedAbilityDefinition
    {
    }

    public abstract class BaseQueuedAbilityProcessor<T> : QueuedAbilityProcessor where T : QueuedAbilityDefinition
    {
        public abstract void Process(Unit unit, T definition);

        Type QueuedAbilityProcessor.TypeToProcess
        {
            get { return typeof(T); }
        }

        void QueuedAbilityProcessor.Process(Unit unit, QueuedAbilityDefinition definition)
        {
            Process(unit, (T)definition);
        }
    }
}
