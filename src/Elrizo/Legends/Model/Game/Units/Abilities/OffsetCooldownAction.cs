/*
 * Shifts ability cooldowns by a rounded amount, either on one given ability instance or, when none
 * is given, on every skill of a target unit; Target defaults to %TARGET.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class OffsetCooldownAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;

		public OffsetCooldownAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute( AbilityContext context )
		{
			var target = (Unit)attributes["Target"].GetObject(context);

			// Offset is rounded to the nearest integer, so 2.6 becomes 3 and -1.6 becomes -2.
			var amount = Mathf.RoundToInt(attributes["Offset"].GetFloat(context));
			var concreteAbility = (AbilityInstance) attributes.GetObject("ConcreteAbility", context);
			
			if (concreteAbility != null)
			{
				concreteAbility.OffsetCooldown(amount);
			}
			else
			{
				// Fallback path: each skill's ability instance gets the same offset, and skills
				// with no ability instance are skipped by the null-conditional call.
				foreach (var activity in target.skills.Values)
				{
					activity.abilityInstance?.OffsetCooldown(amount);
				}
			}
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = MethodBase.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Target", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%TARGET"}},
					{"Offset", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
					{"ConcreteAbility", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true}}
				}
			};
		}
	}
}
