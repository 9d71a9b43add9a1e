/*
 * Returns whether the chosen unit carries a modifier, picked by name or by tag and turned into a
 * float through BoolToFloat. The Owner flag picks the acting unit instead of the target. What was
 * checked and the outcome are kept for debugging.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class TargetHasModifierConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public TargetHasModifierConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			var unit = attributes["Owner"].GetFloat(context).FloatToBool() ? actionCandidate.activityInterface.Owner : actionCandidate.target;

			// With no unit, the score is 0 and no debug details are attached.
			if (unit == null)
				return 0;

			var modifierName = (string) attributes.GetObject("ModifierName", context);
			var modifierTag = (string) attributes.GetObject("ModifierTag", context);

			bool hasModifier;
			// ModifierName takes precedence; ModifierTag is checked only when no name is given.
			if (modifierName != null)
			{
				hasModifier = unit.HasModifier(modifierName);
			}
			else if (modifierTag != null)
			{
				hasModifier = unit.HasModifierWithTag(modifierTag);
			}
			else
			{
				// Both parameters are optional in parsing, so leaving out both surfaces here at
				// evaluation time.
				throw new System.Exception("TargetHasModifierConsideration needs to receive ModifierName or ModifierTag as parameter");
			}
			
			// Tag checks are shown with a "TAG:" prefix to tell them apart from names in the debug
			// output.
			considerationDebug.extraDebug = new HasStringDebugConsideratiion
			{
				theString = modifierName != null ? modifierName : ("TAG:" + modifierTag),
				has = hasModifier
			};
			
			return hasModifier.BoolToFloat();
		}

		public class HasStringDebugConsideratiion
		{
			public string theString;
			public bool has;
		}
		
		/// <summary>
		/// ModifierName and ModifierTag are string expressions; Owner defaults to "0".
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(TargetHasModifierConsideration),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"ModifierName", new ParseConfig{kind = "STRING_EXPRESSION", optional = true}},
					{"ModifierTag", new ParseConfig{kind = "STRING_EXPRESSION", optional = true}},
					{"Owner", new ParseConfig{kind = "GENERIC_EXPRESSION", defaultValue = "0"}}
				}
			};
		}
	}
}
