/*
 * Creates a fresh ArrayList and stores it in the ability context under a name computed at run
 * time, so later actions can reach it by that name.
 */
using System.Collections;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class CreateEmptyObjectListAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public CreateEmptyObjectListAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			// Name must evaluate to a string, or the cast throws.
			var varName = (string)attributes["Name"].GetObject(context);

			// Each run makes a new, empty list.
			var list = new ArrayList();
			context.SetObject(varName, list);
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(CreateEmptyObjectListAction),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Name", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
				}
			};
		}
	}
}
