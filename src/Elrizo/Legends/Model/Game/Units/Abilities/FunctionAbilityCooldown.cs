/*
 * Reads the AbilityCooldown of an AbilityInstance given by the single parameter. The float and
 * object views are derived from that integer.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionAbilityCooldown : IExpression
	{
		IExpression[] expressions;
		public FunctionAbilityCooldown(IExpression[] parameters)
		{
			if (parameters.Length !=1)
			{
				throw new Exception("AbilityCooldown needs 1 parameter (abilityinstance))");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			// The parameter result is cast directly. Any type other than AbilityInstance throws
			// InvalidCastException, and a null result throws on the property read.
			return ((AbilityInstance)expressions[0].GetObject(context)).AbilityCooldown;
		}

		public float GetFloat(IAbilityContext context)
		{
			return (float)(GetInt(context));
		}

		public object GetObject(IAbilityContext context)
		{
			return GetInt(context);
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			// Evaluates the parameter twice: once for the ability id and once more through GetInt.
			return $"([AbilityCooldown({((AbilityInstance)expressions[0].GetObject(context)).Ability.abilityId})] = {GetInt(context)})";
		}
	}
}
