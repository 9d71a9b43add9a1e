/*
 * Maps world positions to hex items on the board held by Stage.instance and answers pathfinding
 * questions about them. Paths come from the shared PathFinder, with hex-step distance as both cost
 * and estimate, and are turned back into world positions. Nearest-hex searches either grow rings
 * around a point or scan a radius around the active unit, falling back to the raw position with z
 * zero. Which hexes are acceptable is decided by PathConstraint objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Battlechest.Common.Game;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.PathFinderUtil;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;
using UnityEngine.Rendering;
using Graphics = UnityEngine.Graphics;

public class PathfindingUtil
{
    static PathfindingUtil inst;
    /// <summary>
    /// Created on first access and then reused for every later call.
    /// </summary>
    public static PathfindingUtil Inst {
        get {
            if (inst == null) {
                inst = new PathfindingUtil();
            }
            return inst;
        }
    }

    public HexGridItem<GameHexGridItemData> GetHexaItemFromPosition(Vector2 position)
    {
        return Stage.instance.board.PointToHexItem(new Point(position.x, position.y));
    }
    
    public bool IsHexItemValid(HexGridItem<GameHexGridItemData> item)
    {
        // A hex counts as valid only when it is both passable and active.
        return item.data.isPassable && item.isActive;
    }
    
    /**
     * Returns list containing the node positions from the current position to the destination position
     **/
    public List<Vector3> FindPathVector(Vector3 origin, Vector3 target)
    {
        HexGridItem<GameHexGridItemData> originHex = Stage.instance.board.PointToHexItem((Point)origin);
        HexGridItem<GameHexGridItemData> targetHex = Stage.instance.board.PointToHexItem((Point)target);
        // Each hex on the path becomes its center position.
        return FindPathVector(originHex, targetHex).Select(item => (Vector3)item.data.position).ToList();
    }

    public List<HexGridItem<GameHexGridItemData>> FindPathVector(HexGridItem<GameHexGridItemData> origin, HexGridItem<GameHexGridItemData> target)
    {
        Func<HexGridItem<GameHexGridItemData>, HexGridItem<GameHexGridItemData>, int> dist = Distance;
        Func<HexGridItem<GameHexGridItemData>, HexGridItem<GameHexGridItemData>, int> euclidDist = Estimate;
        
        // The pathfinder's result is reversed and its leading entry then dropped, so the first hex
        // of the reversed list is never returned; an empty result comes back unchanged.
        var path = PathFinder<GameHexGridItemData>.FindPath(origin, target, dist, euclidDist).ReverseEx().ToList();
        if (path.Count > 0)
        {
            path.RemoveAt(0);
        }

        return path;
    }
    
    
    public int Distance(HexGridItem<GameHexGridItemData> tile1, HexGridItem<GameHexGridItemData> tile2)
    {
        // The cost between neighbouring hexes is their hex distance, so each step costs one.
        return HexCoord.Distance(tile1.coord, tile2.coord);
    }

    public int Estimate(HexGridItem<GameHexGridItemData> tile, HexGridItem<GameHexGridItemData> destTile)
    {
        // The estimate is that same hex distance, which cannot exceed the real step count when
        // every step costs one.
        return HexCoord.Distance(tile.coord, destTile.coord);
    }

    public HexGridItem<GameHexGridItemData> GetHexItemByWorldPosition(float x, float y)
    {
        return Stage.instance.board.PointToHexItem(new Point(x, y));
    }

    public Vector2 GetHexOffsetPositionByHexItem(HexGridItem<GameHexGridItemData> item)
    {
        return new Vector2(item.offsetCoord.col, item.offsetCoord.row);
    }

    public Vector3 GetNearestPointNodePosition(Vector2 position, PathConstraint constraint = null)
    {
        Elrizo.Legends.Model.Game.Units.Unit activeUnit = Stage.instance.initiative.ActiveUnit;

        HexGridItem<GameHexGridItemData> hexItem = Stage.instance.board.PointToHexItem(new Point(position.x, position.y));
        // A null constraint accepts the hex under the point without checking it.
        if (constraint == null || constraint.PassConstraint(hexItem))
        {
            return new Vector3(hexItem.data.position.x,hexItem.data.position.y, 0);            
        }
        else
        {
            // Rings 1 to 9 are searched outward and the first passing hex wins, so a nearer ring
            // always beats a farther one.
            for (int i = 1; i < 10;++i)
            {
                IEnumerable<HexGridItem<GameHexGridItemData>> ring = Stage.instance.board.HexGrid.GetHexsInRing(hexItem, i);
                
                foreach (HexGridItem<GameHexGridItemData> innerHexItems in ring)
                {
                    if (constraint.PassConstraint(innerHexItems))
                    {
                        return new Vector3(innerHexItems.data.position.x, innerHexItems.data.position.y, 0);
                    }
                }
            }
        }
        // If nothing within nine rings passes, the raw position is returned with z zero.
        return new Vector3(position.x, position.y, 0);
    }
    
    public Vector3 GetNearestPointNodePosition(Vector2 position, Vector2 center, int radius, bool needsWalkable)
    {
        Elrizo.Legends.Model.Game.Units.Unit activeUnit = Stage.instance.initiative.ActiveUnit;

        HexGridItem<GameHexGridItemData> unitHexItem = Stage.instance.board.PointToHexItem(new Point(activeUnit.position.x, activeUnit.position.y));
        HexGridItem<GameHexGridItemData> hexItem = Stage.instance.board.PointToHexItem(new Point(position.x, position.y));
        // The search area is every hex within radius steps of the active unit's hex, not of the
        // given position.
        List<HexGridItem<GameHexGridItemData>> innerCircle = Stage.instance.board.HexGrid.GetHexsInRange(unitHexItem, radius);
        HexGridItem<GameHexGridItemData> newTarget = null;
        if (innerCircle.Contains(hexItem))
        {
            // The requested hex is taken as is when it lies in range and is passable, or when
            // walkability is not required.
            if ((needsWalkable && hexItem.data.isPassable) || !needsWalkable)
                return new Vector3(hexItem.data.position.x,hexItem.data.position.y, 0);            
        }

        
        int minDist = Int32.MaxValue;
        foreach (HexGridItem<GameHexGridItemData> innerHexItem in innerCircle)
        {
            // Otherwise the in-range hex nearest the target wins, skipping the unit's own hex; the
            // strict comparison keeps the first found among ties. Example: radius 2 with a target
            // four steps away in a straight line picks a hex two steps from the target.
            if (innerHexItem != unitHexItem &&
                Stage.instance.board.HexGrid.Distance(hexItem, innerHexItem) < minDist)
            {
                if ((needsWalkable && innerHexItem.data.isPassable) || !needsWalkable)
                {
                    minDist = Stage.instance.board.HexGrid.Distance(hexItem, innerHexItem);
                    newTarget = innerHexItem;
                }
            }
        }

        if(newTarget!=null)
            return new Vector3(newTarget.data.position.x,newTarget.data.position.y, 0); 
        // With no acceptable hex in range, the raw position comes back with z zero.
        return new Vector3(position.x,position.y, 0);
    }

    public bool IsNodeWalkable(Vector3 targetWorldPos)
    {
        // This overload reports isPassable, while the Vector2 overload below reports isActive.
        return Stage.instance.board.PointToHexItem(new Point(targetWorldPos.x,targetWorldPos.y)).data.isPassable;
    }
    
    public Vector3 GetCenterOfNode(Vector3 targetWorldPos)
    {
        return (Vector3) Stage.instance.board.PointToHexItem(new Point(targetWorldPos.x, targetWorldPos.y)).data.position;
    }

    public bool IsNodeWalkable(Vector2 point)
    {
        return Stage.instance.board.PointToHexItem(new Point(point.x, point.y)).isActive;
    }
    
    public bool IsOutsideEncounter(Vector2 point)
    {
       float nodeRadius = .5f;
       var r= Stage.instance.board.PointToHexItem(new Point(point.x, point.y));
     
       // Squared distances avoid a square root: a point 0.6 units from the hex center gives 0.36,
       // above 0.25, so it counts as outside. A point with no hex under it is outside too.
       if (r == null || (r.data.position - point).sqrMagnitude > nodeRadius*nodeRadius) return true;
        return false;                

    }
    /// <summary>
    /// The plane through the origin with normal Vector3.back is the z = 0 plane.
    /// </summary>
    Plane XYPlane = new Plane(Vector3.back, Vector3.zero);
    public Vector3 GetMousePositionOnXYPlane()
    {
        float enter;
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // A ray parallel to the plane or pointing away from it misses, returning Vector3.zero,
        // which looks the same as a hit at the origin.
        if (XYPlane.Raycast(ray, out enter))
        {
            var hitPoint = ray.GetPoint(enter);
            hitPoint.z = 0;
            return hitPoint;
        }
        return Vector3.zero;
    }
    
    
    public class PathConstraint
    {
        /// <summary>
        /// The base rule accepts any passable hex.
        /// </summary>
        public virtual bool PassConstraint(HexGridItem<GameHexGridItemData> item)
        {
            return item.data.isPassable;
        }
    }

    public class CustomPathConstraint : PathConstraint
    {
        public override bool PassConstraint(HexGridItem<GameHexGridItemData> item)
        {
            Elrizo.Legends.Model.Game.Units.Unit activeUnit = Stage.instance.initiative.ActiveUnit;
            for (int i = 0, j = Stage.instance.units.Count; i < j; i++)
            {
                Elrizo.Legends.Model.Game.Units.Unit unit = Stage.instance.units[i];
                // A hex fails when a living unit stands on it or when it is missing from
                // hexCandidates; the candidate test sits inside the unit loop, so it applies only
                // while a living unit exists. The base passability check is not used here.
                if (!unit.states.IsOn("DEAD") && (unit.HexGridItem == item || !InterfaceDataRepository.instance.hexCandidates.Contains(item)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
