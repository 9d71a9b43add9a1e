/*
 * Scores how far the candidate's target lies from the camera. The target unit's position is used,
 * or the candidate's targetPosition when there is no unit. The distance is rescaled by
 * Util.GeneralLerp between MinRange and MaxRange, and the inputs are logged using the distance
 * debug class.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class DistanceToCameraConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public DistanceToCameraConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			// A unit target wins over targetPosition; the cast turns the unit's position into a
			// Vector3.
			var targetPosition = actionCandidate.target != null ? (Vector3) actionCandidate.target.position : actionCandidate.targetPosition;
			var cameraPosition = CameraBase.Instance.transform.position; 
			
			var maxRange = attributes["MaxRange"].GetFloat(context);
			var minRange = attributes["MinRange"].GetFloat(context);
			// Vector2.Distance takes Vector2 arguments, so both positions lose their z component
			// before measuring.
			var distance = Vector2.Distance(targetPosition, cameraPosition);
			// Any result outside 0..1 is clamped afterwards by AIConsideration.Eval.
			var relativeDistance = Util.GeneralLerp(minRange, maxRange, 0, 1, distance);
			
			considerationDebug.extraDebug = new DistanceToTargetConsideration.DistanceDebugConsideration
			{
				minRange = minRange,
				maxRange = maxRange,
				distance = distance,
				relativeDistance = relativeDistance
			};
			
			return relativeDistance;
		}
		
		/// <summary>
		/// MinRange defaults to "0"; MaxRange must be provided.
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
					{"MaxRange", new ParseConfig{kind = "GENERIC_EXPRESSION"}}
				}
			};
		}
	}
}
