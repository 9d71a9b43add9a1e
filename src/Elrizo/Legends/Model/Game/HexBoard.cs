using System;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using UnityEngine;


namespace Elrizo.Legends.Model.Game
{
    /**
    Object to handle the hexagonal board through offset coordinates.
    **/
    public class HexBoard
    {
        public int width; // width of the board, in amount of hexes

        public int height; // height of the board, in amount of hexes

        public Vector2 size; // in-game units size of hexes

        public Vector2 offset; // in-game units offset of center of the board

        private GameHexGrid<GameHexGridItemData> hexGrid;

        private Layout layout;

        /// <summary>
        /// Every hex cell is given fresh data with its center position precomputed, so all cells in
        /// the width by height grid hold data after construction.
        /// </summary>
        public HexBoard(Vector2 size, Vector2 offset, int width, int height)
        {
            this.size = size;
            this.offset = offset;
            this.width = width;
            this.height = height;

            hexGrid = new GameHexGrid<GameHexGridItemData>(this.width, this.height);
            // Pointy-top layout; the odd-r offset conversions below only match this orientation.
            this.layout = new Layout(Layout.pointy, this.size, this.offset);

            // init the default hex grid data
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    OffsetCoord offsetCoord = new OffsetCoord(col, row);
                    // Rows are odd-r offset: odd rows are shifted, so a column and row pair is
                    // converted to an index instead of being used directly.
                    int index = hexGrid.OddRToMapDataIndex(offsetCoord);
                    HexGridItem<GameHexGridItemData> mapDataItem = hexGrid.mapData[index];
                    mapDataItem.data = new GameHexGridItemData();
                    mapDataItem.data.position = HexToCenter(mapDataItem.coord);
                }
            }
        }

        public GameHexGrid<GameHexGridItemData> HexGrid { get => hexGrid; set => hexGrid = value; }

        public Layout Layout { get => layout; }

        // Get the center of the hexagon specified by a certain offset coordinate (hexagon)
        public Point HexToCenter(HexCoord hexCoords)
        {
            return Layout.HexToPixel(layout, hexCoords);
        }

        // Maps the point provided into a hex
        public HexCoord PointToHex(Point point)
        {
            return FractionalHexCoord.HexRound(Layout.PixelToHex(layout, point));
        }

        // Maps the point provided into a hex, and then return this hex translated into a point
        public Point PointToCenter(Point point)
        {
            HexCoord coord = PointToHex(point);
            return HexToCenter(coord);
        }

        /// <summary>
        /// The point is rounded to the nearest hex, which is then converted to odd-r offset to find
        /// the grid item; points off the board give coordinates outside width and height.
        /// </summary>
        public HexGridItem<GameHexGridItemData> PointToHexItem(Point point)
        {
            HexCoord coord = FractionalHexCoord.HexRound(Layout.PixelToHex(layout, point));
            OffsetCoord offsetCoord = OffsetCoord.RoffsetFromCube(OffsetCoord.ODD, coord);

            return hexGrid.OddRToMapDataItem(offsetCoord);
        }

        public HexGridItem<GameHexGridItemData> GetHexItem(OffsetCoord offsetCoord)
        {
            return hexGrid.OddRToMapDataItem(offsetCoord);
        }

        public HexGridItem<GameHexGridItemData> GetHexItem(HexCoord coord)
        {
            OffsetCoord offsetCoord = OffsetCoord.RoffsetFromCube(OffsetCoord.ODD, coord);

            return hexGrid.OddRToMapDataItem(offsetCoord);
        }

        /// <summary>
        /// Check bounds before GetHexItem when the coordinate may lie off the board.
        /// </summary>
        public bool IsCoordInBounds(HexCoord coord)
        {
            return hexGrid.IsCoordInBounds(coord);
        }
    }
}
