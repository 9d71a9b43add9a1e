    /*
     * Exposes one value read as int, float or object.
     */
    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        public interface
        IValue
        {
            int IntValue { get; }
            float FloatValue { get; }
            object ObjectValue { get; }
        }
    }
