/*
 * Returns the tag list of the HitData produced by the single parameter. There is no numeric view,
 * and the debug text is fixed.
 */
using System;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHitTags : IExpression
	{
		IExpression[] expressions;
		public FunctionHitTags(IExpression[] parameters)
		{
			expressions = parameters;
			if(parameters.Length != 1)
			{
				throw new Exception("HitTags needs 1 parameter (Hit)");
			}
		}

		public int GetInt(IAbilityContext context)
		{
			throw new Exception("Can't return hittags as int");
		}

		public float GetFloat(IAbilityContext context)
		{
			throw new Exception("Can't return hittags as int");
		}

		public object GetObject(IAbilityContext context)
		{
			HitData hit = (HitData)expressions[0].GetObject(context);
			// A null hit throws with its own message here rather than failing later on the field
			// access.
			if(hit==null)
			{
				throw new Exception("Hit was null");
			}
			// Returns the hit's list reference itself, which is null if tags was never assigned.
			return hit.tags;
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return $"MAKESNOSENSE";
		}
	}
}
