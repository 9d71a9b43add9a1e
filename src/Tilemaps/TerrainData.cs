/*
 * Builds tile metadata for terrain painting from sprite names. Reading tileInfos runs
 * AutoconfigFromSprites when no list is cached, and OnValidate clears the cache so inspector edits
 * take effect on the next read. Each sprite name, with the suffix removed, is split on
 * underscores, and its trailing parts are matched against terrain autoconfigId values to get
 * terrain ids. Names ending in ERROR set that terrain's error sprite instead of producing a tile,
 * and the parsing also writes default sprites back into terrains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tilemaps {
    [CreateAssetMenu(menuName = ("Tilemap/" + "TerrainData"))]
    public class TerrainData : ScriptableObject {
        public List<Sprite> tileSprites;
        public List<Terrain> terrains;
        public string autoconfigSuffixToRemove = "_TILE";
        List<TileInfo> _tileInfos = null;

        public List<TileInfo> tileInfos {
            get {
                if(_tileInfos == null) {
                    AutoconfigFromSprites();
                }
                return _tileInfos;
            }
        }
        public Sprite brokenSprite;

        [Serializable]
        public class Terrain {
            public Sprite sprite;
            public int id;
            public string name;
            public string autoconfigId;
            public Sprite errorSprite;
        }

        [Serializable]
        public class TileInfo {
            public Sprite sprite;
            public bool A;
            public int terrain;
            public int top;
            public int side;
            private int[] _neighbours = null;
            public int[] neighbours;
        }

        private void OnValidate() {
            // force reload
            _tileInfos = null;
        }

        [ContextMenu("AutoConfig")]
        public void AutoconfigFromSprites() {
            Debug.LogFormat("TerrainTile: Autoconfiguring");
            // The list is replaced before parsing, so each call rebuilds it from scratch.
            _tileInfos = new List<TileInfo>();

            foreach(Sprite sprite in tileSprites) {
                string spriteName = sprite.name;
                try {


                    // For example, "A_g_w_gow_TILE" becomes "A_g_w_gow" and splits into A, g, w
                    // and gow.
                    spriteName = spriteName.Replace(autoconfigSuffixToRemove, "");
                    string[] components = spriteName.Split('_');

                    // The part just before ERROR is the terrain key, so "w_ERROR" sets the error
                    // sprite of the terrain whose autoconfigId is w.
                    if(components[components.Length - 1] == "ERROR") {
                        string errorTerrainTypeKey = components[components.Length - 2];
                        var terrain = terrains.First(terrain => terrain.autoconfigId == errorTerrainTypeKey);
                        terrain.errorSprite = sprite;
                    } else {

                        // Only the last four parts are read, and earlier parts are ignored. A name
                        // with fewer than four parts throws here and is handled by the catch.
                        bool A = components[components.Length - 4] == "A";
                        string terrainTypeKey = components[components.Length - 3];
                        string topTerrainTypeKey = components[components.Length - 2];
                        // Side keys are separated by 'o' and their ids are combined with OR, so
                        // terrain ids act as bit flags. If g is 1 and w is 2, "gow" gives a side
                        // of 3.
                        string[] sideTerrainKeys = components[components.Length - 1].Split('o');

                        // First throws when no terrain has the key, so an unknown key skips this
                        // sprite without adding a tile.
                        int terrainType = terrains.First(terrain => terrain.autoconfigId == terrainTypeKey).id;
                        int topTerrainType = terrains.First(terrain => terrain.autoconfigId == topTerrainTypeKey).id;
                        int sideTerrainType = 0;
                        foreach(string sideTerrainKey in sideTerrainKeys) {
                            int sideId = terrains.First(terrain => terrain.autoconfigId == sideTerrainKey).id;
                            sideTerrainType = sideTerrainType | sideId;
                        }

                        TileInfo tileInfo = new TileInfo();
                        tileInfo.sprite = sprite;
                        tileInfo.A = A;
                        tileInfo.terrain = terrainType;
                        tileInfo.top = topTerrainType;
                        tileInfo.side = sideTerrainType;

                        // The A flag swaps the last two entries: top, side, terrain when A is set,
                        // and top, terrain, side otherwise.
                        tileInfo.neighbours =
                            A ?
                            new int[] { topTerrainType, sideTerrainType, terrainType }
                            : new int[] { topTerrainType, terrainType, sideTerrainType };

                        // The side flags must contain every bit of the terrain id; for example,
                        // terrain 1, top 1 and side 3 match.
                        if(terrainType == topTerrainType && (terrainType & sideTerrainType) == terrainType) {
                            // is only one type of terrain surrounded by it simetrically, we set this as the default sprite
                            // just for editor pruposes, so I can paint unset tiles with a tile that is9squarish locked for all sides
                            var terrain = terrains.First(terrain => terrain.id == terrainType);
                            terrain.sprite = sprite;

                        }

                        _tileInfos.Add(tileInfo);
                    }

                } catch(Exception e) {
                    // A failing sprite is logged and skipped, so one bad name does not stop the
                    // sprites after it.
                    Debug.LogErrorFormat("TerrainData: Error while autoconfiguring with sprite {0} - {1} - {2}",
                        sprite.name, e.Message, e.StackTrace);
                }
            }
        }
    }
}
