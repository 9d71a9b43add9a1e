/*
 * Builds a new List<string> from the results of any number of parameter expressions, evaluated in
 * order. The numeric views are not supported and throw.
 */
using System;
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionCreateStringList : IExpression
	{
		IExpression[] expressions;
		public FunctionCreateStringList(IExpression[] parameters)
		{
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			throw new Exception("Can't return list as int");
		}

		public float GetFloat(IAbilityContext context)
		{
			throw new Exception("Can't return list as int");
		}

		public object GetObject(IAbilityContext context)
		{
			// A new list is created on every call. Zero parameters give an empty list.
			List<string> strings = new List<string>();
			foreach(IExpression expression in expressions)
			{
				// A null result is added as null. Any non-string result throws
				// InvalidCastException.
				string str = (string)expression.GetObject(context);
				strings.Add(str);
			}
			return strings;
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return $"MAKESNOSENSE";
		}
	}
}
