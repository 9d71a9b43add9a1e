/*
 * Picks a set of hexes spread around a filtered group of units, then runs a list of child actions
 * once for each picked hex. Execute evaluates its parameter expressions against the ability
 * context and takes a copy of the FreeHexas influence map. Each pick is drawn at random from an
 * influence map masked by that copy, and the area around the pick is then zeroed in the copy so
 * later picks land apart. GetParseConfig describes the same parameters to the parser that builds
 * the attributes dictionary.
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

namespace Elrizo.Legends.Content.Abilities
{
	/** TargetType: PointAoE
	{
		"Name": "KrumSelectTargets",
        "Type": "Elrizo.Legends.Content.Abilities.KrumSelectTargets",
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
		 	"UnitFilter":
		 	{
                "Type": "GENERIC_OBJECT_EXPRESSION",
				"ExtraParams": [ "UnitTargetHelper" ]
		 	},
			"Rays": {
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
	public class KrumSelectTargets : AbilityAction
	{
		/// <summary>
		/// Parsed parameter expressions keyed by the names declared in GetParseConfig, evaluated
		/// again on every Execute call against the context passed in.
		/// </summary>
		private IDictionary<string, IExpression> attributes;
		
		public KrumSelectTargets(IDictionary<string, IExpression> attributes)            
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
            
			// Rays is rounded to the nearest int and GetFloat is given 3 as its fallback. A value
			// of 0 passes the check below and the seed hex is still added, so the result holds at
			// least one hex.
			var numRays = Mathf.RoundToInt(attributes.GetFloat("Rays", context, 3));
			if (numRays < 0)
			{
				throw new Exception("Rays cant be less than 0");
			}

			List<HexGridItem<GameHexGridItemData>> selectedHexas = new List<HexGridItem<GameHexGridItemData>>();
            
			var unitTarget = (UnitTargetHelper) attributes["UnitFilter"].GetObject(context);
    
			// Free hexas
			var freeTargets = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();
			var units = unitTarget.Execute(context).Filter(Stage.instance.units);
			foreach (var unit in units)
			{
				// Zeroing the units' own hexes in the clone keeps any later pick off a unit
				// without writing to the map held by InfluenceMapManager.
				freeTargets.values[unit.HexGridItem.index] = 0;
			}
	
			// The first pick is the hex of one randomly chosen unit. Every hex within 2 of it is
			// then zeroed in freeTargets, so no later pick lands next to it.
			var seedUnit = units.Random();
			selectedHexas.Add(seedUnit.HexGridItem);
	
			InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, seedUnit.HexGridItem,
				freeTargets, 0, 2);

			// With Rays at 0 or 1, only the seed hex is returned.
			if (numRays > 1)
			{
				// All occupied influence map
				var occupiedInfluenceMap = InfluenceMapLogic.Create();
			
				foreach (var unit  in units)
				{
					// Hexes within 1 of any unit are set to 1, and masking with freeTargets keeps
					// only those still free, so the second pick sits beside some unit but away
					// from the seed.
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem,
						occupiedInfluenceMap, 1, 1);
				}

				occupiedInfluenceMap.Multiply(freeTargets, 1);

				// Lets chose away from occupied
				var candidates = new List<int>();
				occupiedInfluenceMap.Filter(candidates, (i, f) => f > 0);

				// If no such hex exists, this step is skipped and the loop fills the remaining
				// picks. After a pick, the hexes within 1 of every unit are also zeroed, which
				// pushes all later picks off unit-adjacent hexes.
				if (candidates.Count > 0)
				{
					var candidate = candidates.Random();
					HexGridItem<GameHexGridItemData> selected =
						Stage.instance.board.HexGrid.mapData[candidate];
					selectedHexas.Add(selected);
				
					// Clear out some area
					InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, selected,
							freeTargets, 0, 2);
					foreach (var unit  in units)
					{
						InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem,
							freeTargets, 0, 1);
					}
				}

				// Keep expanding around the units until enough hexas are selected
				while (selectedHexas.Count < numRays)
				{
					// The map is rebuilt from zero on every pass because freeTargets shrinks after
					// each pick. Multiplying it by freeTargets keeps only hexes that have not been
					// cleared.
					var expandInflationMap = InfluenceMapLogic.Create(); // Zeroes
					// Circle radius rounded to int
					foreach (var unit  in units)
					{
						InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem,
							expandInflationMap, 1, 3, 2);
					}
			
					expandInflationMap.Multiply(freeTargets, 1);

					candidates.Clear();
					// Lets chose away from occupied
					expandInflationMap.Filter(candidates, (i, f) => f > 0);
		
					// Running out of candidates ends the loop early. For example, with Rays 5 and
					// room for only two more picks, the list ends with four hexes.
					if (candidates.Count == 0)
					{
						break;
					}

					var candidate = candidates.Random();
					HexGridItem<GameHexGridItemData> selected =
						Stage.instance.board.HexGrid.mapData[candidate];
				
					selectedHexas.Add(selected);

					// The last pick does not need its area cleared, because the loop stops once
					// the count reaches numRays.
					if (selectedHexas.Count < numRays)
					{
						// Clear out some area
						InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, selected,
							freeTargets, 0, 2);
					}
				}
			}


			// Each child context binds the hex under iteratorName, plus the optional index and
			// total count. The context is read-only and chains to the caller's context through
			// Parent, and the actions run in selection order, seed first.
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
		/// reflection and returnExpression set to false. No default is given for Rays here.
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
						"UnitFilter", new ParseConfig()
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
					},
					{
						"Rays", new ParseConfig()
						{
							kind = "GENERIC_EXPRESSION"
						}
					}
				}
			};
		}
	}
}
