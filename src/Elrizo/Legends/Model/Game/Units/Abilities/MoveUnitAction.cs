/*
 * Moves a target unit to a position, both evaluated from required expressions when the action
 * runs.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class MoveUnitAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public MoveUnitAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			var target = (Unit)attributes["Target"].GetObject(context);
			// Position must be a boxed Vector3 or the unboxing cast throws; a Vector2 result fails
			// here too.
			var position = (UnityEngine.Vector3)attributes["Position"].GetObject(context);

			// Only x and y reach Move, since the Vector2 conversion drops z.
			target.Move((UnityEngine.Vector2)position);
		}
		
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(MoveUnitAction),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{ "Target", new ParseConfig { kind = "GENERIC_EXPRESSION"} },
					{ "Position", new ParseConfig { kind = "GENERIC_EXPRESSION"} }
				}
			};
		}
	}
}
