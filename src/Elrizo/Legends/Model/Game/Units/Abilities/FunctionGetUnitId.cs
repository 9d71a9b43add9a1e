/*
 * Returns the integer unitId of the unit given by the single parameter. The float and boxed object
 * views are built on GetInt.
 */
using System;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionGetUnitId : IExpression
	{
		IExpression[] expressions;
		public FunctionGetUnitId(IExpression[] parameters)
		{
			if (parameters.Length !=1)
			{
				throw new Exception("IsAI Function needs 1 parameters (unit)");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			// The as cast maps a non-Unit result to null. Null and wrong types therefore raise the
			// same exception.
			Unit unit = expressions[0].GetObject(context) as Unit;
			if (unit == null)
			{
				throw new Exception("The parameter needs to be a unit reference");
			}
			return unit.unitId;
		}

		public float GetFloat(IAbilityContext context)
		{
			// The int-to-float conversion is exact for ids up to 2^24 in magnitude; larger ids may
			// round.
			return (float)(GetInt(context));
		}

		public object GetObject(IAbilityContext context)
		{
			return GetInt(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return GetFloat(context).ToString();
		}
	}
}
