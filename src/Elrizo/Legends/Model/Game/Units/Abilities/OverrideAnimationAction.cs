/*
 * Overrides one of a unit's animations through its master animation controller, mapping a base
 * animation id to a new one under an override id with a priority.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class OverrideAnimationAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public OverrideAnimationAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute( AbilityContext context )
		{
			// The three ids go through ToString, so any evaluated value is accepted, but a null
			// one throws.
			var animationId = attributes["NewAnimation"].GetObject(context).ToString();
			var baseAnimationId = attributes["BaseAnimationId"].GetObject(context).ToString();
			var overrideId = attributes["OverrideId"].GetObject(context).ToString();
			// Priority is truncated toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
			var priority = (int)attributes["Priority"].GetFloat(context);
			var unit = (Unit)attributes["Target"].GetObject(context);
			
			// Argument order is base id, new id, override id, priority, not the order read above.
			unit.unitView.masterAnimationController.OverrideAnimation(baseAnimationId, animationId, overrideId, priority);
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = MethodBase.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Target", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
					{"BaseAnimationId", new ParseConfig {kind = "STRING_EXPRESSION"}},
					{"NewAnimation", new ParseConfig {kind = "STRING_EXPRESSION"}},
					{"OverrideId", new ParseConfig {kind = "STRING_EXPRESSION"}},
					{"Priority", new ParseConfig {kind = "GENERIC_EXPRESSION"}}
				}
			};
		}
	}
}
