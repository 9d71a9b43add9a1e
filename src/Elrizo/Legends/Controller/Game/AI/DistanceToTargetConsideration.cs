/*
 * Scores the hex-grid distance between the acting unit and the candidate's target. The target is a
 * unit, or a board point when there is none. The distance is rescaled by Util.GeneralLerp between
 * MinRange and MaxRange. DistanceDebugConsideration, declared here, is also used by the camera,
 * free-hex and path considerations.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class DistanceToTargetConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public DistanceToTargetConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			var owner = actionCandidate.activityInterface.Owner;
			// With no unit target, the candidate's targetPosition is used and converted to a board
			// hex.
			var targetPosition = actionCandidate.target != null ? (Vector3) actionCandidate.target.position : actionCandidate.targetPosition;
			// The position is cast to Point so Stage's board can look up the hex containing it.
			var targetHex = Stage.instance.board.PointToHexItem((Point) targetPosition);

			var maxRange = attributes["MaxRange"].GetFloat(context);
			var minRange = attributes["MinRange"].GetFloat(context);
			// Distance is counted in hex steps between grid coordinates, not in world units.
			var distance = HexCoord.Distance(owner.HexGridItem.coord, targetHex.coord);
			var relativeDistance = Util.GeneralLerp(minRange, maxRange, 0, 1, distance);
			
			considerationDebug.extraDebug = new DistanceDebugConsideration
			{
				minRange = minRange,
				maxRange = maxRange,
				distance = distance,
				relativeDistance = relativeDistance
			};
			
			return relativeDistance;
		}

		/// <summary>
		/// Shared debug payload. Other considerations put their own measure into the distance
		/// field, such as a free-hex count or a path length.
		/// </summary>
		public class DistanceDebugConsideration
		{
			public float maxRange;
			public float distance;
			public float relativeDistance;
			public float minRange;
		}
		
		/// <summary>
		/// MinRange defaults to "0"; MaxRange is required.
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
