/*
 * Hides the heads-up display through the shared PowerBarsVisibility instance; its parse config
 * declares no parameters.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class HideInitiativeBarAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public HideInitiativeBarAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute( AbilityContext context )
		{
			// Both flags are fixed, so every run behaves alike.
			MonoSingleton<PowerBarsVisibility>.Instance.HideHud(false, true);
		}

		public static ParseConfig GetParseConfig()
		{
			// GetCurrentMethod().DeclaringType resolves to this class at run time, the same type
			// typeof would give.
			return new ParseConfig
			{
				type = MethodBase.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
			};
		}
	}
}
