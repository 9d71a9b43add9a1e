/*
 * Picks up to three summon hexes, each by a different rule, and runs the child Actions once per
 * picked hex. freeHexs is shared by all three picks and must be narrowed in order. First it is
 * limited to hexes within MaxDistance of a filtered hero. After the first two picks, the area
 * around each pick is set to 0 so later picks avoid it. A pick that fails raises a message on the
 * active unit's view and is left out, so the loop may run for zero to three hexes.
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
	public class MBFUlgukHaiSummonTargets : AbilityAction
	{
		IDictionary<string, IExpression> attributes;

		public MBFUlgukHaiSummonTargets(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			var source = (Unit)attributes["Source"].GetObject(context);
			var iteratorName = (string)attributes.GetObject("IteratorName", context);
			var iteratorIndexName = (string)attributes.GetObject("IteratorIndexName", context);
			var iteratorCountName = (string)attributes.GetObject("IteratorCountName", context);
			var actions = (List<AbilityAction>)attributes.GetObject("Actions", context);
			// MaxDistance arrives as a float and is rounded, so 2.6 gives a reach of 3.
			var distance = Mathf.RoundToInt(attributes.GetFloat("MaxDistance", context));
			var mainHexa = (HexGridItem<GameHexGridItemData>)attributes.GetObject("MainHexa", context);
			var chosenHexs = new List<HexGridItem<GameHexGridItemData>>();
			var filter = ((UnitTargetHelper)attributes["HeroFilter"].GetObject(context)).Execute(context);
			var freeHexs = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();
			var heroWithNoUnitHexToForceUpdate = InfluenceMapLogic.Create();
			// Starts at 0 everywhere. Each hero then writes 1 out to the rounded distance, so the
			// multiply below keeps only free hexes near some hero.
			heroWithNoUnitHexToForceUpdate.Set(0);


			var heroes = filter.Filter(Stage.instance.units);
			foreach(var hero in heroes)
				InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, hero.HexGridItem, heroWithNoUnitHexToForceUpdate, 1, distance);

			freeHexs.Multiply(heroWithNoUnitHexToForceUpdate);

			
			{
				// Takes active, passable, obstacle-free hexes around mainHexa with range argument
				// 3 and groups them by distance. It keeps groups farther than 1 and picks randomly
				// from the smallest one. For example, with 4 open hexes at distance 2 and 7 at
				// distance 3, it picks from the 4. This pick is not checked against freeHexs.
				var crystaloppositeSideOfHero = Stage.instance.board.HexGrid.
													GetHexsInRangeFlat(mainHexa, 3, item => item.isActive).
													Where(hex => hex.isActive && !hex.data.hasObstacle && hex.data.isPassable).
													GroupBy(item => HexCoord.Distance(item.coord, mainHexa.coord)).
													Where(items => items.Key > 1 && items.Any()).
													OrderBy(items => items.Count()).
													FirstOrDefault()?.Random();
				if(crystaloppositeSideOfHero != null)
				{
					// Zeroes the area around the first pick in freeHexs so the next two picks land
					// elsewhere.
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, crystaloppositeSideOfHero, freeHexs, 0, 1);
					chosenHexs.Add(crystaloppositeSideOfHero);
				}
				else
				{
					InfluenceMapLogic.Create();
					Stage.instance.initiative.ActiveUnit.unitView.RaiseMessage("FailedNextToUlgukCrystal", Color.black);
				}
			}

			{
				// The normalized threat map is masked by freeHexs, and a random hex tied for the
				// top threat is taken. There is no early return, so when every free hex is masked
				// the draw can land on a zero hex.
				var threatZone = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["Threat"].Clone().Normalize();
				threatZone.Multiply(freeHexs);
				var max = threatZone.values.Max();
				var indexes = new List<int>();
				threatZone.Filter(indexes, (i, f) => Mathf.Approximately(f, max));

				var chosen = indexes.Random();
				var chosenHex = Stage.instance.board.HexGrid.mapData[chosen];

				// Checks the drawn hex against freeHexs itself. A zero there means no free hex was
				// available, and the pick is dropped with a message.
				if(!Mathf.Approximately(freeHexs.values[chosenHex.index], 0))
				{
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, chosenHex, freeHexs, 0, 1);
					chosenHexs.Add(chosenHex);
				}
				else
				{
					InfluenceMapLogic.Create().values[chosenHex.index] = 1;
					Stage.instance.initiative.ActiveUnit.unitView.RaiseMessage("InfluenceCrystalFailed", Color.black);
				}
			}


			{
				var combinedAffectedInfluences = InfluenceMapLogic.Create();
				combinedAffectedInfluences.Set(0);
				var noUnitHexas = InfluenceMapLogic.Create();
				noUnitHexas.Set(1);
				// Scores hexes the same way as the hero-distance rule: hexes around farther heroes
				// score higher, and hexes next to any hero are zeroed. freeHexs now also excludes
				// the areas around the earlier picks.
				foreach(var unit in heroes.OrderBy(unit => HexCoord.Distance(mainHexa.coord, unit.HexGridItem.coord)))
				{
					var hexDistance = HexCoord.Distance(mainHexa.coord, unit.HexGridItem.coord);
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem, noUnitHexas, 0, 1);
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem, combinedAffectedInfluences, hexDistance, 2, 1);
				}
				combinedAffectedInfluences.Multiply(noUnitHexas);
				combinedAffectedInfluences.Multiply(freeHexs);
				var max = combinedAffectedInfluences.values.Max();
				var indexes = new List<int>();
				combinedAffectedInfluences.Filter(indexes, (i, f) => Mathf.Approximately(f, max));

				var chosen = indexes.Random();

				var chosenHex = Stage.instance.board.HexGrid.mapData[chosen];

				// A score near 0 means every candidate was masked out, so no third hex is added.
				// Nothing is written to freeHexs because no pick follows.
				if(!Mathf.Approximately(combinedAffectedInfluences.values[chosenHex.index], 0))
				{
					chosenHexs.Add(chosenHex);
				}
				else
				{
					InfluenceMapLogic.Create().values[chosenHex.index] = 1;
					Stage.instance.initiative.ActiveUnit.unitView.RaiseMessage("FailedCloseToUnitCrysttal", Color.black);
				}
			}

			// Each hex gets its own read-only child context holding the hex, plus its index and
			// the total count when those names are given. For example, if only the threat and hero
			// picks succeed, they run with indices 0 and 1 and a count of 2.
			for(int ci = 0; ci < chosenHexs.Count; ci++)
			{
				var chosenHex = chosenHexs[ci];

				var newContext = new AbilityContext();
				newContext.SetObject(iteratorName, chosenHex);
				if(iteratorIndexName != null)
					newContext.SetInt(iteratorIndexName, ci);
				if(iteratorCountName != null)
					newContext.SetInt(iteratorCountName, chosenHexs.Count);

				newContext.ReadOnly = true;
				newContext.Parent = context;

				foreach(var action in actions)
					action.Execute(newContext);
			}
		}

		/// <summary>
		/// IteratorIndexName and IteratorCountName are optional; when they are absent, Execute
		/// skips setting them.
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
					{"MaxDistance", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
					{"IteratorName", new ParseConfig() { kind = "GENERIC_EXPRESSION" } },
					{"IteratorIndexName", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional=true } },
					{"IteratorCountName", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional=true } },
				}
			};

		}
	}
}
