    /*
     * Marks objects that hand out their AbilityContext through GetContext.
     */
    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        public interface HasAbilityContext
        {
            AbilityContext GetContext();
        }
    }
