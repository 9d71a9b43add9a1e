using System.Globalization;
using KVLib;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public partial class AbilityParser
    {
        /// <summary>
        /// Builds the ability's configuration context from its AbilitySpecial block, one entry per
        /// child: a number is stored as a float, a value that the string rule sends to the
        /// expression grammar (leading % or #, or a parenthesis) as its expression, and any other
        /// text as a string. A missing block gives an empty context.
        /// </summary>
        public AbilityContext ParseAbilitySpecial(KeyValue kv)
        {
            var context = new AbilityContext();
            if (kv == null) {
                return context;
            }

            foreach (var kvSpecial in kv.Children) {
                this.DebugEnter(kvSpecial.Key);
                var value = kvSpecial.Value;
                if (value == null) {
                    throw new System.Exception("AbilitySpecial value without a value: " + kvSpecial.Key);
                }
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) {
                    context.SetFloat(kvSpecial.Key, number);
                }
                else {
                    var expression = (IExpression) ParseStringExpression(kvSpecial, null, null);
                    if (expression is ConstantObjectExpression) {
                        context.SetObject(kvSpecial.Key, value);
                    }
                    else {
                        context.SetObject(kvSpecial.Key, expression);
                    }
                }
                this.DebugExit();
            }

            return context;
        }
    }
}
