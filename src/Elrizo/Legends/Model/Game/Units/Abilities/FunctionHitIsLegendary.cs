/*
 * Reports whether the hit in the single HitData parameter is legendary. The legendary flag is
 * turned into a number with Util.BoolToFloat.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHitIsLegendary : IExpression
	{
		IExpression[] expressions;
		public FunctionHitIsLegendary(IExpression[] parameters)
		{
			expressions = parameters;
			if(parameters.Length != 1)
			{
				throw new Exception("HitIsLegendary needs one paremeter (HIT)");
			}
		}

		public int GetInt(IAbilityContext context)
		{
			return UnityEngine.Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			// The direct cast throws for any type other than HitData. A null hit throws on the
			// field read.
			return Util.BoolToFloat(((HitData)expressions[0].GetObject(context)).legendary);
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			// The text combines the parameter's own debug output with this function's value.
			return $"([HitIsLegendary({expressions[0].DebugAsFloat(context)})] = {GetFloat(context)})";

		}
	}
}
