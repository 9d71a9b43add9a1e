/*
 * Sums the damage entries of one DamageType in a HitData. The hit comes from the first parameter
 * and the type from the integer value of the second.
 */
using System;
using System.Linq;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHitDamageOfType : IExpression
	{
		IExpression[] expressions;
		public FunctionHitDamageOfType(IExpression[] parameters)
		{
			expressions = parameters;
			if(parameters.Length != 2)
			{
				throw new Exception("HitDamageOfType needs two paremeters (HIT, damageType)");
			}
		}

		public int GetInt(IAbilityContext context)
		{
			return UnityEngine.Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			HitData hitData = (HitData)expressions[0].GetObject(context);
			// The type arrives as an int and is cast to the enum with no range check. A number
			// outside the enum simply matches no entries.
			DamageType damageType = (DamageType)expressions[1].GetInt(context);
			// Example: entries of 5 and 3 of the requested type plus 4 of another type give 8. An
			// empty damages list sums to 0.
			return hitData.damages.Where(damage=> damage.damageType == damageType).Sum(damage=>damage.damage);
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return $"([HitDamageOfType({expressions[0].DebugAsFloat(context)})] = {GetFloat(context)})";
		}
	}
}
