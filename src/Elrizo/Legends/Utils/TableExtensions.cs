using MoonSharp.Interpreter;

namespace Elrizo.Legends.Utils
{
    public static class TableExtensions
    {
        /// <summary>
        /// The field key of a Lua table converted to T (through the script converters), or
        /// defaultValue when the field is nil or missing.
        /// </summary>
        public static T TableValue<T>(this Table table, string key, T defaultValue = default(T))
        {
            DynValue value = table.Get(key);
            if (value == null || value.IsNil())
            {
                return defaultValue;
            }
            return value.ToObject<T>();
        }
    }
}
