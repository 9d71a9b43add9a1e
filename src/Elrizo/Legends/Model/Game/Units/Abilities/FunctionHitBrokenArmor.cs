/*
 * Reads brokenArmor from the HitData produced by the single parameter. It offers the value as a
 * float, a rounded int and a boxed float.
 */
using System;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHitBrokenArmor : IExpression
	{
		IExpression[] expressions;
		public FunctionHitBrokenArmor(IExpression[] parameters)
		{
			// The field is assigned before the count check. The exception still stops
			// construction, so no instance with a wrong count is ever returned.
			expressions = parameters;
			if(parameters.Length != 1)
			{
				throw new Exception("HitBrokenArmor needs one paremeter (HIT)");
			}
		}

		public int GetInt(IAbilityContext context)
		{
			// brokenArmor is an int, so rounding the float view gives back the stored value.
			return UnityEngine.Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			return ((HitData)expressions[0].GetObject(context)).brokenArmor;
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return $"([HitBrokenArmor({expressions[0].DebugAsFloat(context)})] = {GetFloat(context)})";
		}
	}
}
