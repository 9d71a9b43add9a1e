/*
 * Asks the unit from the first parameter, through Unit.MatchesCinematic, whether it matches the
 * cinematic id string from the second. The answer is returned as a number.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionMatchesCinematicId : IExpression
	{
		IExpression[] expressions;
		public FunctionMatchesCinematicId(IExpression[] parameters)
		{
			if(parameters.Length !=2)
			{
				throw new Exception("matchescinematicid needs 2 parameter (unit, cinematicId)");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			return UnityEngine.Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			// Both parameters are cast directly, so a wrong type throws InvalidCastException. A
			// null unit throws at the method call, while a null id is passed on to
			// MatchesCinematic.
			Unit unit = (Unit)expressions[0].GetObject(context);
			string cinematicId = (string)expressions[1].GetObject(context);
			return Util.BoolToFloat(unit.MatchesCinematic(cinematicId));
		}

		public object GetObject(IAbilityContext context)
		{
			// The boxed value is a float, the same number GetFloat returns.
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return $"([matchesCinematicId({expressions[0].DebugAsFloat(context)}, {expressions[1].GetFloat(context)})] = {GetFloat(context)})";
		}
	}
}
