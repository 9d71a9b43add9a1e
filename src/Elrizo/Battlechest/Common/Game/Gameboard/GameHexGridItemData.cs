/*
 * Data for one game-board hex: passable flag, position, obstacle flag and a view component. A new
 * cell starts passable and leaves the other fields at their defaults.
 */
using Elrizo.Battlechest.Client.View;
using UnityEngine;

namespace Elrizo.Battlechest.Common.Game.Gameboard
{
public class GameHexGridItemData
{
    public bool isPassable;
    public Vector2 position;
    public bool hasObstacle;
    public HexGridItemComponent view;

    public GameHexGridItemData()
    {
        isPassable = true;
    }
}
}
