/*
 * Abstract base for per-unit movement calculators that hold their owner unit; subclasses implement
 * Calculate and GetPath, which returns a hex path to a target.
 */
using System.Collections.Generic;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game.Units;
using ActivityPath = Elrizo.Legends.Model.Game.Units.Path;

namespace Elrizo.Legends.Controller.Game.Activities
{
	public abstract class MoveController
	{
		public Unit Owner;

		public abstract void Calculate();
		public abstract List<HexGridItem<GameHexGridItemData>> GetPath(HexGridItem<GameHexGridItemData> target);

		protected MoveController(Unit owner)
		{
			Owner = owner;
		}
	}
}
