/*
 * Keeps a pool of hex tile objects that draw the current board and paints them for gameplay and
 * debug views. Awake loads the tile prefab and makes a root object. SetBoard grows the pool to the
 * board's cell count and links pooled tile i to map cell i through data.view. The colour and state
 * helpers then reach tiles through those links. Every frame, Update repaints a passability debug
 * overlay from the SROptions settings. SetBoard must run before any helper that goes through
 * item.data.view, because that is where this code sets those links.
 */
using System.Collections.Generic;
using Elrizo.AssetBundles;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Order;
using UnityEngine;

namespace Elrizo.Battlechest.Client.View
{
    public class HexBoardViewComponent : MonoSingleton<HexBoardViewComponent>
    {
        /// <summary>
        /// Board last passed to SetBoard; the distance-based colour helpers measure distance on its
        /// grid, so they need SetBoard called first.
        /// </summary>
        private HexBoard          board;
        private HexGridItemComponent gridItemPrefab;
        private GameObject            gridRoot;
        /// <summary>
        /// Value of showHexaItemPassableStatus seen by the previous RedrawDebug, kept so one more
        /// pass runs on the frame the option is switched off.
        /// </summary>
        private bool                  lastShouldShowHexaPassableDebug;
        /// <summary>
        /// Tiles created so far; the pool only grows, and tile i is reused for map cell i on every
        /// SetBoard.
        /// </summary>
        private List<HexGridItemComponent> gridItemPool  = new List<HexGridItemComponent>();
        private List<HexGridItemComponent> gridItemsUsed = new List<HexGridItemComponent>();

        private void Awake()
        {
            var prefab = AssetBundleManager.LoadAsset<GameObject>("scenario", "Hexagon");
            gridItemPrefab = prefab.GetComponent<HexGridItemComponent>();
            gridRoot       = new GameObject("HexGridRoot");
        }

        public void EnsureGridItemsExist(int cant)
        {
            //Create items
            for (int i = gridItemPool.Count; i < cant; i++)
            {
                var item = Instantiate(gridItemPrefab, gridRoot.transform);
                // New tiles start in LONG_WALK with status off until a board or a helper changes
                // them.
                item.SetState(HexGridItemComponentState.LONG_WALK, 0, 0f);
                item.SetStatus(false);
                gridItemPool.Add(item);
            }
        }

        public void SetBoard(HexBoard board)
        {
            this.board = board;
            // Growing the pool first guarantees gridItemPool[i] exists for every map index; tiles
            // past the map length stay as they were.
            EnsureGridItemsExist(board.HexGrid.mapData.Length);
            var gridMapDatas = board.HexGrid.mapData;

            for (var i = 0; i < board.HexGrid.mapData.Length; i++)
            {
                var        gridItem = board.HexGrid.mapData[i];
                var        data     = gridItem.data;
                var pooledItem = gridItemPool[i];
                pooledItem.name = $"Hex-{gridItem.coord}-{gridItem.offsetCoord}-{gridItem.data.position.ToStringDetailed()}";
                // This link is how every helper below, and RedrawDebug, reaches a tile from a grid
                // item.
                data.view       = pooledItem;
                pooledItem.SetStatus(false);

                pooledItem.transform.position = NewLayerManager.GetLayeredPosition(Layer.LayerName.GRID, data.position);
                pooledItem.SetStatusDebug(SROptions.Current.DefaultContainer.showDebugHexas);
            }
        }

        public void MakeItemsStatus(IEnumerable<HexGridItemComponent> items, bool status)
        {
            foreach (var item in items)
            {
                item.SetStatus(status);
            }
        }

        public void MakeItemsColor(IEnumerable<HexGridItemComponent> items, Color color)
        {
            foreach (var item in items)
            {
                MakeItemColor(item, color);
            }
        }

        public void ShowItemsColor(HexGridItem<GameHexGridItemData> centerItem, IEnumerable<HexGridItem< GameHexGridItemData>> items, Color color, bool withTween = false, bool withAlpha = true)
        {
            foreach (var item in items)
            {
                // With no center every distance is 0, so all tiles get the same alpha and no
                // delay; otherwise alpha comes from Util.GeneralLerp over the distance with bounds
                // 0 and 4 and values 0.5 and 0.1.
                var distance = centerItem == null ? 0 : board.HexGrid.Distance(centerItem, item);
                var alpha    = Util.GeneralLerp(0, 4, 0.5f, 0.1f, distance);
                // The tween delay is distance/14, so a tile 7 hexes out gets 0.5; with withAlpha
                // false the colour keeps its own alpha.
                MakeItemColor(item.data.view, color.WithA(withAlpha ? alpha : color.a), withTween ? distance / 14f : 0);
            }
        }

        public void ShowItemsColorWithBlend(HexGridItem<GameHexGridItemData> centerItem, IEnumerable<HexGridItem< GameHexGridItemData>> items, Color color, bool withAlpha = true, bool onlyScale = false)
        {
            foreach (var item in items)
            {
                var distance = centerItem == null ? 0 : board.HexGrid.Distance(centerItem, item);
                var alpha    = Util.GeneralLerp(0, 4, 0.5f, 0.1f, distance);
                // Uses the same distance-based alpha as ShowItemsColor, but with no delay;
                // onlyScale is passed straight to the tile.
                MakeItemColorWithBlend(item.data.view, color.WithA(withAlpha ? alpha : color.a), onlyScale);
            }
        }

        public void ChangeItemsState(HexGridItemComponentState state, HexGridItem<GameHexGridItemData> centerItem, IEnumerable<HexGridItem< GameHexGridItemData>> items)
        {
            foreach (var item in items)
            {
                ChangeItemState(item.data.view, state);
            }
        }

        public void MakeItemColor(HexGridItemComponent item, Color color, float delay = 0)
        {
            item.SetColor(color, delay);
        }

        public void ChangeItemState(HexGridItemComponent item, HexGridItemComponentState state)
        {
            item.SetState(state, 0, 0);
        }

        public void MakeItemColorWithBlend(HexGridItemComponent item, Color color, bool onlyScale = false)
        {
            item.SetColorWithBlend(color, onlyScale: onlyScale);
        }

        public void Update()
        {
            RedrawDebug();
        }

        public void RedrawDebug()
        {
            var prefs = SROptions.Current.DefaultContainer;
            // Returns only when the overlay is off and was already off; while it is on, every cell
            // is repainted each frame, and on the frame it turns off one more pass restores the
            // neutral look.
            if (!prefs.showHexaItemPassableStatus && lastShouldShowHexaPassableDebug == prefs.showHexaItemPassableStatus)
            {
                return;
            }

            lastShouldShowHexaPassableDebug = prefs.showHexaItemPassableStatus;

            // Reads Stage.instance.board rather than the board field, and needs every cell's view
            // already set by SetBoard.
            foreach (var gridItem in Stage.instance.board.HexGrid.mapData)
            {
                var data = gridItem.data;
                // Debug display is switched on first; the else branch below may switch it back off
                // from showDebugHexas.
                data.view.SetStatusDebug(true);

                if (prefs.showHexaItemPassableStatus)
                {
                    if (gridItem.isActive)
                    {
                        // Passable is checked first: an impassable cell with an obstacle gets the
                        // obstacle colour, any other impassable cell the not-passable colour, and
                        // inactive cells the not-active colour whatever their other flags.
                        if (data.isPassable)
                        {
                            data.view.SetColorDebug(prefs.debugGridPassableColor);
                        }
                        else if (data.hasObstacle)
                        {
                            data.view.SetColorDebug(prefs.debugGridHasObstacleColor);
                        }
                        else if (!data.isPassable)
                        {
                            data.view.SetColorDebug(prefs.debugGridNotPassableColor);
                        }
                    }
                    else
                    {
                        data.view.SetColorDebug(prefs.debugGridNotActiveColor);
                    }
                }
                else
                {
                    data.view.SetStatusDebug(prefs.showDebugHexas);
                    data.view.SetColorDebug(prefs.debugGridNeutralColor);
                }
            }
        }
    }
}
