/*
 * Sets board hexes passable or blocked according to the units on them, writing straight into each
 * hex's isPassable flag. A scene singleton, it listens to fight and entity events only while
 * enabled, but those handlers have empty bodies. Passability therefore changes only through
 * callers of UpdateUnitObstacleStatus, UnitRemoved or the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using UnityEngine;

public class DynamicGridObstacle2D : MonoSingleton<DynamicGridObstacle2D>
{
    public void OnEnable()
    {
        // Each listener added here has a matching removal in OnDisable, so a disabled instance
        // receives no events.
        Events.instance.AddListener<Elrizo.Legends.Model.Game.FightEndTurn>(FightEndTurnHandler);
        Events.instance.AddListener<EntityAddedEvent>(EntityAddedEventHandler);
        Events.instance.AddListener<EntityRemovedEvent>(EntityRemovedEventHandler);
        Events.instance.AddListener<FightStartedEvent>(FightStartedEventHandler);
        Events.instance.AddListener<FightEnded>(FightEndedHandler);
    }

    public void OnDisable()
    {
        Events.instance.RemoveListener<Elrizo.Legends.Model.Game.FightEndTurn>(FightEndTurnHandler);

        Events.instance.RemoveListener<EntityAddedEvent>(EntityAddedEventHandler);
        Events.instance.RemoveListener<EntityRemovedEvent>(EntityRemovedEventHandler);
        Events.instance.RemoveListener<FightStartedEvent>(FightStartedEventHandler);
        Events.instance.RemoveListener<FightEnded>(FightEndedHandler);
    }
    
    
    
    private void FightEndedHandler(FightEnded theEvent)
    {
    }
    
    
    private void EntityAddedEventHandler(EntityAddedEvent theEvent)
    {
    }
    
    /// <summary>
    /// A living unit is updated at once; a dead one only yields a frame and its hex is left
    /// unchanged. blockNodes is passed through as isWalkable, so true marks the hex passable.
    /// </summary>
    private IEnumerator StartUpdatingObstacleStatus(Unit unit, bool blockNodes)
    {
        if (!unit.states.IsOn("DEAD"))
        {
            UpdateUnitObstacleStatus(unit, blockNodes);
        }
        else
        {
            yield return 0;
        }
    }

    public struct UnitBlockingNode
    {
        public Unit unit;
        public bool blocking;
    }

    public void UpdateUnitObstacleStatus(Unit unit, bool isWalkable)
    {
        // Units with NO_COLLISION leave their hex untouched; units that do not block terrain make
        // it passable whatever value was asked for.
        if (!unit.states.IsOn("NO_COLLISION"))
        {
            if (!unit.IsBlockingTerrain)
            {
                isWalkable = true;
            }
            Stage.instance.board.PointToHexItem(new Point(unit.position.x, unit.position.y)).data.isPassable = isWalkable;
        }
    }

    private void EntityRemovedEventHandler(EntityRemovedEvent theEvent)
    {
    }
    
    public void UnitRemoved(Unit unit)
    {
        // Passing true frees the hex once the unit is gone, unless the unit has NO_COLLISION.
        UpdateUnitObstacleStatus(unit, true);

    }

    private void FightStartedEventHandler(FightStartedEvent theEvent)

    {
        FightEndTurnHandler(null);
    }

    public void FightEndTurnHandler(FightEndTurn theEvent)
    {
    }


    private void UpdateGraph(Unit unit, bool isWalkable)
    {
    }

    
    static float BoundsVolume (Bounds b) {
        // Abs keeps the volume positive when an odd number of size components are negative.
        return System.Math.Abs(b.size.x*b.size.y*b.size.z);
    }
}
