using System.Collections.Generic;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace TheLevel
{
    /// <summary>
    /// Level editor overlay of the board: one hex sprite per board hex, coloured by whether it can
    /// be walked. Setting a board also applies the saved walkability to it.
    /// </summary>
    public class LevelHexView : MonoSingleton<LevelHexView>
    {
        public enum LevelHexVisibility
        {
            Hidden,
            InPlace
        }

        public SpriteRenderer hexPrefab;
        public Color walkableColor = new Color(1f, 1f, 1f, 0.35f);
        public Color blockedColor = new Color(1f, 0f, 0f, 0.35f);

        private readonly List<SpriteRenderer> hexes = new List<SpriteRenderer>();
        private LevelHexVisibility visibility = LevelHexVisibility.Hidden;

        /// <summary>
        /// Hexes the metadata does not list keep their passable state.
        /// </summary>
        public void SetBoard(HexBoard board, LevelBoardMetadata metadata)
        {
            foreach (var hex in hexes)
            {
                Destroy(hex.gameObject);
            }
            hexes.Clear();

            foreach (var item in board.HexGrid.mapData)
            {
                bool isWalkable;
                if (metadata.TryGetWalkable(item.coord, out isWalkable))
                {
                    item.data.isPassable = isWalkable;
                    item.data.hasObstacle = !isWalkable;
                }

                var hex = Instantiate(hexPrefab, transform);
                hex.name = "Hex-" + item.coord;
                hex.transform.position = item.data.position;
                hex.color = item.data.isPassable ? walkableColor : blockedColor;
                hex.gameObject.SetActive(visibility != LevelHexVisibility.Hidden);
                hexes.Add(hex);
            }
        }

        public void ChangeVisibility(LevelHexVisibility visibility)
        {
            this.visibility = visibility;
            foreach (var hex in hexes)
            {
                hex.gameObject.SetActive(visibility != LevelHexVisibility.Hidden);
            }
        }
    }
}
