/*
 * Gives a uniformly random score so otherwise equal candidates can be told apart.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class RandomConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public RandomConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			// Random.Range with float bounds can return anything from 0 to 1 inclusive. No extra
			// debug details are set.
			return UnityEngine.Random.Range(0f, 1f);
		}
		
		/// <summary>
		/// Takes no parameters.
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
			};
		}
	}
}
