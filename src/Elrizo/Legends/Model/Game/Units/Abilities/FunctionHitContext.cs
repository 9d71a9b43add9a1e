/*
 * Exposes the AbilityContext that a HitExecution owns, so expressions can reach the context of
 * that hit. Only GetObject is supported.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHitContext : IExpression
	{
		IExpression[] expressions;
		public FunctionHitContext(IExpression[] parameters)
		{
			if (parameters.Length !=1)
			{
				throw new Exception("HitContext needs the hitexecution as a paremeter");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			throw new Exception("Cant return hitexecution context as int");
		}

		public float GetFloat(IAbilityContext context)
		{
			throw new Exception("Cant return hitexecution context as int");
		}

		public object GetObject(IAbilityContext context)
		{
			// The parameter must evaluate to a HitExecution. The direct cast throws for any other
			// type, and a null result throws on the field read.
			return ((HitExecution)expressions[0].GetObject(context)).context;
		}

		public override string ToString()
		{
			return "HitExecutionContext";
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return "HitExecutionContext";
		}
	}
}
