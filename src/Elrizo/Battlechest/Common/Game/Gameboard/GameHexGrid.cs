/*
 * Hex grid whose cells hold game cell data; width and height go straight to the base grid.
 */
namespace Elrizo.Battlechest.Common.Game.Gameboard
{
public class GameHexGrid<T> : Common.Hexes.HexGrid<T> where T : GameHexGridItemData
{
    public GameHexGrid(int width, int height) : base(width, height)
    {
        
    }
}
}
