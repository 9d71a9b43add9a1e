/*
 * Interrupts whatever activity a target unit is performing, with the target taken from the single
 * required Target expression.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class InterruptAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public InterruptAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
        {
            // A result that is not a Unit throws on the cast, and a null result fails at the
            // InterruptActivity call, before anything is interrupted.
            var target = (Unit)attributes["Target"].GetObject(context);

            target.InterruptActivity();
        }

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(InterruptAction),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Target", new ParseConfig {kind = "GENERIC_EXPRESSION"}}
				}
			};
		}
	}
}
