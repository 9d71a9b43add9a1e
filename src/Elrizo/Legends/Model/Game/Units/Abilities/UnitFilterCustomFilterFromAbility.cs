/*
 * Custom filter that binds the unit under indexer in a reused context whose parent is parent,
 * evaluates expression to a float, and accepts the unit when FloatToBool gives true.
 */
using UnityEngine;
using Elrizo.Legends.Utils;
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class UnitFilterCustomFilterFromAbility : UnitFilterCustomFilter
	{
		private AbilityContext context = new AbilityContext();
		public IExpression expression;
		public AbilityContext parent;
		public string indexer;

		public bool PassesFilter(UnitFilter unitFilter, Unit unit)
		{
			context.ReadOnly = false;
			context.Parent = parent;
			context.SetObject(indexer, unit);
			bool value = expression.GetFloat(context).FloatToBool();
			context.ReadOnly = true;
			return value;
		}
	}
}
