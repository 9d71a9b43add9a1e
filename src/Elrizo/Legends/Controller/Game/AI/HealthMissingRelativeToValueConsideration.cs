/*
 * Returns the chosen unit's missing health divided by a reference value. The reference is the
 * Value expression when given, or the unit's health_max otherwise. The Owner flag picks the acting
 * unit instead of the target. No debug details are attached.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class HealthMissingRelativeToValueConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public HealthMissingRelativeToValueConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			// Owner evaluates to a number turned into a flag, defaulting to "0"; it chooses the
			// owner or the target.
			var unit = attributes["Owner"].GetFloat(context).FloatToBool() ? actionCandidate.activityInterface.Owner : actionCandidate.target;

			// A missing unit gives a score of 0 rather than failing.
			if (unit == null)
				return 0;

			// Value is optional, so a null lookup means falling back to the unit's maximum health.
			var value = attributes.GetValueOrDefault("Value");
			
			float valueToCompareTo;
			
			if (value != null)
			{
				valueToCompareTo = value.GetFloat(context);
			}
			else
			{
				valueToCompareTo = unit.stats.GetStatValue("health_max");
			}
			
			float healthMissing = unit.stats.GetStatValue("health_missing");
			
			
			// Example: 30 health missing against a health_max of 120 gives 0.25.
			return healthMissing / (valueToCompareTo);
		}
		
		/// <summary>
		/// Both parameters can be left out: Value is optional and Owner defaults to "0".
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(HealthMissingRelativeToValueConsideration),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Value", new ParseConfig{kind = "GENERIC_EXPRESSION", optional = true}},
					{"Owner", new ParseConfig{kind = "GENERIC_EXPRESSION", defaultValue = "0"}}
				}
			};
		}
	}
}
