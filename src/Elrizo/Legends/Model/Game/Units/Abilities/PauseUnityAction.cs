/*
 * Pauses the Unity editor through Debug.Break when an ability reaches this action; it takes no
 * parameters and does nothing with its context.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class PauseUnityAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;

		public PauseUnityAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			UnityEngine.Debug.Break();
		}

		public static ParseConfig GetParseConfig()
		{
			// GetCurrentMethod().DeclaringType resolves to this class at run time.
			return new ParseConfig
			{
				type = MethodBase.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
			};
		}
	}
}
