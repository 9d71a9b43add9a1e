
    /*
     * Declares a store of int, float and object values keyed by string id, with get, set and
     * remove. Each getter also has an overload that takes a default value supplied by the caller.
     */
    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        public interface
        IAbilityContext
        {
            public int GetInt(string id);
            public float GetFloat(string id);
            public object GetObject(string id);

            public int GetInt(string id, int defaultValue);
            public float GetFloat(string id, float defaultValue);
            public object GetObject(string id, object defaultValue);

            public void SetInt(string id, int value);
            public void SetFloat(string id, float value);
            public void SetObject(string id, object value);

            public void Remove(string id);
        }
    }
