/*
 * Returns a unit's UniqueCinematicId, taken from its single parameter, through GetObject only. The
 * integer and float views throw.
 */
using System;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionGetUnitCinematicId : IExpression
	{
		IExpression[] expressions;
		public FunctionGetUnitCinematicId(IExpression[] parameters)
		{
			if (parameters.Length !=1)
			{
				throw new Exception("IsAI Function needs 1 parameters (unit)");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			throw new Exception("Cant return UnitCinematicId context as int");
		}

		public float GetFloat(IAbilityContext context)
		{
			throw new Exception("Cant return UnitCinematicId context as float");
		}

		public object GetObject(IAbilityContext context)
		{
			// The as cast turns a non-Unit result into null. A null parameter and a wrongly typed
			// one therefore reach the same exception below.
			Unit unit = expressions[0].GetObject(context) as Unit;
			if (unit == null)
			{
				throw new Exception("The parameter needs to be a unit reference");
			}
			return unit.UniqueCinematicId;
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return GetFloat(context).ToString();
		}
	}
}
