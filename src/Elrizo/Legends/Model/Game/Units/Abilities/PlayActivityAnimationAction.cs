/*
 * Plays a simple animation activity on a unit and, when event handlers are given, runs the
 * matching list of ability actions each time the animation raises a named event.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class PlayActivityAnimationAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;

		public PlayActivityAnimationAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			var animationId = attributes["Animation"].GetObject(context).ToString();
			var unit = (Unit) attributes["Target"].GetObject(context);
			var eventHandlers = (Dictionary<string, List<AbilityAction>>) attributes.GetObject("Events", context);
			// Interruptible is read as a number, default 0, and turned into a flag by FloatToBool.
			var interruptible = ((float)attributes["Interruptible"].GetFloat(context)).FloatToBool();

			Action<Unit, string> callback = null;
			
			// Without Events, a null callback is passed, so animation events trigger nothing from
			// here.
			if (eventHandlers != null)
				callback = (unit1, s) =>
				{
					// Handlers are looked up by event name, ignoring the unit argument, and run in
					// list order with the context captured at Execute time.
					var actions = eventHandlers.GetValueOrDefault(s);
					
					if (actions != null)
						foreach (var action in actions)
							action.Execute(context);
				};

			unit.PlaySimpleAnimationActivity(animationId, callback, interruptible);
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(PlayActivityAnimationAction),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{ "Target", new ParseConfig {kind = "GENERIC_EXPRESSION"} },
					{ "Animation", new ParseConfig {kind = "STRING_EXPRESSION"} },
					{ "Events", new ParseConfig {kind = "EVENT_HANDLERS_EXPRESSION", optional = true} },
					{ "Interruptible", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "0"} }
				}
			};
		}
	}
}
