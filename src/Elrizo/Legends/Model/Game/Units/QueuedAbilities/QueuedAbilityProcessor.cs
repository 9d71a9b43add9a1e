    /*
     * Handles queued ability definitions for a unit; TypeToProcess names the definition type each
     * processor takes.
     */
    using System;

    namespace Elrizo.Legends.Model.Game.Units.QueuedAbilities
    {
        public interface
        QueuedAbilityProcessor
        {
            public Type TypeToProcess {
                get;
            }

            public void Process(Unit unit, QueuedAbilityDefinition definition);
        }
    }
