/*
 * Puts a target unit into its dead state, crediting a source unit, unless the target is already
 * dead or cannot die; parse defaults make Source %SOURCE and InstaKill 0.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class KillUnitAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public KillUnitAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			var source = (Unit) attributes["Source"].GetObject(context);
			var target = (Unit) attributes["Target"].GetObject(context);
			// InstaKill is turned into a flag by FloatToBool; that one flag is passed as both
			// heroic and insta-kill.
			var _instaKill = attributes["InstaKill"].GetFloat(context);
			var instaKill = _instaKill.FloatToBool();
			var heroic = instaKill;

			// These guards stop a unit in DEAD from dying again and spare any unit with NO_DEATH
			// on.
			if (target.states.IsOn("DEAD")) return;
			if (target.states.IsOn("NO_DEATH")) return;

			target.SetDeadState(source, ActionContextId, heroic, instaKill);
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(KillUnitAction),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Source", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%SOURCE"}},
					{"Target", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
					{"InstaKill", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "0"}}
				}
			};
		}
	}
}
