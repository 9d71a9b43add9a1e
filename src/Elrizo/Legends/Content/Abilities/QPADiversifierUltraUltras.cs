/*
 * Picks up to a set number of spaced-apart hexes near units matched by a filter, then runs a list
 * of child actions once for each picked hex. Execute seeds a score map around each matched unit
 * and masks it by a clone of the shared "FreeHexas" influence map. It then repeatedly takes a
 * random positive cell and zeroes a wider area around it, so later picks land apart. The picked
 * hexes go to the actions in pick order, each through a fresh read-only child context whose parent
 * is the caller's context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Content.Abilities
{
    public class QPADiversifierUltraUltras : AbilityAction
	{
		IDictionary<string, IExpression> attributes;

		public QPADiversifierUltraUltras(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			var source = (Model.Game.Units.Unit)attributes["Source"].GetObject(context);

			var iteratorName = (string)attributes.GetObject("IteratorName", context);
			var iteratorIndexName = (string)attributes.GetObject("IteratorIndexName", context);
			var iteratorCountName = (string)attributes.GetObject("IteratorCountName", context);

			var actions = (List<AbilityAction>)attributes.GetObject("Actions", context);

			// Rounded to a whole count, with 3 passed as the fallback value, so 2.7 gives 3; a
			// negative result throws before any map work.
			var explosiveTributes = Mathf.RoundToInt(attributes.GetFloat("ExplosiveProps", context, 3));

			if (explosiveTributes < 0)
			{
				throw new Exception("Tributes cant be less than 0");
			}

			List<HexGridItem<GameHexGridItemData>> hexesToDamage = new List<HexGridItem<GameHexGridItemData>>();

			var influenceMap = MonoSingleton<InfluenceMapManager>.Instance.influenceMaps["FreeHexas"].Clone();
            var explosiveTargets = ((UnitTargetHelper)attributes["UnitFilter"].GetObject(context)).Execute(context).Filter(Model.Game.Stage.instance.units);

            var enemyInfluenceMap = InfluenceMapLogic.Create();

            foreach (var explosiveTarget in explosiveTargets)
			{
				// Seeds influence around each matched unit's hex; only cells seeded here can score
				// above 0 after masking.
				InfluenceMapLogic.SetConstantInfluenceAroundHex(
                   Model.Game.Stage.instance.board.HexGrid, 
                   explosiveTarget.HexGridItem, 
                   enemyInfluenceMap,
					1,
					1,
					0);
            }

			enemyInfluenceMap.Multiply(influenceMap);

            var isolatedTargets = new List<int>();

			// Ends after explosiveTributes picks, or earlier once no cell scores above 0; with a
			// count of 0 nothing is picked and the actions never run. Example: a count of 3 when
			// positive cells remain for only two picks yields two hexes, then the empty filter
			// result breaks the loop.
			while(hexesToDamage.Count < explosiveTributes)
			{
				enemyInfluenceMap.Filter(isolatedTargets, (i, f) => {return f > 0;});
				if (isolatedTargets.Count == 0)
				{
					break;
				}
				var randomChosenFree = Model.Game.Stage.instance.board.HexGrid.mapData[isolatedTargets.Random()];

				hexesToDamage.Add(randomChosenFree);

				// Writes 0 with a second argument of 2 instead of the seeding's 1, so cells around
				// the pick fail the f > 0 test on later passes.
				InfluenceMapLogic.SetConstantInfluenceAroundHex(
                Model.Game.Stage.instance.board.HexGrid,
                randomChosenFree,
                enemyInfluenceMap,
				0,
				2,
				0);

				isolatedTargets.Clear();
			}

			for (int i = 0; i < hexesToDamage.Count; i++)
			{
				var patternHex = hexesToDamage[i];
				// Each hex gets its own context: the hex goes under IteratorName, and the
				// zero-based index and pick count are added only when those optional names are not
				// null; ReadOnly and Parent are set before any action runs.
				var newContext = new AbilityContext();
				newContext.SetObject(iteratorName, patternHex);
				if (iteratorIndexName != null)
				{
					newContext.SetInt(iteratorIndexName, i);
				}
				if (iteratorCountName != null)
				{
					newContext.SetInt(iteratorCountName, hexesToDamage.Count);
				}
				newContext.ReadOnly = true;
				newContext.Parent = context;
				foreach (var action in actions)
				{
					action.Execute(newContext);
				}
			}
		}

		/// <summary>
		/// Declares the attributes Execute reads, with their expression kinds and defaults;
		/// IteratorIndexName and IteratorCountName are optional, which is why Execute null-checks
		/// them.
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig()
			{
				type = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{ "Source", new ParseConfig() {
						kind = "GENERIC_EXPRESSION",
						defaultValue = "%SOURCE"
					}},
					{ "Ability", new ParseConfig() {
						kind = "GENERIC_EXPRESSION",
						defaultValue = "%ABILITY"
					}},
					{ "UnitFilter", new ParseConfig() {
						kind = "GENERIC_OBJECT_EXPRESSION",
						extraParams = new List<object>()
						{
							"UnitTargetHelper",
						}
					}},
					{ "Actions", new ParseConfig() {
						kind = "ACTION_LIST_EXPRESSION",
					}},
					{ "IteratorName", new ParseConfig() {
						kind = "GENERIC_EXPRESSION",
					}},
					{ "IteratorIndexName", new ParseConfig() {
						kind = "GENERIC_EXPRESSION",
						optional = true
					}},
					{ "IteratorCountName", new ParseConfig() {
						kind = "GENERIC_EXPRESSION",
						optional = true
					}},
					{ "ExplosiveProps", new ParseConfig() {
						kind = "GENERIC_EXPRESSION"
					}}
				}
			};
		}
	}
}
