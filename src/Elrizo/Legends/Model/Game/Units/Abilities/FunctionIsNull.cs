/*
 * Tests whether the single parameter evaluates to null and returns the result as a number through
 * Util.BoolToFloat.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionIsNull : IExpression
	{
		IExpression[] expressions;
		public FunctionIsNull(IExpression[] parameters)
		{
			if (parameters.Length !=1)
			{
				throw new Exception("IsNull Function needs 1 parameter");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			// The cast truncates toward zero instead of rounding.
			return (int)GetFloat(context);
		}

		public float GetFloat(IAbilityContext context)
		{
			// Only a real null counts. Any object, including a boxed 0 returned by another
			// function, counts as not null.
			return Util.BoolToFloat(expressions[0].GetObject(context) == null);
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return $"isNull {Util.FloatToBool(GetFloat(context))}";
		}
	}
}
