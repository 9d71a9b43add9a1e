    /*
     * Maps one float stat value to another float.
     */
    namespace Elrizo.Legends.Model.Game.Units
    {
        public interface
        StatFilter
        {
            float Filter(float value);
        }
    }
