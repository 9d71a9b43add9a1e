/*
 * Checks whether the target's current health, rounded to whole points, equals the configured
 * Health expression. The match becomes a float score through BoolToFloat, and both numbers are
 * recorded for debugging. GetParseConfig describes the single Health parameter the parser
 * supplies.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class CurrentHealthConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public CurrentHealthConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			var target = actionCandidate.target;
			
			// Both sides are rounded, so a current health of 9.6 matches a desired 10. target is
			// read without a null check, so candidates must have a unit target.
			var desiredHealth = Mathf.RoundToInt(attributes.GetFloat("Health", context));
			var currentHealth = Mathf.RoundToInt(target.stats.GetStatValue("health"));
			var healthMatches = desiredHealth == currentHealth;

			float result = healthMatches.BoolToFloat();

			considerationDebug.extraDebug = new CurrentHealthDebugConsideration
			{
				desiredHealth = desiredHealth,
				currentHealth = currentHealth,
				matches = healthMatches
			};

			return result;
		}
		
		public class CurrentHealthDebugConsideration
		{
			public float desiredHealth;
			public float currentHealth;
			public bool matches;
		}
		
		/// <summary>
		/// Health has no default value and is not optional. The config type is the class that
		/// declares this method.
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Health", new ParseConfig{kind = "GENERIC_EXPRESSION"}}
				}
			};
		}
	}
}
