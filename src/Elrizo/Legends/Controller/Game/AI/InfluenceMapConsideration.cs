/*
 * Reads an influence map value at the hex the candidate concerns and rescales it by
 * Util.GeneralLerp between Min and Max. The map is looked up by the MapId string in
 * InfluenceMapManager. The hex comes from the end of the candidate's path, the target unit's hex,
 * or the hex at targetPosition, in that order. Map id, a clone of the map, the bounds and the raw
 * value are kept for debugging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class InfluenceMapConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public InfluenceMapConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			var min = attributes["Min"].GetFloat(context);
			var max = attributes["Max"].GetFloat(context);
			var influenceMapId = (string) attributes["MapId"].GetObject(context);
			
			// A planned path takes precedence, so movement candidates are scored where they would
			// end up.
			HexGridItem<GameHexGridItemData> targetHex = null;
			if (actionCandidate.pathNew != null)
			{
				targetHex = actionCandidate.pathNew.steps.Last().node;
			}
			else if (actionCandidate.target != null)
			{
				targetHex = actionCandidate.target.HexGridItem;
			}
			else
			{
				targetHex = Stage.instance.board.PointToHexItem((Point) actionCandidate.targetPosition);
			}
			
			// The manager's collection is cast to an IDictionary to use GetValueOrDefault, which
			// yields null for an unknown id.
			var influenceMap = ((IDictionary<string, InfluenceMap>) InfluenceMapManager.Instance.influenceMaps).GetValueOrDefault(influenceMapId);
			if (influenceMap == null)
			{
				// An unknown MapId throws instead of scoring, so a misconfigured map id stops the
				// evaluation.
				throw new Exception("Could not load InfluenceMap: " + influenceMapId);
			}
			
			// Map values are indexed by the hex's index on the board.
			float raw = influenceMap.values[targetHex.index];

			float result = Util.GeneralLerp(min, max, 0, 1, raw);
			
			considerationDebug.extraDebug = new InfluenceMapDebugConsideration
			{
				id = influenceMapId,
				influenceMap = influenceMap.Clone(),
				min = min,
				max = max,
				raw = raw
			};

			return result;
		}

		/// <summary>
		/// Min defaults to "0"; Max and MapId are required, and MapId must evaluate to a string.
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Min", new ParseConfig{kind = "GENERIC_EXPRESSION", defaultValue = "0"}},
					{"Max", new ParseConfig{kind = "GENERIC_EXPRESSION"}},
					{"MapId", new ParseConfig{kind = "GENERIC_EXPRESSION"}}
				}
			};
		}
	}
}
