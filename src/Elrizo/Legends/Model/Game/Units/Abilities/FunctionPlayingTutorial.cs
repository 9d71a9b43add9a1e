/*
 * Reports whether the current adventure run is a tutorial, read from
 * MetagameManager.instance.Player.AdventureManager. It takes no parameters and ignores the
 * context.
 */
using System;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionPlayingTutorial : IExpression
	{
		IExpression[] expressions;
		public FunctionPlayingTutorial(IExpression[] parameters)
		{
			// Any parameter is rejected, so the call must be written with an empty argument list.
			if (parameters.Length != 0)
			{
				throw new Exception("PlayingTutorial has zero params)");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext cinematicMapHelpercontext)
		{
			// The cast truncates toward zero instead of rounding.
			return (int)GetFloat(cinematicMapHelpercontext);
		}

		public float GetFloat(IAbilityContext context)
		{
			return Util.BoolToFloat(MetagameManager.instance.Player.AdventureManager.IsCurrentRunTutorial());
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return $"Tutorial = {Util.FloatToBool(GetFloat(context))}";
		}
	}
}
