using System.Collections.Generic;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Plugins;
using Elrizo.Legends.View.Game.Skills;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Game.Utils;
using Elrizo.Legends.View.Hud;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.Activities
{
    /// <summary>
    /// Holds the hexes that are currently reachable; Clear empties the list but keeps the same
    /// instance.
    /// </summary>
    public class PathfindingReachablesHexes
    {
        public List<HexGridItem<GameHexGridItemData>> walkables = new List<HexGridItem<GameHexGridItemData>>();

         public void Clear()
        {
            walkables.Clear();
        }
    }
}
