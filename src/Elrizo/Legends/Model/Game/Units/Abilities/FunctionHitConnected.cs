/*
 * Reports whether the hit in the single HitData parameter connected. The hit flag is turned into a
 * number with Util.BoolToFloat.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHitConnected : IExpression
	{
		IExpression[] expressions;
		public FunctionHitConnected(IExpression[] parameters)
		{
			expressions = parameters;
			if(parameters.Length != 1)
			{
				throw new Exception("HitConnected needs one paremeter (HIT)");
			}
		}

		public int GetInt(IAbilityContext context)
		{
			return UnityEngine.Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			// The direct cast throws InvalidCastException for a non-HitData result. A null result
			// throws when the field is read.
			return Util.BoolToFloat(((HitData)expressions[0].GetObject(context)).hit);
		}

		public object GetObject(IAbilityContext context)
		{
			// The boxed value is a float, not a bool, so callers reading it as an object get the
			// number.
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return $"([HitConnectetd({expressions[0].DebugAsFloat(context)})] = {GetFloat(context)})";
		}
	}
}
