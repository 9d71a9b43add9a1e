/*
 * Asks the global MetagameManager's ArenaManager whether the diversifier named by the single
 * string parameter is active. The answer is returned as a number.
 */
using System;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionIsDiversifierActive : IExpression
	{
		IExpression[] expressions;
		public FunctionIsDiversifierActive(IExpression[] parameters)
		{
			if (parameters.Length !=1)
			{
				throw new Exception("IsDiversifierActive Function needs 1 parameter");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			// The cast truncates toward zero instead of rounding.
			return (int)GetFloat(context);
		}

		public float GetFloat(IAbilityContext context)
		{
			string diversifier = (string)expressions[0].GetObject(context);
			// Requires MetagameManager.instance to be set. The context is used only to evaluate
			// the parameter.
			return Util.BoolToFloat(MetagameManager.instance.ArenaManager.IsDiversifierActive(diversifier));
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return $"isNull {Util.FloatToBool(GetFloat(context))}";
		}
	}
}
