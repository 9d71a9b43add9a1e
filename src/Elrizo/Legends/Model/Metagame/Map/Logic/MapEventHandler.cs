/*
 * Base for map event handlers; each one carries a priority and runs against an AbilityContext.
 */
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace Elrizo.Legends.Model.Metagame.Map.Logic {
    public abstract class MapEventHandler {
        public int priority;

        public abstract void Execute(AbilityContext context);
    }
}
