/*
 * Builds and displays influence maps over the hex grid. Regenerate fills influenceMaps with named
 * maps seen from a reference unit, by default the unit whose initiative turn is active. These are
 * base maps of usable cells, maps spread around units chosen by team, and derived maps made by
 * adding, multiplying and inverting earlier ones. Draw tints each cell's tile from a map's values
 * and writes the value as a text label, creating the labels on first use. Log keeps labelled
 * clones of each map in editor builds.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Elrizo.Legends.Utils;
using Debug = UnityEngine.Debug;


using System;
using System.Linq;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using TMPro;
using UnityEngine;

namespace Elrizo.Legends.HexaGrid.Common.InfluenceMaps
{
    public class InfluenceMapManager : MonoSingleton<InfluenceMapManager>
    {

        /// <summary>
        /// Keyed by layer name; each Regenerate overwrites the same keys, and Draw(string) reads
        /// from it.
        /// </summary>
        [NonSerialized] public Dictionary<string, InfluenceMap> influenceMaps = new Dictionary<string, InfluenceMap>();
        /// <summary>
        /// Gets one entry per Log call until ClearInfluenceMapLogs empties it.
        /// </summary>
        public List<InfluenceMapLog> influenceMapLogs = new List<InfluenceMapLog>();

        /// <summary>
        /// One label per map cell in mapData order, built by Init; Draw reads it by item.index, so
        /// each cell's index must equal its position in mapData.
        /// </summary>
        List<TextMeshPro> texts;
        bool           init;
        string showingLayer;
        /// <summary>
        /// When true, Draw normalizes its clone of the map, not the map stored in influenceMaps.
        /// </summary>
        [NonSerialized] public bool normalize;
        public string ShowingLayer { set { showingLayer = value; } get { return showingLayer; } }

        public class InfluenceMapLog
        {
            public string       desc;
            public InfluenceMap influenceMap;
        }
        
        public void Regenerate()
        {
            var referenceUnit = Stage.instance.initiative.ActiveUnit;
            Regenerate(referenceUnit);
        }

        public void Regenerate(Unit referenceUnit)
        {
            var grid = Stage.instance.board.HexGrid;
            var sw = Stopwatch.StartNew();
            var freeHexaMap = InfluenceMapLogic.Create();
            // Starts every cell at 1, then the loop zeroes inactive, obstructed and impassable
            // cells.
            freeHexaMap.Set(1f);

            foreach (var item in grid.mapData)
            {
                if (!item.isActive || item.data.hasObstacle || !item.data.isPassable)
                {
                    freeHexaMap.values[item.index] = 0;
                }
            }

            influenceMaps["FreeHexas"] = freeHexaMap;
            Log("Free \t", freeHexaMap);
            sw.Stop();
            sw.Restart();

            var hexasMap = InfluenceMapLogic.Create();
            hexasMap.Set(1f);

            foreach (var item in grid.mapData)
            {
                // Unlike FreeHexas, impassable cells keep 1 here; only inactive or obstructed
                // cells are zeroed.
                if (!item.isActive || item.data.hasObstacle)
                {
                    hexasMap.values[item.index] = 0;
                }
            }

            influenceMaps["ValidHexas"] = hexasMap;
            Log("HexaIFM", hexasMap);
            sw.Stop();
            sw.Restart();

            influenceMaps["All"] = InfluenceMapLogic.InfluenceFromUnits((unit) => true, (grid, unit, influenceMap) =>
            {
                // The radius is twice the rounded walk speed, so a walkSpeed of 2.6 rounds to 3
                // and gives a radius of 6.
                int speed = Mathf.RoundToInt(unit.stats.GetStatValue("walkSpeed")) * 2;
                InfluenceMapLogic.RadiantInfluenceAroundHex(grid, unit.HexGridItem, influenceMap, 1f, speed);
            });

            Log("UnitsIFM",  influenceMaps["All"]);
            sw.Stop();
            sw.Restart();

            // Friendly units other than the reference unit itself, including NON_TARGETABLE ones.
            influenceMaps["Allies"] = InfluenceMapLogic.InfluenceFromUnits((unit) => Util.MatchesTeam(referenceUnit.unitGroup, unit.unitGroup, TeamFilter.TEAM_FRIENDLY) && unit != referenceUnit, (grid, unit, influenceMap) =>
            {
                int speed = Mathf.RoundToInt(unit.stats.GetStatValue("walkSpeed")) * 2;
                InfluenceMapLogic.RadiantInfluenceAroundHex(grid, unit.HexGridItem, influenceMap, 1f, speed);
            });

            Log("Allies", influenceMaps["Allies"]);
            sw.Stop();
            sw.Restart();

            influenceMaps["Enemies"] = InfluenceMapLogic.InfluenceFromUnits((unit) => Util.MatchesTeam(referenceUnit.unitGroup, unit.unitGroup, TeamFilter.TEAM_ENEMY) && !unit.states.IsOn("NON_TARGETABLE"), (grid, unit, influenceMap) =>
            {
                int speed = Mathf.RoundToInt(unit.stats.GetStatValue("walkSpeed")) * 2;
                InfluenceMapLogic.RadiantInfluenceAroundHex(grid, unit.HexGridItem, influenceMap, 1f, speed);
            });

            Log("Enemies", influenceMaps["Enemies"]);
            sw.Stop();
            sw.Restart();

            influenceMaps["EnemiesIReach"] = InfluenceMapLogic.InfluenceFromUnits((unit) => Util.MatchesTeam(referenceUnit.unitGroup, unit.unitGroup, TeamFilter.TEAM_ENEMY), (grid, unit, influenceMap) =>
            {
                // The ranges belong to the reference unit, not the enemy, with 1 and -1 passed as
                // fallbacks, and are laid around each enemy's hex; unlike Desire, this map
                // includes NON_TARGETABLE enemies.
                int maxRange = Mathf.RoundToInt(referenceUnit.stats.GetStatValue("rangedAttackRange", 1));
                int minRange = Mathf.RoundToInt(referenceUnit.stats.GetStatValue("rangedAttackMinRange", -1));
                InfluenceMapLogic.ConstantInfluenceAroundHex(grid, unit.HexGridItem, influenceMap, 1f, maxRange, minRange);
            });

            Log("EnemiesIReach", influenceMaps["EnemiesIReach"]);
            sw.Stop();
            sw.Restart();

            influenceMaps["EnemiesInReachBinary"] = influenceMaps["EnemiesIReach"].Binary();
            Log("EnemiesIReachBin", influenceMaps["EnemiesInReachBinary"]);
            sw.Stop();
            sw.Restart();

            // Each map from here on reads keys set above, so these steps must stay after the maps
            // they use; otherwise the lookup throws on the first Regenerate and uses the previous
            // run's map on later calls.
            influenceMaps["Threat"] = InfluenceMapLogic.Create()
                                                       .Add(influenceMaps["Allies"], 1)
                                                       .Add(influenceMaps["Enemies"], -1)
                                                       .Invert()
                ;
            Log("Threat", influenceMaps["Threat"]);
            sw.Stop();
            sw.Restart();

            // Allies multiplied by Enemies; Tension below is built the same way.
            influenceMaps["Activity"] = InfluenceMapLogic.Create().Add(influenceMaps["Allies"], 1).Multiply(influenceMaps["Enemies"]);
            Log("Activity", influenceMaps["Activity"]);
            sw.Stop();
            sw.Restart();

            influenceMaps["Tension"] = InfluenceMapLogic.Create().Add(influenceMaps["Allies"], 1).Multiply(influenceMaps["Enemies"]);
            Log("Tension", influenceMaps["Tension"]);
            sw.Stop();
            sw.Restart();

            // Activity plus the absolute value of Threat.
            influenceMaps["Vulnerability"] = InfluenceMapLogic.Create().Add(influenceMaps["Activity"], 1).Add(influenceMaps["Threat"].AsAbs());
            Log("Vulnerability", influenceMaps["Vulnerability"]);
            sw.Stop();
            sw.Restart();

            // Threat multiplied by the binary form of EnemiesIReach; EnemyThreatInRange below does
            // the same with Enemies.
            influenceMaps["TreatInRange"] = InfluenceMapLogic.Create().Add(influenceMaps["Threat"], 1).Multiply(influenceMaps["EnemiesInReachBinary"]);
            Log("TreatInRange", influenceMaps["TreatInRange"]);
            sw.Stop();
            sw.Restart();

            influenceMaps["EnemyThreatInRange"] = InfluenceMapLogic.Create().Add(influenceMaps["Enemies"], 1).Multiply(influenceMaps["EnemiesInReachBinary"]);
            Log("EnemyThreatInRange", influenceMaps["EnemyThreatInRange"]);
            sw.Stop();
            sw.Restart();

            influenceMaps["Desire"] = InfluenceMapLogic.InfluenceFromUnits((unit) => Util.MatchesTeam(referenceUnit.unitGroup, unit.unitGroup, TeamFilter.TEAM_ENEMY) && !unit.states.IsOn("NON_TARGETABLE"), (grid, unit, influenceMap) =>
            {
                int maxRange = Mathf.RoundToInt(referenceUnit.stats.GetStatValue("rangedAttackRange"));
                int minRange = Mathf.RoundToInt(referenceUnit.stats.GetStatValue("rangedAttackMinRange", -1));
                // There is no fallback for the maximum range here, so it is clamped instead: a
                // range of 0 becomes 1.
                maxRange = Mathf.Max(1, maxRange);
                InfluenceMapLogic.ConstantInfluenceAroundHex(grid, unit.HexGridItem, influenceMap, 1f, maxRange, minRange);
            });

            Log("Desire", influenceMaps["Desire"]);
            sw.Stop();
            sw.Restart();

            influenceMaps["CloseToEnemies"] = InfluenceMapLogic.InfluenceFromUnits((unit) => Util.MatchesTeam(referenceUnit.unitGroup, unit.unitGroup, TeamFilter.TEAM_ENEMY), (grid, unit, influenceMap) =>
            {
                int inner = 2;
                // Passes 2 and 1 in the same maximum-then-minimum order as the ranged maps above.
                InfluenceMapLogic.ConstantInfluenceAroundHex(grid, unit.HexGridItem, influenceMap, 1f, inner, 1);
            });

            // Only the base CloseToEnemies map is logged; its binary form is stored without a log
            // entry.
            influenceMaps["CloseToEnemiesBinary"] = influenceMaps["CloseToEnemies"].Binary();

            Log("CloseToEnemies", influenceMaps["CloseToEnemies"]);
        }

        public void Init()
        {
            var font = (Font) Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");

            var grid = Stage.instance.board.HexGrid;
            // Each label is parented to item.data.view, so every cell must already have its view
            // link set.
            texts = new List<TextMeshPro>(grid.mapData.Length);

            foreach (var item in grid.mapData)
            {
                var go = new GameObject("Text");
                // Parenting without keeping world position and then resetting the local transform
                // centres the label on its tile.
                go.transform.SetParent(item.data.view.transform, false);
                go.transform.ResetLocal();
                go.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

                var t = go.AddComponent<TextMeshPro>();
                t.alignment = TextAlignmentOptions.Center;
                t.fontSize  = 24;
                // Sorting order 100 draws the label after renderers with a lower order in the same
                // sorting layer.
                t.GetComponent<Renderer>().sortingOrder = 100;
                texts.Add(t);
            }

            init = true;
        }

        public void RefreshDraw()
        {
            // Does nothing until a layer name has been set through ShowingLayer.
            if (showingLayer != null)
            {
                Draw(showingLayer);
            }
        }

        public void Draw(string id)
        {
            // Throws KeyNotFoundException for any name Regenerate has not produced yet.
            var influenceMap = influenceMaps[id];
            Draw(influenceMap);
        }

        public void Draw(InfluenceMap sourceMap)
        {
            var grid        = Stage.instance.board.HexGrid;
            // Cloning means Normalize below changes the clone handed to the loop, not the map held
            // in influenceMaps.
            var influenceMap = sourceMap.Clone();

            if (!init)
            {
                Init();
            }
            
            if(normalize)
                influenceMap.Normalize();

            foreach (var _item in grid.mapData)
            {
                var item       = _item;
                var txt        = texts[item.index];
                var v          = influenceMap.values[item.index];

                item.data.view.SetStatus(false);
                // Color.Lerp clamps its factor, so values of 0 or below show pure red, 1 or above
                // pure green, and 0.5 an even mix.
                item.data.view.SetColorDebug(Color.Lerp(Color.red, Color.green, v));
                item.data.view.SetStatusDebug(true);
                // Four decimals, so a value of 0.25 prints as 0.2500.
                txt.text = $"{v:F4}";
            }
        }

        public void Hide()
        { }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are compiled away unless
        /// UNITY_EDITOR is defined.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void Log(string desc, InfluenceMap influenceMap)
        {
            // Called statically, so with no live instance the entry is dropped.
            if (IsInstanceValid)
            {
                Instance.influenceMapLogs.Add(new InfluenceMapLog()
                {
                    desc          = desc,
                    influenceMap = influenceMap?.Clone()
                });
            }
        }

        public void ClearInfluenceMapLogs()
        {
            influenceMapLogs.Clear();
        }
        
    }
}
