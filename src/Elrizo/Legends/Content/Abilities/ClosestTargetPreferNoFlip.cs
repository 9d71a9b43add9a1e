/*
 * Runs a list of child actions against one unit picked from a filtered set of stage units. The
 * first unit the filter returns sets a reference distance from the source, and every unit at
 * exactly that distance becomes a candidate. Among the candidates, the first one on the side the
 * source faces wins; if none is on that side, the first filtered unit is used. The chosen unit is
 * bound under the UnitName key in a child context, and then each action runs with that context.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Content.Abilities
{
	public class ClosestTargetPreferNoFlip : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		public ClosestTargetPreferNoFlip(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			Unit source = (Unit) attributes["Source"].GetObject(context);
			List<Unit> units = ((UnitTargetHelper)attributes["UnitFilter"].GetObject(context)).Execute(context).Filter(Stage.instance.units);
		
			// At least one unit must pass the filter. The reference is the first unit in filter
			// order, not a computed minimum.
			Unit closest = units[0];
			var closestDistance =(source.position - closest.position).magnitude;

			// Float Equals means only exact matches tie, and the first unit always matches itself.
			// Example: a source at (0,0) with units at (3,4) and (-3,4) gives both a distance of
			// 5.
			List<Unit> closestUnits = units.Where(otherUnit => (otherUnit.position - source.position).magnitude.Equals(closestDistance)).ToList();
			// An unflipped source prefers larger x and a flipped one prefers smaller x. In the
			// example above, an unflipped source picks (3,4) and a flipped one picks (-3,4).
			var unitsAfterPreference = !source.isFlipped ? closestUnits.Where(unit => unit.position.x > source.position.x).ToList() : closestUnits.Where(unit => unit.position.x < source.position.x).ToList();
			var finalTarget = unitsAfterPreference.Any() ? unitsAfterPreference[0] : closest;
			List<AbilityAction> actions = (List<AbilityAction>) attributes.GetObject("Actions", context);
			string unitName = (string) attributes.GetObject("UnitName", context);
				
			if (actions != null)
			{
				// The target is bound in a fresh context that is marked read-only and has the
				// caller's context as its parent. Actions therefore see UnitName (default #UNIT)
				// next to the caller's values.
				AbilityContext localContext = new AbilityContext();
				localContext.ReadOnly = true;
				localContext.Parent = context;
				localContext.SetObject(unitName, finalTarget);
				foreach (var action in actions)
				{
					action.Execute(localContext);
				}
			}
		}
		
		public  static ParseConfig GetParseConfig() 	
		{
			return new ParseConfig()
			{
				type = typeof(ClosestTargetPreferNoFlip),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{	{
						"Source", new ParseConfig()
						{
							kind = ExpressionKind.GENERIC_EXPRESSION,
							defaultValue = "%SOURCE",
						}
					},
					{
						"UnitFilter", new ParseConfig()
						{
							kind = ExpressionKind.GENERIC_OBJECT_EXPRESSION,
							extraParams = new List<object>() {"UnitTargetHelper"}
						}
					},
					{"Actions", new ParseConfig()
					{
						kind = ExpressionKind.ACTION_LIST_EXPRESSION,
						optional = true,
					}},
					{"UnitName", new ParseConfig()
					{
						kind = ExpressionKind.GENERIC_EXPRESSION,
						defaultValue = "#UNIT"
					}}
				}
			};
		}
	}
}
