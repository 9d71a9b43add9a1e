using System.Collections.Generic;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    /// <summary>
    /// Reads the parsed parameters of actions and functions, which arrive as expressions by
    /// name. A parameter that was not given (or is null) reads as the default.
    /// </summary>
    public static class ExpressionDictionaryExtensions
    {
        public static object GetObject(this IDictionary<string, IExpression> attributes, string key, IAbilityContext context, object defaultValue = null)
        {
            IExpression expression;
            if (attributes.TryGetValue(key, out expression) && expression != null)
            {
                return expression.GetObject(context);
            }
            return defaultValue;
        }

        public static float GetFloat(this IDictionary<string, IExpression> attributes, string key, IAbilityContext context, float defaultValue = 0f)
        {
            IExpression expression;
            if (attributes.TryGetValue(key, out expression) && expression != null)
            {
                return expression.GetFloat(context);
            }
            return defaultValue;
        }

        public static int GetInt(this IDictionary<string, IExpression> attributes, string key, IAbilityContext context, int defaultValue = 0)
        {
            IExpression expression;
            if (attributes.TryGetValue(key, out expression) && expression != null)
            {
                return expression.GetInt(context);
            }
            return defaultValue;
        }
    }
}
