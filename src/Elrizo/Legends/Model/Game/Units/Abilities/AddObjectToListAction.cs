/*
 * Appends an evaluated value to a list produced by another expression; GetParseConfig declares the
 * List and Value parameters that Execute looks up by name.
 */
using System.Collections;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class AddObjectToListAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public AddObjectToListAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			// The List expression must yield an IList, such as the ArrayList that
			// CreateEmptyObjectListAction stores; anything else throws on the cast.
			var list = (IList) attributes["List"].GetObject(context);
			var value = attributes["Value"].GetObject(context);

			list.Add(value);
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(AddObjectToListAction),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"List", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
					{"Value", new ParseConfig {kind = "GENERIC_EXPRESSION"}},
				}
			};
		}
	}
}
