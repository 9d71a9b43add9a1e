/*
 * Pushes a unit a number of hexes in one direction over a short, fixed time.
 * KnockbackActivityOptions carries the direction, the strength and the animation. Execute plays
 * the animation, builds the list of hexes between the unit and the destination and sets a speed so
 * the whole distance takes 0.15 seconds. Update then moves the unit toward the next hex each frame
 * and reports each leave and each entry to the Stage, whose handlers may end the activity; the
 * push stops at the last hex or before an impassable one. Interrupt snaps the unit back onto the
 * hex it last entered.
 */
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Utils;
using UnityEngine;
using Elrizo.Battlechest.Common.Hexes;
using System.Linq;
using Elrizo.Battlechest.Common.Game.Gameboard;
using System.Collections.Generic;
using System;
using Elrizo.Battlechest.Common;

namespace Elrizo.Legends.Model.Game.Units.Activities
{
    public class KnockbackActivityOptions : ActivityOptions
    {
        public int direction;
        public int strength = 0;
        /// <summary>
        /// Used when the two-argument constructor is called.
        /// </summary>
        public string animation = "TakeDamage";

        public KnockbackActivityOptions(int direction, int strength)
        {
            this.direction = direction;
            this.strength = strength;
        }

        public KnockbackActivityOptions(int direction, int strength, string animation)
        {
            this.direction = direction;
            this.strength = strength;
            this.animation = animation;
        }
    }
    public class KnockbackActivity : Activity
    {
        private float speed;
        private int direction;
        private int strength;
        private string animation;
        private int displacementRemaining;

        private int targetNodeIndex;
        List<HexGridItem<GameHexGridItemData>> nodes = new List<HexGridItem<GameHexGridItemData>>();

        public KnockbackActivity()
        {
            // Lets Interrupt below run when something stops the push.
            isInterruptible = true;
        }

        public override void Execute(ActivityOptions options)
        {
            // The list and the index are reused across executions, so they are reset first.
            nodes.Clear();

            targetNodeIndex = 0;
            isExecuting = true;

            KnockbackActivityOptions knockbackOptions = (KnockbackActivityOptions)options;
            direction = knockbackOptions.direction;
            strength = knockbackOptions.strength;

            owner.unitView.PlayAnimation(knockbackOptions.animation);
            Events.instance.Raise(new UnitStartedActivity(owner, knockbackOptions.animation, null));

            float timeDuration = 0.15f;

            GameHexGrid<GameHexGridItemData> grid = Stage.instance.board.HexGrid;
            HexGridItem<GameHexGridItemData> destination = grid.GetHexInDirection(owner.HexGridItem, direction, strength);

            // Uses the hex actually returned rather than strength, so the node list may hold fewer
            // than strength hexes.
            int distance = HexCoord.Distance(destination.coord, owner.HexGridItem.coord);

            #region calculate node list
            // Nodes start at distance 1, so nodes[0] is the first hex beyond the owner and the
            // owner's own hex is never in the list.
            for(int i = 1; i <= distance; i++)
            {
                HexGridItem<GameHexGridItemData> node = grid.GetHexInDirection(owner.HexGridItem, direction, i);
                nodes.Add(node);
            }
            #endregion

            float pixelsDistance = (Vector2.Distance(destination.data.position, owner.HexGridItem.data.position));
            // Example: a destination 150 units away gives 1000 units per second, covered in 0.15
            // seconds no matter how many hexes lie between.
            speed = pixelsDistance / timeDuration;

            // With nothing to move through, or a blocked first hex, the push ends before any
            // movement; the end event always says "TakeDamage", whatever animation was played.
            if (nodes.Count == 0 || !nodes[0].data.isPassable)
            {
                End();
                Events.instance.Raise(new UnitEndedActivity(owner, "TakeDamage"));
                return;
            }

            // Announcing the leave can trigger reactions that end this activity, which is checked
            // right after.
            Stage.instance.UnitLeavingNode(owner, new Path.Step { node = nodes[0], accumulatedCost = 0, costsAP = 0 }, false);
            if (!isExecuting)
            {
                Debug.LogErrorFormat("Knockback interrupted before it started: THIS IS AN ERROR KNOCKBACK CANT BE INTERRUPTED WHEN LEAVING");
                return;
            }

            displacementRemaining = strength;
        }

        public override void Update()
        {
            // The current hex and the target hex are marked impassable every frame so no other
            // unit can take them while this one passes.
            owner.HexGridItem.data.isPassable = false;

            HexGridItem<GameHexGridItemData> movingTo = nodes[targetNodeIndex];
            movingTo.data.isPassable = false;

            Vector2 destination = movingTo.data.position;

            
            // Direction and length are worked out without the game perspective and the step is
            // converted back afterwards, so the speed is even in every direction on screen.
            Vector2 normalized3D = (Vector2Extensions.UndoGamePerspective(destination - owner.position));
            float magintudeDistance = normalized3D.magnitude;
            normalized3D = normalized3D.normalized;

            Vector2 movement = normalized3D * (speed * Time.deltaTime);
            movement = Vector2Extensions.ApplyGamePerspective(movement);

            Vector2 newPosition = owner.position + movement;

            // Snaps onto the hex when the remaining distance is shorter than one frame's movement,
            // so the unit never overshoots it.
            if (Vector2.Distance(newPosition, destination) < movement.magnitude)
            {
                HexGridItem<GameHexGridItemData> previousHex = owner.HexGridItem;

                newPosition = destination;
                owner.position = newPosition;
                // The hex being left is freed before the unit is moved onto the new one.
                owner.HexGridItem.data.isPassable = true;
                owner.HexGridItem = movingTo;
                targetNodeIndex++;
                HexGridItem<GameHexGridItemData> next = null;
                 
                // Entering a hex may end the activity, so the state is read again before any
                // further move.
                Stage.instance.UnitEnteredNode(owner, previousHex);

                if (!isExecuting)
                {
                    
                }
                else
                {
                    if (targetNodeIndex < nodes.Count)
                    {
                        next = nodes[targetNodeIndex];
                        // A blocked next hex stops the push on the current hex.
                        if (!next.data.isPassable)
                        {
                            next = null;
                        }
                    }
                }

                if (!isExecuting)
                {
                    Debug.LogFormat("Knockback Interrupted");
                    return;
                }

                if (next == null)
                {
                    End();
                    Events.instance.Raise(new UnitEndedActivity(owner, "TakeDamage"));
                    return;
                }

                // Each further hex is announced as left before the unit starts moving to it.
                Stage.instance.UnitLeavingNode(owner, new Path.Step { node = next, accumulatedCost = 0, costsAP = 0 }, false);
                if (!isExecuting)
                {
                    Debug.LogErrorFormat("Knockback interrupted before it started: THIS IS AN ERROR KNOCKBACK CANT BE INTERRUPTED WHEN LEAVING");
                    return;
                }
            }
            else
            {
                owner.position = newPosition;
            }
        }

        public override void Interrupt()
        {
            End();
            // A unit still between two hexes frees the hex it was moving to.
            if (owner.position != owner.HexGridItem.data.position && targetNodeIndex < nodes.Count)
            {
                nodes[targetNodeIndex].data.isPassable = true;
            }
            // Puts the unit back on its current hex's position, so it never stays between two
            // hexes.
            owner.position = owner.HexGridItem.data.position;
            Events.instance.Raise(new UnitEndedActivity(owner, "TakeDamage"));
        }

        public override void HandleViewEvent(string stringParam)
        {
        }

        public override ActivityInterface GetInterfaceInstance()
        {
            return null;
        }
        public override ActivityController GetControllerInstance()
        {
            return null;
        }

        /// <summary>
        /// Being pushed costs the unit no action points.
        /// </summary>
        public override int ActionPointsRequired()
        {
            return 0;
        }

    }
}
