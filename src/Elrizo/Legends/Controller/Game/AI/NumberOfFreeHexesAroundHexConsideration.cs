/*
 * Counts the neighbours of a hex that are active, free of obstacles and passable, then rescales
 * the count with Util.GeneralLerp between Min and Max. The hex is the owner's, the target unit's,
 * or the one at targetPosition. The count is logged in the distance debug record's distance field.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.Model.Game;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class NumberOfFreeHexesAroundHexConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public NumberOfFreeHexesAroundHexConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			
			HexGridItem<GameHexGridItemData> origin;
			// When Owner is set, the owner's hex is used even if the candidate has a target.
			var unitAsOrigin = attributes["Owner"].GetFloat(context).FloatToBool();
			if (unitAsOrigin)
			{ 
				origin = actionCandidate.activityInterface.Owner.HexGridItem;
			}
			else if (actionCandidate.target != null)
			{
				origin = actionCandidate.target.HexGridItem;
			}
			else
			{
				origin = Stage.instance.board.PointToHexItem((Point) actionCandidate.targetPosition);
			}

			// A neighbour counts only when all three conditions hold, so an active hex with an
			// obstacle is excluded.
			var freeHexCount = origin.neighbours.Where(hex => hex.isActive && !hex.data.hasObstacle && hex.data.isPassable).Count();

			// Bounds are read as integers, unlike the float ranges in the distance considerations.
			var max = attributes["Max"].GetInt(context);
			var min = attributes["Min"].GetInt(context);
			var relativeDistance = Util.GeneralLerp(min, max, 0, 1, freeHexCount);
			// The distance debug class is reused: minRange and maxRange hold the bounds, distance
			// holds the free-hex count.
			considerationDebug.extraDebug = new DistanceToTargetConsideration.DistanceDebugConsideration
			{
				minRange = min,
				maxRange = max,
				distance = freeHexCount,
				relativeDistance = relativeDistance
			};
			
			return relativeDistance;
		}

		/// <summary>
		/// Max is required; Min and Owner default to "0".
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(NumberOfFreeHexesAroundHexConsideration),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Max", new ParseConfig{kind = "GENERIC_EXPRESSION"}},
					{"Min", new ParseConfig{kind = "GENERIC_EXPRESSION", defaultValue = "0"}},
					{"Owner", new ParseConfig{kind = "GENERIC_EXPRESSION", defaultValue = "0"}}
				}
			};
		}
	}
}
