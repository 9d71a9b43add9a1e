/*
 * Runs the shared Dijkstra from the owner's hex and lists the reachable hexes in the repository.
 * GetPath reads from that same run, so Calculate must come first, and a later Calculate for
 * another unit changes what GetPath returns.
 */
using System.Collections.Generic;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;
using HexGridItem = Elrizo.Battlechest.Common.Hexes.HexGridItem<Elrizo.Battlechest.Common.Game.Gameboard.GameHexGridItemData>;
using ActivityPath = Elrizo.Legends.Model.Game.Units.Path;

namespace Elrizo.Legends.Controller.Game.Activities
{
	public class SimplePathMoveController : MoveController
	{
		public SimplePathMoveController(Unit owner) : base(owner) {}

		public override void Calculate()
		{
			InterfaceDataRepository.instance.dijkstra.Calculate(Owner.HexGridItem);
			GetPathfindingInfo(InterfaceDataRepository.instance.reachableHexes);
		}

		public override List<HexGridItem<GameHexGridItemData>> GetPath(HexGridItem<GameHexGridItemData> target)
		{
			return InterfaceDataRepository.instance.dijkstra.GetPath(target);
		}

		private void GetPathfindingInfo(PathfindingReachablesHexes instanceReachableHexes)
		{
			instanceReachableHexes.Clear();
			
			// The speed stat is rounded, and a ROOTED unit gets 0. For example, walkSpeedAvailable
			// 2.6 rounds to 3, giving the call GetBetweenDistances(1, 4).
			int walkSpeed = Mathf.RoundToInt(Owner.stats.GetStatValue("walkSpeedAvailable"));
			if (Owner.states.IsOn("ROOTED"))
			{
				walkSpeed = 0;
			}
			var dijkstra = InterfaceDataRepository.instance.dijkstra;
			instanceReachableHexes.walkables.AddRange(dijkstra.GetBetweenDistances(1, walkSpeed + 1));
		}
	}
}
