/*
 * Coroutines that walk a unit along an array of waypoints frame by frame, play its walk or run
 * animation, turn it to face where it is going, and invoke a callback once it stands on the last
 * point. Both movers build a per-frame step from the unit's speed stat, an optional animation
 * curve and Time.deltaTime. They pass that step to FollowPath, which moves the unit and updates
 * the waypoint index together. The flock variant pauses while a party member holds the next
 * waypoint's hex and marks the hex under the unit impassable while it travels. The plain variant
 * instead sets the unit's obstacle status before the walk and clears it after.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Metagame {
    public class CinematicUtils {
        /// <summary>
        /// Compares each member's HexGridItem with the target hex by reference and returns true on
        /// the first match; an empty party yields false.
        /// </summary>
        private bool TargetHexOccupiedByPartyMember(List<Unit> party, Vector3 targetPos, HexGridItem<GameHexGridItemData> targetHexItem) {
            bool anyPartyMemberOnTargetHex = false;
            foreach(Unit member in party) {
                if(member.HexGridItem == targetHexItem) {
                    anyPartyMemberOnTargetHex = true;
                    break;
                }
            }
            return anyPartyMemberOnTargetHex;
        }

        /// <summary>
        /// The path must be non-empty, because its last element is read before the delay starts,
        /// and callbackMethod must be non-null, because it is invoked without a check.
        /// </summary>
        public IEnumerator MoveUnitOnPathWithFlock(float delayBeforeStart, List<Unit> party, Unit unit, Vector3[] path, bool isRunning, Action callbackMethod) {
            var endpoint = path[path.Count() - 1];
            yield return new WaitForSeconds(delayBeforeStart);

            // Stopping and then starting the clip restarts it from the beginning even if it was
            // already playing.
            var animationController = unit.unitView.masterAnimationController.GetAnimationController(isRunning ? "Run" : "Walk");
            if (animationController != null) {
                animationController.StopAnimation();
                animationController.StartAnimation();
            }

            int nextWaypoint = 0;
            EvaluateCurve evaluateCurve = unit.unitView.masterAnimationController.GetAnimationCurve(isRunning ? "Run" : "Walk");
            bool isFlipped = unit.isFlipped;
            var speed = isRunning ? unit.stats.GetStatValue("visualMoveSpeed") : unit.stats.GetStatValue("visualRunSpeed");

            // This flag lets a unit that has waited 0.3 s for one blocked hex push on through it.
            // It is cleared only when the next waypoint maps to a different hex, so the unit waits
            // at most once for the same hex in a row.
            bool exitedByTriggerTimer = false;
            HexGridItem<GameHexGridItemData> oldTargetHexItem = null;

            while (nextWaypoint < path.Length) {
                // This time is taken on every outer pass, so the 0.3 s measured below counts only
                // the frames spent inside the wait loop for the current waypoint.
                var exitTriggerTimmer = Time.time;
                HexGridItem<GameHexGridItemData> targetHexItem = null;

                if (path.Count() > 0) {
                    targetHexItem = PathfindingUtil.Inst.GetHexaItemFromPosition(path[nextWaypoint]);
                    if (targetHexItem != oldTargetHexItem) {
                        exitedByTriggerTimer = false;
                        oldTargetHexItem = targetHexItem;
                    }
                }

                // Example: a party member stands on the next hex, so the unit shows IdleStatic and
                // yields one frame at a time until the hex is free or more than 0.3 s have passed;
                // after that the flag lets it move on even if the hex is still taken.
                while (!exitedByTriggerTimer && path.Count() > 0 && TargetHexOccupiedByPartyMember(party, path[nextWaypoint], targetHexItem)) {
                    animationController = unit.unitView.masterAnimationController.GetAnimationController("IdleStatic");
                    if (animationController != null) {
                        animationController.StopAnimation();
                        animationController.StartAnimation();
                    }

                    yield return new WaitForEndOfFrame();

                    if (Time.time - exitTriggerTimmer > 0.3f) {
                        exitedByTriggerTimer = true;
                        break;
                    }
                }

                if (path.Count() <= 0)
                    break;

                // The wait loop swapped in IdleStatic, so the movement clip is restarted only when
                // it is not already playing, which leaves an ongoing walk uninterrupted.
                animationController = unit.unitView.masterAnimationController.GetAnimationController(isRunning ? "Run" : "Walk");
                if (animationController != null && !animationController.IsPlaying) {
                    animationController.StopAnimation();
                    animationController.StartAnimation();
                }

                if (evaluateCurve != null) {
                    evaluateCurve.Evaluate();
                }

                // Example: a curve delta of 1.5, speed 2 and deltaTime 0.02 give a step of 0.06
                // this frame; without a curve the factor is 1.
                var moveMagnitude = (evaluateCurve != null ? evaluateCurve.GetEvaluatedValueDelta() : 1) * speed * Time.deltaTime;
                nextWaypoint = FollowPath(unit, path, nextWaypoint, moveMagnitude);
                if (nextWaypoint < path.Length) {
                    var directionX = path[nextWaypoint].x - unit.position.x;
                    // The 0.05 dead zone keeps the current facing on near-vertical moves; a
                    // negative horizontal offset means the waypoint lies to the left and flips the
                    // unit.
                    if (Mathf.Abs(directionX) > 0.05f) {
                        isFlipped = Mathf.Sign(directionX) == -1;
                        unit.isFlipped = isFlipped;
                    }
                    // The hex held so far is freed before the hex under the new position is
                    // claimed, so this loop keeps at most one hex marked impassable for the unit.
                    if (unit.HexGridItem != null) {
                        unit.HexGridItem.data.isPassable = true;
                    }
                    unit.HexGridItem = PathfindingUtil.Inst.GetHexaItemFromPosition(unit.position);
                    if (unit.HexGridItem != null) {
                        unit.HexGridItem.data.isPassable = false;
                    }
                }
                else {
                    // On the final step the held hex is released and no new hex is claimed.
                    if (unit.HexGridItem != null) {
                        unit.HexGridItem.data.isPassable = true;
                    }
                }
                yield return new WaitForEndOfFrame();
                targetHexItem = null;
            }

            // Snaps the unit exactly onto the last waypoint and refreshes its hex, whose
            // passability is left as it is.
            if (path.Count() > 0) {
                unit.position = path[path.Length - 1];
                unit.HexGridItem = PathfindingUtil.Inst.GetHexaItemFromPosition(unit.position);
            }
            else {
                unit.HexGridItem = PathfindingUtil.Inst.GetHexaItemFromPosition(unit.position);
                unit.position = PathfindingUtil.Inst.GetHexOffsetPositionByHexItem(unit.HexGridItem);
            }

            callbackMethod.Invoke();
        }

        /// <summary>
        /// This version has no party avoidance and no per-hex passability. The path must be
        /// non-empty, because its last element is read after the loop.
        /// </summary>
        public IEnumerator MoveUnitOnPath(Unit unit, Vector3[] path, bool isRunning, Action callbackMethod) {
            // A random delay of 0 to 0.75 s staggers units that are started in the same frame.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0, 0.75f));

            // Obstacle status is set to true here and set back to false only once the unit has
            // reached the end of the path.
            MonoSingleton<DynamicGridObstacle2D>.Instance.UpdateUnitObstacleStatus(unit, true);
            var animationController = unit.unitView.masterAnimationController.GetAnimationController(isRunning ? "Run" : "Walk");
            if (animationController != null) {
                animationController.StopAnimation();
                animationController.StartAnimation();
            }

            int nextWaypoint = 0;
            EvaluateCurve evaluateCurve = unit.unitView.masterAnimationController.GetAnimationCurve(isRunning ? "Run" : "Walk");
            bool isFlipped = unit.isFlipped;
            var speed = isRunning ? unit.stats.GetStatValue("visualMoveSpeed") : unit.stats.GetStatValue("visualRunSpeed");
            while (nextWaypoint < path.Length) {
                if (evaluateCurve != null) {
                    evaluateCurve.Evaluate();
                }

                var moveMagnitude = (evaluateCurve != null ? evaluateCurve.GetEvaluatedValueDelta() : 1) * speed * Time.deltaTime;
                nextWaypoint = FollowPath(unit, path, nextWaypoint, moveMagnitude);
                if (nextWaypoint < path.Length) {
                    var directionX = path[nextWaypoint].x - unit.position.x;
                    if (Mathf.Abs(directionX) > 0.05f) {
                        isFlipped = Mathf.Sign(directionX) == -1;
                        unit.isFlipped = isFlipped;
                    }

                }
                yield return new WaitForEndOfFrame();
            }

            unit.position = path[path.Length - 1];
            unit.HexGridItem = PathfindingUtil.Inst.GetHexaItemFromPosition(unit.position);
            MonoSingleton<DynamicGridObstacle2D>.Instance.UpdateUnitObstacleStatus(unit, false);

            callbackMethod.Invoke();
        }

        /// <summary>
        /// Moves the unit by moveMagnitude along the path and carries any leftover distance on to
        /// later waypoints. Returns the index of the waypoint still to be reached, or path.Length
        /// at the end. nextWaypoint must be below path.Length.
        /// </summary>
        private int FollowPath(Unit unit, Vector3[] path, int nextWaypoint, float moveMagnitude) {
            while (true) {
                // Distance is measured after UndoGamePerspective and the step is converted back
                // with ApplyGamePerspective, so speed applies in that unprojected space.
                var delta = (((Vector2)path[nextWaypoint]) - unit.position).UndoGamePerspective();
                var distanceToNextWaypoint = delta.magnitude;
                // Example: with a step of 1.0 and the next waypoint 0.4 away, the unit snaps to it
                // with 0.6 left; if the following waypoint is 2.0 away, it moves 0.6 toward it and
                // that index is returned. A step equal to the distance also snaps and advances.
                if (moveMagnitude < distanceToNextWaypoint) {
                    var movement = delta.normalized * moveMagnitude;
                    var newPosition = unit.position + movement.ApplyGamePerspective();
                    unit.position = newPosition;
                    return nextWaypoint;
                }
                unit.position = path[nextWaypoint];
                nextWaypoint++;

                if (nextWaypoint >= path.Length) {
                    return nextWaypoint;
                }
                moveMagnitude -= distanceToNextWaypoint;
            }
        }
    }
}
