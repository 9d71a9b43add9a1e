    /*
     * Runs one ability event against a context and returns an int.
     */
    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        public interface IAbilityEventExecution
        {
            int Execute(AbilityContext context);
        }
    }
