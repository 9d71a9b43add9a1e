/*
 * Event payloads for the flow of a fight. Stage raises FightStartedEvent from StartFight,
 * FightEndTurn as its end-turn coroutine begins, and FightEnded from CheckFightEnd.
 */
using Elrizo.Legends.Model.Game.Units;

namespace Elrizo.Legends.Model.Game
{
    public class FightStartedEvent : GameEvent
    {
        public Stage stage;

        public FightStartedEvent(Stage stage)
        {
            this.stage = stage;
        }
    }

    public class FightEndTurn : GameEvent
    {
        public Stage stage;
        public FightEndTurn(Stage stage)
        {
            this.stage = stage;
        }
    }

    public class FightStartTurn : GameEvent
    {
        public Stage stage;
        public FightStartTurn(Stage stage)
        {
            this.stage = stage;
        }
    }

    public class FightEnded : GameEvent
    {
        public Stage stage;
        /// <summary>
        /// Winning side as decided by CheckFightEnd; the event is raised only once the turn action
        /// is finished.
        /// </summary>
        public UnitGroup group;

        public FightEnded(Stage stage, UnitGroup group)
        {
            this.stage = stage;
            this.group = group;
        }
    }
}
