/*
 * Expression nodes that compute ability values from a context. Each node answers GetInt, GetFloat
 * and GetObject, and DebugAsFloat returns a trace of how the float value was reached. Leaves are
 * constants, delegates or variable lookups. BinaryOpExpression and ConditionalExpression evaluate
 * their child nodes recursively and carry every arithmetic and logic result as a float.
 */
using System;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    /// <summary>
    /// Base for expressions that support only some reads: each read throws NotSupportedException
    /// until a subclass overrides it. DebugAsFloat is not virtual, so subclasses cannot override
    /// it.
    /// </summary>
    public class ExpressionAdapter : IExpression
    {
        public virtual int GetInt(IAbilityContext context)
        {
            throw new NotSupportedException();
        }

        public virtual float GetFloat(IAbilityContext context)
        {
            throw new NotSupportedException();
        }

        public virtual object GetObject(IAbilityContext context)
        {
            throw new NotSupportedException();
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            throw new NotSupportedException();
        }
    }

    public class VariableExpression : IExpression
    {
        private string variableName;

        public VariableExpression(string variableName)
        {
            this.variableName = variableName;
        }

        /// <summary>
        /// Reads the named variable through the context's own lookup. With an AbilityContext, a
        /// missing name gives 0, 0 or null.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            return context.GetInt(this.variableName);
        }

        public float GetFloat(IAbilityContext context)
        {
            return context.GetFloat(this.variableName);
        }

        public object GetObject(IAbilityContext context)
        {
            return context.GetObject(this.variableName);
        }

        /// <summary>
        /// The variable appears as %name inside the text of enclosing expressions.
        /// </summary>
        public override string ToString()
        {
            return string.Format("%{0}", this.variableName);
        }

        /// <summary>
        /// The third slot shows EXPR when the variable holds an expression and otherwise its float
        /// reading. For example, x stored as int 3 prints ([x, 3] = 3), and a variable holding a
        /// non-string object shows its text and 0.
        /// </summary>
        public string DebugAsFloat(IAbilityContext context)
        {
            var objVal = context.GetObject(this.variableName);
            string valueFloat;
            string type;

            if (objVal is IExpression)
            {
                valueFloat = ((IExpression)objVal).DebugAsFloat(context);
                type = "EXPR";
            }
            else
            {
                // An absent variable has a null value and prints as "null" here.
                valueFloat = objVal == null ? "null" : objVal.ToString();
                type = this.GetFloat(context).ToString();
            }
            return string.Format("([{0}, {1}] = {2})", this.variableName, valueFloat, type);
        }
    }

    public class ConstantIntegerExpression : IExpression
    {
        private int value;

        public ConstantIntegerExpression(int value)
        {
            this.value = value;
        }
        public int GetInt(IAbilityContext context)
        {
            return value;
        }

        public float GetFloat(IAbilityContext context)
        {
            return value;
        }

        public object GetObject(IAbilityContext context)
        {
            return this.value;
        }

        public override string ToString()
        {
            return this.value.ToString();
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("{0}", GetFloat(context));
        }
    }

    public class ConstantFloatExpression : IExpression
    {
        private float value;

        public ConstantFloatExpression(float value)
        {
            this.value = value;
        }

        /// <summary>
        /// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            return (int)value;
        }

        public float GetFloat(IAbilityContext context)
        {
            return this.value;
        }

        public object GetObject(IAbilityContext context)
        {
            return this.value;
        }

        public override string ToString()
        {
            return this.value.ToString();
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("{0}", GetFloat(context));
        }
    }

    public class ConstantStringExpression : IExpression
    {
        private string value;

        public ConstantStringExpression(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// Parses the text in the current culture's number format, and text that fails gives 0, as
        /// "abc" or "1.5" do for an int.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            int returnValue = 0;
            int.TryParse(this.value, out returnValue);
            return returnValue;
        }

        public float GetFloat(IAbilityContext context)
        {
            float returnValue = 0;
            float.TryParse(this.value, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Returns the text itself, unparsed.
        /// </summary>
        public object GetObject(IAbilityContext context)
        {
            return this.value;
        }

        public override string ToString()
        {
            return this.value;
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    public class ConstantObjectExpression : IExpression
    {
        private object value;

        public ConstantObjectExpression(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// Parses the value's text form, so a boxed 7 gives 7 while an object whose text is not a
        /// number gives 0.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            int returnValue = 0;
            int.TryParse(this.value.ToString(), out returnValue);
            return returnValue;
        }

        public float GetFloat(IAbilityContext context)
        {
            float returnValue = 0;
            float.TryParse(this.value.ToString(), out returnValue);
            return returnValue;
        }

        public object GetObject(IAbilityContext context)
        {
            return this.value;
        }

        public override string ToString()
        {
            return this.value.ToString();
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Wraps a delegate as an expression. GetFloat and GetObject widen or box its int result.
    /// </summary>
    public class FuncIntegerExpression : IExpression
    {
        private Func<IAbilityContext, int> func;

        public FuncIntegerExpression(Func<IAbilityContext, int> func)
        {
            this.func = func;
        }

        /// <summary>
        /// The delegate runs on every read, so the result follows the context as it changes.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            return func(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            return func(context);
        }

        public object GetObject(IAbilityContext context)
        {
            return func(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    public class FuncFloatExpression : IExpression
    {
        private Func<IAbilityContext, float> func;

        public FuncFloatExpression(Func<IAbilityContext, float> func)
        {
            this.func = func;
        }

        /// <summary>
        /// Truncates the delegate's float result, so 2.9 gives 2.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            return (int)func(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            return func(context);
        }

        public object GetObject(IAbilityContext context)
        {
            return func(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Applies a one-character operator to two child expressions.
    /// </summary>
    public class BinaryOpExpression : IExpression
    {
        private IExpression leftExpression;
        private IExpression rightExpression;
        private char op;

        public BinaryOpExpression(IExpression left, IExpression right, char op)
        {
            this.leftExpression = left;
            this.rightExpression = right;
            this.op = op;
        }

        /// <summary>
        /// Truncates the float result, so 7 / 2 reads as 3.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            return (int)this.GetFloat(context);
        }

        /// <summary>
        /// Both sides are evaluated before the operator is chosen, so &amp; and | do not
        /// short-circuit. Division follows float rules and gives infinity or NaN for a zero divisor
        /// instead of throwing. An unknown operator fails only here, at evaluation.
        /// </summary>
        public float GetFloat(IAbilityContext context)
        {
            var left = leftExpression.GetFloat(context);
            var right = rightExpression.GetFloat(context);

            switch (op)
            {
                case '+':
                    return left + right;

                case '-':
                    return left - right;

                case '*':
                    return left * right;

                case '/':
                    return left / right;

                // Logic and comparison results pass through BoolToFloat, so they can feed another
                // operator or a condition.
                case '&':
                    return (left.FloatToBool() && right.FloatToBool()).BoolToFloat();

                case '|':
                    return (left.FloatToBool() || right.FloatToBool()).BoolToFloat();

                case '>':
                    return (left > right).BoolToFloat();

                case '<':
                    return (left < right).BoolToFloat();

                // Mathf.Approximately counts values that differ only by float rounding as equal.
                case '=':
                    return Mathf.Approximately(left, right).BoolToFloat();

                default:
                    throw new Exception("Wrong operator");
            }
        }

        /// <summary>
        /// Returns a boxed float, even when both sides are whole numbers.
        /// </summary>
        public object GetObject(IAbilityContext context)
        {
            return this.GetFloat(context);
        }

        /// <summary>
        /// Each operation gets its own parentheses, so nesting shows, as in ((%a + 2) * 3).
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0} {1} {2})", this.leftExpression.ToString(), this.op, this.rightExpression.ToString());
        }

        /// <summary>
        /// Each side is evaluated again here, beyond the evaluation inside GetFloat, so a delegate
        /// expression below runs several times per trace.
        /// </summary>
        public string DebugAsFloat(IAbilityContext context)
        {
            var leftString = leftExpression.DebugAsFloat(context);
            var rightString = rightExpression.DebugAsFloat(context);

            var left = leftExpression.GetFloat(context);
            var right = rightExpression.GetFloat(context);

            var res = this.GetFloat(context);

            return string.Format("([{0} {1} {2}] = {3})", leftString, op, rightString, res);
        }
    }

    /// <summary>
    /// Chooses between two branches by the condition and evaluates only the chosen branch on each
    /// read.
    /// </summary>
    public class ConditionalExpression : IExpression
    {
        private IExpression conditionalExpression;
        private IExpression trueExpression;
        private IExpression falseExpression;

        public ConditionalExpression(IExpression conditionalExpression, IExpression trueExpression, IExpression falseExpression)
        {
            this.conditionalExpression = conditionalExpression;
            this.trueExpression = trueExpression;
            this.falseExpression = falseExpression;
        }

        public int GetInt(IAbilityContext context)
        {
            // The condition is read as a float and then as a bool, so any numeric expression can
            // serve as the test, not only a comparison.
            if (this.conditionalExpression.GetFloat(context).FloatToBool())
            {
                return this.trueExpression.GetInt(context);
            }
            else
            {
                return this.falseExpression.GetInt(context);
            }
        }

        public float GetFloat(IAbilityContext context)
        {
            if (this.conditionalExpression.GetFloat(context).FloatToBool())
            {
                return this.trueExpression.GetFloat(context);
            }
            else
            {
                return this.falseExpression.GetFloat(context);
            }
        }

        public object GetObject(IAbilityContext context)
        {
            if (this.conditionalExpression.GetFloat(context).FloatToBool())
            {
                return this.trueExpression.GetObject(context);
            }
            else
            {
                return this.falseExpression.GetObject(context);
            }
        }

        public override string ToString()
        {
            return string.Format("({0} ? {1} : {2})", this.conditionalExpression.ToString(), this.trueExpression.ToString(), this.falseExpression.ToString());
        }

        /// <summary>
        /// The branch not taken is shown as NOTEVALUATED with its expression text.
        /// </summary>
        public string DebugAsFloat(IAbilityContext context)
        {
            var conditionResult = conditionalExpression.GetFloat(context).FloatToBool();
            var conditionString = conditionalExpression.DebugAsFloat(context);
            var trueString = string.Format("NOTEVALUATED({0})", this.trueExpression.ToString());
            var falseString = string.Format("NOTEVALUATED({0})", this.falseExpression.ToString());
            var result = GetFloat(context);

            if (conditionResult)
            {
                trueString = trueExpression.DebugAsFloat(context);
            }
            else
            {
                falseString = falseExpression.DebugAsFloat(context);
            }

            return string.Format("([{0} ? {1} : {2}] = {3})", conditionString, trueString, falseString, result);
        }
    }
}
