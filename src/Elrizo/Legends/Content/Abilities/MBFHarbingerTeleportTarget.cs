/*
 * Chooses one hex near the units picked by HeroFilter and runs the child Actions with that hex
 * stored under TargetHexaName. Execute scores hexes by how far those units stand from MainHexa and
 * drops any hex next to a unit or not free. It then picks randomly among the top scores. If no hex
 * scores above zero, no action runs.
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
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Content.Abilities
{
	public class MBFHarbingerTeleportTarget : AbilityAction
	{
		IDictionary<string, IExpression> attributes;

		public MBFHarbingerTeleportTarget(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			var source = (Unit)attributes["Source"].GetObject(context);
			var targetHexaName = (string)attributes.GetObject("TargetHexaName", context);
			var actions = (List<AbilityAction>)attributes.GetObject("Actions", context);
			var mainHexa = (HexGridItem<GameHexGridItemData>)attributes.GetObject("MainHexa", context);
			HexGridItem<GameHexGridItemData> chosenHex = null;
			var filter = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context);
			var freeHexs = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();
			var filters = filter.Filter(Stage.instance.units);

			{
				var combinedAffectedInfluences = InfluenceMapLogic.Create();
				combinedAffectedInfluences.Set(0);
				var noUnitHexas = InfluenceMapLogic.Create();
				noUnitHexas.Set(1);
				// Units are visited nearest first. Around each one, noUnitHexas receives 0 and
				// combinedAffectedInfluences receives that unit's distance from mainHexa, so hexes
				// around farther units score higher.
				foreach(var unit in filters.OrderBy(unit => HexCoord.Distance(mainHexa.coord, unit.HexGridItem.coord)))
				{
					var distance = HexCoord.Distance(mainHexa.coord, unit.HexGridItem.coord);
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem, noUnitHexas, 0, 1);
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem, combinedAffectedInfluences, distance, 2, 1);
				}
				// Both masks zero out hexes. For example, a free hex scored 3 keeps 3, but the
				// same hex bordering a unit drops to 0.
				combinedAffectedInfluences.Multiply(noUnitHexas);
				combinedAffectedInfluences.Multiply(freeHexs);
				var max = combinedAffectedInfluences.values.Max();
				// Returning here skips every child action and keeps chosenHex non-null below.
				if (max <= 0f)
					return;
				var indexes = new List<int>();
				// Collects every index tied with the maximum within float tolerance. One of them
				// is drawn at random, and that index addresses mapData directly.
				combinedAffectedInfluences.Filter(indexes, (i, f) => Mathf.Approximately(f, max));

				var chosen = indexes.Random();

				chosenHex = Stage.instance.board.HexGrid.mapData[chosen];
			}

			// Child actions get a fresh read-only context holding the chosen hex, with Parent
			// linking back to the caller's context.
			var newContext = new AbilityContext();
			newContext.SetObject(targetHexaName, chosenHex);

			newContext.ReadOnly = true;
			newContext.Parent = context;

			foreach(var action in actions)
				action.Execute(newContext);
		}

		/// <summary>
		/// HeroFilter must yield a UnitTargetHelper, and Source defaults to %SOURCE.
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig()
			{
				type = MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>() {
					{"Source", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "%SOURCE" } },
					{"Ability", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY" } },
					{"HeroFilter", new ParseConfig() { kind = "GENERIC_OBJECT_EXPRESSION", extraParams = new List<object>() {"UnitTargetHelper"} } },
					{"Actions", new ParseConfig() { kind = "ACTION_LIST_EXPRESSION" } },
					{"MainHexa", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
					{"TargetHexaName", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
				}
			};

		}
	}
}
