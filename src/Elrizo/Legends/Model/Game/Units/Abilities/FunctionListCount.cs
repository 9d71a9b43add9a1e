/*
 * Counts the elements of the list produced by the single parameter. It accepts anything that
 * implements the non-generic IList, such as a List<string>.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionListCount : IExpression
	{
		IExpression[] expressions;
		public FunctionListCount(IExpression[] parameters)
		{
			if(parameters.Length !=1)
			{
				throw new Exception("listCount needs 1 parameter (list)");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			// If the result is null or not an IList, the as cast gives null and reading Count
			// throws NullReferenceException.
			return (expressions[0].GetObject(context) as System.Collections.IList).Count;
		}

		public float GetFloat(IAbilityContext context)
		{
			return GetInt(context);
		}

		public object GetObject(IAbilityContext context)
		{
			return GetInt(context);
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return $"(listCount({expressions[0].DebugAsFloat(context)} = {GetObject(context)})";
		}
	}
}
