/*
 * Picks spawn markers for a tentacle ability and then runs an action list once for each picked
 * marker. Markers are first scored by how many filtered units stand within three hexes in the
 * direction the marker faces, using a single line and then three parallel lines. When nothing
 * scores, the marker nearest a hero is taken instead. Any slots still open go to markers farthest
 * from those already picked. Each pick is then handed to the actions through its own read-only
 * child context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Content.Abilities {
	public class WBFOverseerSelectTentacleSpawn : AbilityAction {
		/// <summary>
		/// Parsed expressions keyed by parameter name; Execute evaluates them against the given
		/// context each time, so results can differ between runs.
		/// </summary>
		private IDictionary<string, IExpression> attributes;

		public WBFOverseerSelectTentacleSpawn(IDictionary<string, IExpression> attributes) {
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context) {
			_ = (Unit) attributes["Source"].GetObject(context);

			var iteratorName = (string) attributes.GetObject("IteratorName", context);
			var iteratorIndexName = (string) attributes.GetObject("IteratorIndexName", context);
			var iteratorCountName = (string) attributes.GetObject("IteratorCountName", context);

			var actions = (List<AbilityAction>) attributes.GetObject("Actions", context);
			// The count is rounded to the nearest whole number, so 2.6 gives 3 tentacles.
			var tentacles = Mathf.RoundToInt(attributes.GetFloat("Tentacles", context, 3));

			var filterHero = ((UnitTargetHelper) attributes["HeroFilter"].GetObject(context)).Execute(context);
			var heroes = filterHero.Filter(Stage.instance.units);


			var filterMarker = ((UnitTargetHelper) attributes["TargetMarkerFilter"].GetObject(context)).Execute(context);
			var markers = filterMarker.Filter(Stage.instance.units);
			if (markers.Count == 0) {
				throw new Exception("Need to define massive tentacle spawn markers");
			}
			var selectedMarkers = new List<Unit>();

			// Scores each marker by the filtered units on the three hexes straight ahead of it
			// (west when flipped, east otherwise); descending order puts the best-scoring group
			// first.
			var prioritizedMarkersGeneric = markers.GroupBy(unit => CountAffected(filterHero, unit.HexGridItem.coord, unit.isFlipped, 3)).OrderByDescending(units => units.Key).ToList();
			// A best score of zero means no marker has a hero ahead, so nothing is picked in this
			// step.
			if(prioritizedMarkersGeneric[0].Key != 0) {
				var selected = prioritizedMarkersGeneric[0].Random();
				selectedMarkers.Add(selected);
				// Every marker on the picked hex is removed, so two markers sharing a hex can
				// never both be picked.
				markers.RemoveAll(unit => unit.HexGridItem == selected.HexGridItem);
			}
			// Stops one short of the tentacle count so that the spreading loop below still places
			// a marker; with 3 tentacles, hero scoring supplies at most two picks, counting the
			// one picked above.
			while (selectedMarkers.Count < tentacles - 1 && markers.Count > 0) {
				var prioritizedMarkers = markers.GroupBy(unit => CountAffectedWide(filterHero, unit.HexGridItem.coord, unit.isFlipped, 3)).OrderByDescending(units => units.Key).ToList();
				var key = prioritizedMarkers[0].Key;
				// The loop ends early once no remaining marker has a hero on any of its three
				// lines.
				if (key == 0) break;
				var selected = prioritizedMarkers[0].Random();
				selectedMarkers.Add(selected);
				markers.RemoveAll(unit => unit.HexGridItem == selected.HexGridItem);
			}
			// Fallback for when no marker had a hero ahead: markers are grouped by distance to
			// their nearest hero, so distances 2, 2 and 5 give a random pick between the two at 2.
			if (selectedMarkers.Count == 0) {
				var prioritizedMarkers = markers.GroupBy(unit => heroes.Min(unit1 => HexCoord.Distance(unit1.HexGridItem.coord, unit.HexGridItem.coord)))
					.OrderBy(units => units.Key)
					.ToList();

				var closestSpawn = prioritizedMarkers[0].Random();
				selectedMarkers.Add(closestSpawn);
				markers.RemoveAll(unit => unit.HexGridItem == closestSpawn.HexGridItem);
			}
			while (selectedMarkers.Count < tentacles && markers.Count > 0) {
				// Each marker's score is its distance to the nearest picked marker, and the
				// highest score wins. Markers keep being added until the count is reached or none
				// are left.
				var prioritizedMarkers = markers.GroupBy(unit => selectedMarkers.Min(unit1 => HexCoord.Distance(unit1.HexGridItem.coord, unit.HexGridItem.coord)))
					.OrderByDescending(units => units.Key)
					.ToList();

				var farthestSpawn = prioritizedMarkers[0].Random();
				selectedMarkers.Add(farthestSpawn);
				markers.RemoveAll(unit => unit.HexGridItem == farthestSpawn.HexGridItem);
			}

			// The index follows pick order, so index 0 is the first marker chosen.
			for (int i = 0; i < selectedMarkers.Count; i++) {
				var unit = selectedMarkers[i];

				var selfWrapper = new AbilityContext();
				selfWrapper.SetObject(iteratorName, unit);
				if (iteratorIndexName != null) {
					selfWrapper.SetInt(iteratorIndexName, i);
				}
				if (iteratorCountName != null) {
					selfWrapper.SetInt(iteratorCountName, selectedMarkers.Count);
				}
				selfWrapper.ReadOnly = true;
				selfWrapper.Parent = context;
				foreach (var action in actions) {
					action.Execute(selfWrapper);
				}
			}

		}

		/// <summary>
		/// Counts every stage unit that passes the filter, with its position rules ignored, on the
		/// hexes 1 to range steps away in the facing direction; a range of 3 checks three hexes.
		/// </summary>
		private int CountAffected(UnitFilter filter, HexCoord sourceCord, bool flipped, int range) {
			var hexBoard = Stage.instance.board;
			var count = 0;
			for (int i = 0; i < range; i++) {
				var loc = HexCoord.GetInDirection(sourceCord, flipped ? HexCoord.HexMapDirection.WEST : HexCoord.HexMapDirection.EAST, i + 1);
				var hexItem = hexBoard.GetHexItem(loc);

				var unitsOnHex = Stage.instance.units
					.Count(unit => unit.HexGridItem == hexItem && filter.PassesFilterIgnoringPosition(unit));

				count += unitsOnHex;
			}
			return count;
		}

		/// <summary>
		/// Adds the marker's own line to two parallel lines that start one hex diagonally ahead,
		/// above and below, which makes a band three lines wide.
		/// </summary>
		private int CountAffectedWide(UnitFilter filter, HexCoord sourceCord, bool flipped, int range) {
			var affected = CountAffected(filter, sourceCord, flipped, range);
			var offsetLoc = HexCoord.GetInDirection(sourceCord, flipped ? HexCoord.HexMapDirection.SOUTH_WEST : HexCoord.HexMapDirection.SOUTH_EAST, 1);
			affected += CountAffected(filter, offsetLoc, flipped, range);
			var offsetLoc2 = HexCoord.GetInDirection(sourceCord, flipped ? HexCoord.HexMapDirection.NORTH_WEST : HexCoord.HexMapDirection.NORTH_EAST, 1);
			affected += CountAffected(filter, offsetLoc2, flipped, range);
			return affected;
		}

		/// <summary>
		/// Lists the parameters the parser accepts for this action with their expression kinds;
		/// Source and Ability default to the %SOURCE and %ABILITY expressions.
		/// </summary>
		public static ParseConfig GetParseConfig() {
			return new ParseConfig() {
				type = MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>() {
					{"Source", new ParseConfig(){ kind = "GENERIC_EXPRESSION", defaultValue = "%SOURCE" }},
					{"Ability", new ParseConfig(){ kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY" }},
					{"HeroFilter", new ParseConfig(){kind = "GENERIC_OBJECT_EXPRESSION", extraParams = new List<object>(){"UnitTargetHelper"}}},
					{"TargetMarkerFilter", new ParseConfig(){kind = "GENERIC_OBJECT_EXPRESSION", extraParams = new List<object>(){"UnitTargetHelper"}}},
					{"Actions", new ParseConfig(){kind = "ACTION_LIST_EXPRESSION"}},
					{"IteratorName", new ParseConfig(){kind = "GENERIC_EXPRESSION"}},
					{"IteratorIndexName", new ParseConfig(){kind = "GENERIC_EXPRESSION", optional = true}},
					{"Tentacles", new ParseConfig(){kind = "GENERIC_EXPRESSION"}}
				}
			};
		}
	}
}
