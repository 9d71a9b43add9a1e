/*
 * Exposes a hit's effectiveDamage, read from the HitData produced by the single parameter. The
 * value is offered as a float, a rounded int and a boxed float.
 */
using System;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHitEffectiveDamage : IExpression
	{
		IExpression[] expressions;
		public FunctionHitEffectiveDamage(IExpression[] parameters)
		{
			expressions = parameters;
			if(parameters.Length != 1)
			{
				throw new Exception("HitEffectiveDamage needs one paremeter (HIT)");
			}
		}

		public int GetInt(IAbilityContext context)
		{
			// effectiveDamage is an int, so rounding the float view returns the stored value.
			return UnityEngine.Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			// A non-HitData result throws InvalidCastException. A null result throws when the
			// field is read.
			return ((HitData)expressions[0].GetObject(context)).effectiveDamage;
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return $"([HitEffectiveDamage({expressions[0].DebugAsFloat(context)})] = {GetFloat(context)})";
		}
	}
}
