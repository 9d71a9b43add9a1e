/*
 * An event with no data; listeners learn only that it was raised.
 */
namespace Elrizo.Legends.Model.Game {
    public class InitiativeChangedEvent : GameEvent {
        public InitiativeChangedEvent() {
        }
    }

}
