/*
 * Chooses up to three hexes near a filtered set of target units, then runs a list of child actions
 * once for each chosen hex. Execute first builds a mask of free hexes within MaxDistance of any
 * target. It then makes three picks in a fixed order: a hex in the main hexa's row as close to it
 * as possible, the hex with the highest normalized threat, and a hex around the targets that
 * scores highest on distance from the main hexa. Each successful pick zeroes hexes in the shared
 * mask so later picks avoid it. A failed pick adds nothing and shows a message on the active
 * unit's view instead.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Object = System.Object;
using Elrizo.Legends.Utils;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game;
using UnityEngine;
using System.Linq;
using System.Reflection;
using Debug = UnityEngine.Debug;

namespace Elrizo.Legends.Content.Abilities
{
	/** TargetType: PointAoE
	{
		"Name": "MBFHarbingerCrystalSummonTargets",
        "Type": "Elrizo.Legends.Content.Abilities.MBFHarbingerCrystalSummonTargets",
		"Parameters":
		{
			"Source": 
			{
		 	    "Type": "GENERIC_EXPRESSION",
                "DefaultValue": "%SOURCE"
			},
			"Ability": 
			{
		 	    "Type": "GENERIC_EXPRESSION",
                "DefaultValue": "%ABILITY"
			},
		 	"HeroFilter":
		 	{
                "Type": "GENERIC_OBJECT_EXPRESSION",
				"ExtraParams": [ "UnitTargetHelper" ]
		 	},
			"MainHexa": 
			{
		 	    "Type": "GENERIC_EXPRESSION"
			},
			"MainHexaPrioDistance": 
			{
		 	    "Type": "GENERIC_EXPRESSION"
			},
			"MaxDistance": 
			{
		 	    "Type": "GENERIC_EXPRESSION"
			},
			"Actions": 
			{
		 	    "Type": "ACTION_LIST_EXPRESSION"
			},
			"IteratorName": 
			{
		 	    "Type": "GENERIC_EXPRESSION"
			},
			"IteratorIndexName": 
			{
		 	    "Type": "GENERIC_EXPRESSION",
				"Optional": true
			},
			"IteratorCountName": 
			{
		 	    "Type": "GENERIC_EXPRESSION",
				"Optional": true
			}
		}
	}*/
	public class MBFHarbingerCrystalSummonTargets : AbilityAction
	{
		/// <summary>
		/// Parsed parameter expressions keyed by the names declared in GetParseConfig, evaluated
		/// again on every Execute call against the context passed in.
		/// </summary>
		private IDictionary<string, IExpression> attributes;
		
		public MBFHarbingerCrystalSummonTargets(IDictionary<string, IExpression> attributes)            
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			Unit source = (Unit) attributes["Source"].GetObject(context);
			var iteratorName = (string) attributes.GetObject("IteratorName", context, null);
			var indexName = (string) attributes.GetObject("IteratorIndexName", context, null);
			var countName = (string) attributes.GetObject("IteratorCountName", context, null);
			var actions = (List<AbilityAction>) attributes.GetObject("Actions", context, null);
            
			// Both distances are rounded to the nearest int, with 0 given as the fallback.
			int maxDistance = Mathf.RoundToInt(attributes.GetFloat("MaxDistance", context, 0));
			int mainHexaPrioDistance = Mathf.RoundToInt(attributes.GetFloat("MainHexaPrioDistance", context, 0));
			HexGridItem<GameHexGridItemData> mainHexa = (HexGridItem<GameHexGridItemData>) attributes.GetObject("MainHexa", context, null);
			

			List<HexGridItem<GameHexGridItemData>> selectedHexas = new List<HexGridItem<GameHexGridItemData>>();
            
			var unitTarget = (UnitTargetHelper) attributes["HeroFilter"].GetObject(context);
			var targets = unitTarget.Execute(context).Filter(Stage.instance.units);

			var allUnitsFreeTargets = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"];
			// Working on a clone leaves the FreeHexas map held by InfluenceMapManager unwritten by
			// the steps below.
			var freeHexasInfluenceMap = allUnitsFreeTargets.Clone();
			// All occupied influence map
			var occupiedInfluenceMap = InfluenceMapLogic.Create();
			// The map is zeroed and then set to 1 within maxDistance of each target. After the
			// multiply, only free hexes in range of some target stay nonzero, and this mask gates
			// all three picks.
			occupiedInfluenceMap.Set(0);
			
			foreach (var unit  in targets)
			{
				InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem,
					occupiedInfluenceMap, 1, maxDistance);
			}

			freeHexasInfluenceMap.Multiply(occupiedInfluenceMap, 1);

			
			// Main pick
			{
				// Only free hexes in mainHexa's row are considered. The loop widens
				// mainHexaPrioDistance by one per pass until some of them fall within it. For
				// example, starting at 0 with the nearest free row hex 2 away, the passes at 0 and
				// 1 pick nothing, and the pass at 2 draws at random among the free row hexes
				// within 2.
				var possiblesFreeHexes = Stage.instance.board.HexGrid.GetHexRow(mainHexa).Where(item => freeHexasInfluenceMap.values[item.index] > 0).ToList();
				HexGridItem<GameHexGridItemData> chosenCloseHexa = null;
				
				while (possiblesFreeHexes.Count > 0 && chosenCloseHexa == null)
				{
					var candidates = possiblesFreeHexes.Where(item =>
							HexCoord.Distance(mainHexa.coord, item.coord) <= mainHexaPrioDistance)
						.ToList();

					chosenCloseHexa = candidates.Random();
					
					// On a null pick the distance grows for the next pass and this pass's
					// candidates leave the pool. The pool is never empty on entry, so the widening
					// eventually reaches a free hex.
					if (chosenCloseHexa == null)
					{
						mainHexaPrioDistance++;
						// Clean up irrelevant
						foreach (var hexGridItem in candidates)
						{
							possiblesFreeHexes.RemoveAsBag(hexGridItem);
						}
					}
				}

				// A successful main pick clears the hexes within 1 of it and zeroes every free hex
				// in the row, so neither later pick can land in this row.
				if (chosenCloseHexa != null)
				{
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, chosenCloseHexa,
						freeHexasInfluenceMap, 0, 1);

					selectedHexas.Add(chosenCloseHexa);

					possiblesFreeHexes.ForEach(item => freeHexasInfluenceMap.values[item.index] = 0);


				}
				else
				{
					InfluenceMapLogic.Create();

					
					// Nothing is added for this pick, but the threat and crystal picks still run.
					Stage.instance.initiative.ActiveUnit.unitView.RaiseMessage("FailedMainCrystal", Color.black );
				}
			}


			// threat
			{
				var threatInfluenceMap = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["Threat"].Clone();

				// The threat map is cloned and normalized, then masked so only free, in-range
				// hexes keep a threat value.
				threatInfluenceMap = threatInfluenceMap.Normalize();
				// Mask the free Hexas influence map
				threatInfluenceMap.Multiply(freeHexasInfluenceMap, 1);

				// Get Max value, and the list 
				var maxThreat = threatInfluenceMap.values.Max();
				var candidates = new List<int>();
				// Every hex approximately equal to the maximum is a candidate, and one is drawn at
				// random, so ties break randomly.
				threatInfluenceMap.Filter(candidates, (i,f) => Mathf.Approximately(f, maxThreat));
				
				var candidateIndex = candidates.Random();
				var threatHexa = Stage.instance.board.HexGrid.mapData[candidateIndex];

				// The test reads the free mask rather than the threat value. When every masked
				// threat is 0, a free hex with no threat can still be accepted, while a draw
				// landing on a masked-out hex fails this pick.
				if (!Mathf.Approximately(freeHexasInfluenceMap.values[threatHexa.index], 0))
				{
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, threatHexa,
						freeHexasInfluenceMap, 0, 1);

					selectedHexas.Add(threatHexa);

					// The threat hex's whole row is zeroed, as with the main pick, so the last
					// pick lies on another row.
					Stage.instance.board.HexGrid.GetHexRow(threatHexa).ForEach(item => freeHexasInfluenceMap.values[item.index] = 0);
				}
				else
				{
					InfluenceMapLogic.Create().values[threatHexa.index] = 1;
					Stage.instance.initiative.ActiveUnit.unitView.RaiseMessage("InfluenceCrystalFailed", Color.black );
				}
			}


			// Pick a free hexa next to the targets, weighted by their distance to the main hexa
			{
				var candidatesCrystalInfluenceMap = InfluenceMapLogic.Create();
				candidatesCrystalInfluenceMap.Set(0);
				// unitsInfluenceMap starts at 1 and is zeroed within 1 of each target. The product
				// below therefore drops any hex adjacent to a target.
				var unitsInfluenceMap = InfluenceMapLogic.Create();
				unitsInfluenceMap.Set(1);

				// Targets are visited nearest to mainHexa first, and each call writes hexDistance
				// around its unit, so where areas overlap the farther target's distance remains.
				// For example, with targets 2 and 5 away from mainHexa, hexes around the 5-away
				// target score 5 and win the maximum.
				foreach (var unit in targets.OrderBy(unit => HexCoord.Distance(mainHexa.coord, unit.HexGridItem.coord)))
				{
					var hexDistance = HexCoord.Distance(mainHexa.coord, unit.HexGridItem.coord);
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem,
						unitsInfluenceMap, 0, 1);
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem,
						candidatesCrystalInfluenceMap, hexDistance, 2, 1);
				}

				candidatesCrystalInfluenceMap.Multiply(unitsInfluenceMap, 1f);
				candidatesCrystalInfluenceMap.Multiply(freeHexasInfluenceMap, 1f);
						
				var maxThreat = candidatesCrystalInfluenceMap.values.Max();
				var candidates = new List<int>();
				candidatesCrystalInfluenceMap.Filter(candidates, (i,f) => Mathf.Approximately(f, maxThreat));
						
				var candidateIndex = candidates.Random();
				var crystalHexa = Stage.instance.board.HexGrid.mapData[candidateIndex];

				// A score of 0 means no free, non-adjacent hex near any target survived both
				// masks, so the pick fails with a message instead of adding a hex.
				if (!Mathf.Approximately(candidatesCrystalInfluenceMap.values[crystalHexa.index], 0))
				{
					selectedHexas.Add(crystalHexa);
				}
				else
				{
					InfluenceMapLogic.Create().values[crystalHexa.index] = 1;
						Stage.instance.initiative.ActiveUnit.unitView.RaiseMessage("FailedCloseToUnitCrysttal", Color.black);
				}
			}

			// Each child context binds the hex under iteratorName, plus the optional index and
			// total count, and is read-only with the caller's context as Parent. The actions run
			// in pick order: main, then threat, then crystal, skipping any pick that failed.
			for (int i = 0; i < selectedHexas.Count; i++)
			{
				HexGridItem<GameHexGridItemData> hexa = selectedHexas[i];
				AbilityContext actionContext = new AbilityContext();
				actionContext.SetObject(iteratorName, hexa);
				if (indexName != null)
				{
					actionContext.SetInt(indexName, i);
				}

				if (countName != null)
				{
					actionContext.SetInt(countName, selectedHexas.Count);
				}

				actionContext.ReadOnly = true;
				actionContext.Parent = context;
				
				foreach (var action in actions)
				{
					action.Execute(actionContext);
				}
			}
		}

		/// <summary>
		/// Declares the same parameters as the block comment above, with the type found through
		/// reflection and returnExpression set to false.
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig()
			{
				type = MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{
						"Source", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION",
							defaultValue = "%SOURCE"
						}
					},
					{
						"Ability", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION",
							defaultValue = "%ABILITY"
						}
					},
					{
						"HeroFilter", new ParseConfig()
						{
							kind = "GENERIC_OBJECT_EXPRESSION",
							extraParams = new List<object>() {"UnitTargetHelper"}
						}
					},
					{
						"Actions", new ParseConfig()
						{
							kind = "ACTION_LIST_EXPRESSION"
						}
					},
					{
						"MainHexa", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION"
						}
					},
					{
						"MainHexaPrioDistance", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION"
						}
					},
					{
						"MaxDistance", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION"
						}
					},
					{
						"IteratorName", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION"
						}
					},
					{
						"IteratorIndexName", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION", optional = true
						}
					},
					{
						"IteratorCountName", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION", optional = true
						}
					}
				}
			};
		}
	}
}
