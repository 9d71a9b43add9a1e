/*
 * Scores the length of the candidate's planned path, counted in steps, rescaled by
 * Util.GeneralLerp between MinRange and MaxRange. With IncludeUnreachable set, the path's
 * remainder also counts toward the length. The inputs are logged with the distance debug class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class PathDistanceConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public PathDistanceConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			var minRange = attributes["MinRange"].GetFloat(context);
			var maxRange = attributes["MaxRange"].GetFloat(context);
			var includeUnreachable = attributes["IncludeUnreachable"].GetFloat(context).FloatToBool();
			// pathNew is read without a null check, so this only suits candidates that carry a
			// path.
			var pathLength = actionCandidate.pathNew.steps.Count;
			if (includeUnreachable)
			{
				// Example: 3 reachable steps plus 2 in the remainder give a length of 5 when
				// IncludeUnreachable is set, and 3 when it is not.
				pathLength += actionCandidate.pathNew.remainder.Count();
			}

			var relativeDistance = Util.GeneralLerp(minRange, maxRange, 0, 1, pathLength);
			considerationDebug.extraDebug = new DistanceToTargetConsideration.DistanceDebugConsideration
			{
				minRange = minRange,
				maxRange = maxRange,
				distance = pathLength,
				relativeDistance = relativeDistance
			};
			
			return relativeDistance;
		}
		
		/// <summary>
		/// MinRange and IncludeUnreachable default to "0"; MaxRange is required.
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"MinRange", new ParseConfig{kind = "GENERIC_EXPRESSION", defaultValue = "0"}},
					{"MaxRange", new ParseConfig{kind = "GENERIC_EXPRESSION"}},
					{"IncludeUnreachable", new ParseConfig{kind = "GENERIC_EXPRESSION", defaultValue = "0"}}
				}
			};
		}
	}
}
