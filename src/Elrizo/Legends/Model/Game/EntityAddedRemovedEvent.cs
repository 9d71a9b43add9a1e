/*
 * Payloads that Stage.AddEntity and Stage.RemoveEntity raise after the entity list has changed, so
 * handlers already see the new contents.
 */
namespace Elrizo.Legends.Model.Game {
    public class EntityAddedEvent : GameEvent {
        public Stage stage;
        public Entity entity;

        public EntityAddedEvent(Entity entity, Stage stage) {
            this.entity = entity;
            this.stage = stage;
        }
    }

    public class EntityRemovedEvent : GameEvent {
        public Stage stage;
        public Entity entity;

        public EntityRemovedEvent(Entity entity, Stage stage) {
            this.entity = entity;
            this.stage = stage;
        }
    }
}
