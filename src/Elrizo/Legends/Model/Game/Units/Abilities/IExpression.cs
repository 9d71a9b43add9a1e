    /*
     * Evaluates an expression against an ability context as int, float, object or float debug
     * text; GetFloat's context defaults to null.
     */
    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        public interface
        IExpression
        {
            public int GetInt(IAbilityContext context);
            public float GetFloat(IAbilityContext context = null);
            public object GetObject(IAbilityContext context);

            string DebugAsFloat(IAbilityContext context);
        }
    }
