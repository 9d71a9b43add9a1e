/*
 * Turns the isAI flag of the unit from the single parameter into a number with Util.BoolToFloat.
 * The integer view rounds that number, and the object view is a boxed float.
 */
using System;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionIsAI : IExpression
	{
		IExpression[] expressions;
		public FunctionIsAI(IExpression[] parameters)
		{
			if (parameters.Length !=1)
			{
				throw new Exception("IsAI Function needs 1 parameters (unit)");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			return Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			// The as cast gives null for non-Unit results. A wrong type and a null parameter
			// therefore raise the same exception.
			Unit unit = expressions[0].GetObject(context) as Unit;
			if (unit == null)
			{
				throw new Exception("The parameter needs to be a unit reference");
			}
			return Util.BoolToFloat(unit.isAI);
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return GetFloat(context).ToString();
		}
	}
}
