/*
 * Prepares a walk before an ability is used and works out its AP cost for display. FindPathToUnit
 * and FindPathToPoint take a route from the shared Dijkstra search in InterfaceDataRepository and
 * pass it to GetAPCostAndSetWalkablePath, which splits the route into hexes reachable this turn
 * and the rest, writing path, foundPath, nonReachablePath and canReachEndOfPath back into that
 * repository. willReachTarget records whether the route ends beside the target unit. GetValidHexes
 * and ChanceToHit give the hexes the ability can target and its chance to hit.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Battlechest.Common;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.ActivityInterfaces
{
    
    public class MoveAndSkillInterface : BaseActivityInterface
    {
        
        
        /// <summary>
        /// Set by FindPathToUnit, and it keeps its value from the previous call until the next one.
        /// </summary>
        public bool willReachTarget = false;

        public MoveAndSkillInterface(AbilityInstance abilityInstance) : base(abilityInstance) 
        {
        }

        // ==========================================================================
        
        public string NextActivityID => abilityInstance.AbilityId;

        // ==========================================================================

        public bool IsValid(Vector3 point)
        {
            return true;
        }

        public bool IsCloseToEnemy(Unit source, Unit target)
        {
            HexGridItem<GameHexGridItemData> sourceHex = source.HexGridItem;
            HexGridItem<GameHexGridItemData> targetHex = target.HexGridItem;

            return sourceHex.neighbours.Contains(targetHex);
        }

        public bool FindPathToUnit(Unit target)
        {
            // An adjacent target needs no path, so the shared path data is left as it was.
            if (IsCloseToEnemy(abilityInstance.Owner, target))
            {
                willReachTarget = true;
                return true;
            }
            else
            {
                bool c = false;
                // The route is costed whether or not it reaches a fight socket.
                List<HexGridItem<GameHexGridItemData>> waypoints = FindPathToFightSockestHex(target, out c);
                willReachTarget = c;
                GetAPCostAndSetWalkablePath(abilityInstance.Owner, waypoints);
            }

            // Returns true only for an adjacent target; when a walk is needed it returns false
            // even if willReachTarget is true.
            return false;
        }

        public  void FindPathToPoint(Unit unit, HexGridItem<GameHexGridItemData> target)
        {
            if(Owner.states.IsOn("ROOTED"))
            {
                UnityEngine.Debug.LogFormat("ROOOOOOOOTED");
            }
            List<HexGridItem<GameHexGridItemData>> waypoints = InterfaceDataRepository.instance.dijkstra.GetPath(target);
            GetAPCostAndSetWalkablePath(unit, waypoints);
        }

        private  List<HexGridItem<GameHexGridItemData>> FindPathToFightSockestHex(Unit targetUnit, out bool willReachTarget)
        {
            Elrizo.Battlechest.Common.PathFinderUtil.Dijkstra<GameHexGridItemData> dijkstra = InterfaceDataRepository.instance.dijkstra;
            List<HexGridItem<GameHexGridItemData>> fightSockets = targetUnit.FightSockets;

            // The route runs toward the target's own hex and counts as reaching the target only
            // when its last hex is one of the target's fight sockets.
            List<HexGridItem<GameHexGridItemData>> waypoints = dijkstra.GetPath(targetUnit.HexGridItem);

            if (waypoints != null && waypoints.Count > 0)
            {
                HexGridItem<GameHexGridItemData> endNode = waypoints[waypoints.Count - 1];
                if (fightSockets.Contains(endNode))
                {
                    willReachTarget = true;
                    return waypoints;
                }
            }

            willReachTarget = false;
            return waypoints;
        }

        private void GetAPCostAndSetWalkablePath(Unit unit, List<HexGridItem<GameHexGridItemData>> waypoints)
        {
            // Shared results are cleared before the empty check, so an empty path leaves no stale
            // highlight, and path becomes the empty path.
            InterfaceDataRepository.instance.foundPath.Clear();
            InterfaceDataRepository.instance.nonReachablePath.Clear();

            Path path = new Path();

            // The most AP that one turn's walking may cost; any pace group whose running cost
            // exceeds it goes to the remainder.
            int maxMoveAP = 2;

            if (waypoints == null || waypoints.Count == 0)
            {
                InterfaceDataRepository.instance.path = path;
                return;
            }

            int walkSpeedAvailable = Mathf.RoundToInt(Owner.stats.GetStatValue("walkSpeedAvailable"));
            int walkSpeedUsed = Mathf.RoundToInt(Owner.stats.GetStatValue("walkSpeedUsed"));

            int waypointsLeft = waypoints.Count;

            // The walk costs 1 AP when walk speed is left and none has been used yet; once walking
            // has started, or with no speed left, further walking costs 0.
            int walkTaxCost = (walkSpeedAvailable <= 0 || walkSpeedUsed != 0) ? 0 : 1;

            if (Owner.states.IsOn("WALKING_ENDS_TURN"))
            {
                // Walking that ends the turn doubles the charge to 2, which still fits within
                // maxMoveAP.
                walkTaxCost *= maxMoveAP;
            }

            // Two pace groups: up to walkSpeedAvailable hexes at the walk cost, then every
            // remaining hex at 1000, which always exceeds maxMoveAP and so always lands in the
            // remainder.
            int[] paceGroups = new int[] { walkSpeedAvailable, int.MaxValue };
            int[] paceCosts = new int[] { walkTaxCost, 1000 };
            int paceIndex = 0;
            int accumulatedCost = 0;

            if (Owner.states.IsOn("ROOTED"))
            {
                // A rooted owner gets an empty first group, so every waypoint becomes unreachable.
                paceGroups[0] = 0;
            }

            for (int i = 0; i < paceGroups.Length; i++)
            {
                if (waypointsLeft == 0)
                {
                    break;
                }

                int waypointsInPace = Mathf.Min(paceGroups[i], waypointsLeft);
                List<HexGridItem<GameHexGridItemData>> waypointsInPaceList = waypoints.GetRange(paceIndex, waypointsInPace);


                int stepCost = paceCosts[i];
                // The cost is added once per group, not once per hex, even when the group is
                // empty.
                accumulatedCost += stepCost;

                if (maxMoveAP >= accumulatedCost)
                {
                    for (int j = 0; j < waypointsInPaceList.Count; j++)
                    {
                        HexGridItem<GameHexGridItemData> waypoint = waypointsInPaceList[j];
                        Path.Step step = new Path.Step()
                        {
                            node = waypoint,
                            costsAP = stepCost,
                            accumulatedCost = accumulatedCost,
                        };
                        path.steps.Add(step);
                        // Only the first step of a group carries the group's cost, while every
                        // step carries the running total. Example: walkSpeedAvailable 3,
                        // walkSpeedUsed 0 and 5 waypoints give three steps costing 1, 0 and 0
                        // (total 1) and two remainder hexes, since 1 + 1000 exceeds 2;
                        // canReachEndOfPath is then false.
                        stepCost = 0;
                    }
                }
                else
                {
                    path.remainder.AddRange(waypointsInPaceList);
                }

                waypointsLeft -= waypointsInPace;
                paceIndex += waypointsInPace;
            }

            // True only when every waypoint fits into the first pace group.
            InterfaceDataRepository.instance.canReachEndOfPath = path.remainder.IsEmpty();
            // Replaces the cleared list with a new one built from the reachable steps.
            InterfaceDataRepository.instance.foundPath = path.steps.Select(arg => arg.node).ToList();
            InterfaceDataRepository.instance.nonReachablePath.AddRange(path.remainder);

            #region finding out total AP cost
            float apCost = path.Cost;
            #endregion

            InterfaceDataRepository.instance.path = path;
        }

        public AbilityInstance AbilityInstance { get => abilityInstance; }

        public List<HexGridItem<GameHexGridItemData>> GetValidHexes()
        {
            HexGridItem<GameHexGridItemData> center = Owner.HexGridItem;
            // Starts from every hex within CastRange, rounded to a whole number of hexes, around
            // the owner; each flag below narrows the list further, so several flags combine.
            List<HexGridItem<GameHexGridItemData>> hexesInRange = Stage.instance.board.HexGrid.GetHexsInRange(center, Mathf.RoundToInt(CastRange));

            if (((AbilityBehavior)abilityInstance.AbilityBehavior).HasFlag(AbilityBehavior.NEEDS_CLEAR_TERRAIN))
            {
                // Clear terrain removes impassable hexes and the owner's own hex.
                hexesInRange = hexesInRange.Where(item => item.data.isPassable && (item != center)).ToList();
            }

            if (((AbilityBehavior)abilityInstance.AbilityBehavior).HasFlag(AbilityBehavior.NEEDS_VALID_TERRAIN))
            {
                hexesInRange = hexesInRange.Where(item => !item.data.hasObstacle).ToList();
            }

            if (((AbilityBehavior)abilityInstance.AbilityBehavior).HasFlag(AbilityBehavior.NEEDS_CLEAR_LINE_OF_SIGHT_EXCEPT_UNITS))
            {
                // A hex stays only when no hex on the line from the owner to it has an obstacle;
                // units don't block the line, as only hasObstacle is checked.
                hexesInRange = hexesInRange.Where(item => Stage.instance.board.HexGrid.
                                                            Line(center, item).
                                                            All(hex => !hex.data.hasObstacle)
                                                        ).ToList();
            }

            return hexesInRange;
        }

        public float ChanceToHit(Unit target)
        {
            // Returns -1 instead of a probability when the ability has no chance to hit, so
            // callers can tell that case apart from any real chance.
            return abilityInstance.HasChanceToHit ? abilityInstance.ChanceToHit(target) : -1;
        }
    }
}
