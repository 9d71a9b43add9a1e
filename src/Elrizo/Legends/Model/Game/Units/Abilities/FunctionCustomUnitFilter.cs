/*
 * Packs an unevaluated expression into a UnitFilterCustomFilterFromAbility so the filter can
 * evaluate it later. It also passes an indexer string taken from the first parameter and the
 * current context as parent.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionCustomUnitFilter : IExpression
	{
		IExpression[] expressions;
		public FunctionCustomUnitFilter(IExpression[] parameters)
		{
			if (parameters.Length !=2)
			{
				throw new Exception("CustomUnitFilter needs (index, filterexpression)");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			throw new Exception("Cant return CustomUnitFilter context as int");
		}

		public float GetFloat(IAbilityContext context)
		{
			throw new Exception("Cant return CustomUnitFilter context as int");
		}

		public object GetObject(IAbilityContext context)
		{
			// The as casts give null instead of throwing. A non-string first result leaves indexer
			// null, and a context that is not an AbilityContext leaves parent null.
			string indexer = expressions[0].GetObject(context) as string;
			AbilityContext abilityContext = context as AbilityContext;
			// expressions[1] is passed on as an expression, not as a value, so the filter
			// evaluates it rather than this call.
			return new UnitFilterCustomFilterFromAbility(){indexer=indexer, parent=abilityContext, expression=expressions[1]};
		}

		public override string ToString()
		{
			return "ActiveUnit";
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return "ActiveUnit";
		}
	}
}
