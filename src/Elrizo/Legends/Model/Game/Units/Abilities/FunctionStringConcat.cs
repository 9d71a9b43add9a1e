/*
 * Evaluates every parameter as a string and passes the sequence to the Utils extension
 * ToStringArray with an empty-string argument, returning its result. The numeric views throw.
 */
using System;
using UnityEngine;
using Elrizo.Legends.Utils;
using System.Linq;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionStringConcat : IExpression
	{
		IExpression[] expressions;
		
		public FunctionStringConcat(IExpression[] parameters)
		{
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			throw new Exception("Can't return StringConcat as int");
		}

		public float GetFloat(IAbilityContext context)
		{
			throw new Exception("Can't return StringConcat as int");
		}

		public object GetObject(IAbilityContext context)
		{
			// A parameter result that is not a string throws InvalidCastException during the
			// select.
			return expressions.Select(expression => (string)expression.GetObject(context)).ToStringArray(""); 
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			// Calls GetObject again, so every parameter is evaluated once more to build this text.
			return $"([stringConcat({expressions.Length} items)] = {GetObject(context)})";
		}
	}
}
