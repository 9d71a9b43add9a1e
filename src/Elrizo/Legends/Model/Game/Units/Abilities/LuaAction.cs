/*
 * Runs a script-supplied callback: the Action parameter is parsed with the LUA_ACTION kind, and at
 * run time it must evaluate to a delegate taking the ability context.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class LuaAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public LuaAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			var action = (System.Action<AbilityContext>) attributes["Action"].GetObject(context);

			// The delegate receives this action's own context; a null delegate throws here.
			action.Invoke(context);
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = MethodBase.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Action", new ParseConfig {kind = "LUA_ACTION"}}
				}
			};
		}
	}
}
