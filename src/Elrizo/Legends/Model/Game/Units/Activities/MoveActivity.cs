/*
 * Moves a unit along a precomputed path of hex steps at a speed driven by its walk or run
 * animation curve, and can chain straight into a skill. Execute sets up facing, animation and the
 * first step's cost. Each Update turns the curve and a speed stat into a distance for the frame,
 * and FollowPath spends that distance across the waypoints it covers, charging each new step on
 * arrival. The activity ends on reaching the last step or through Interrupt, and both raise
 * UnitEndedActivity and stop the footstep sound.
 */
using DarkTonic.MasterAudio;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Utils;
using System;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Activities
{
    public class MoveActivity : Activity
    {
        /// <summary>
        /// Index in path.steps of the waypoint the unit is heading to; it equals the step count
        /// once the path is done.
        /// </summary>
        private int nextWaypoint;
        private Path path;
        private string nextSkillId;
        private ActivityOptions nextSkillOptions;
        private ActivityOptions options;
        private int actionPointsRequired;
        private EvaluateCurve evaluateCurve;
        private bool isRunning;
        private string animId;
        private PlaySoundResult movingSound = null;

        public MoveActivity()
        {
            isInterruptible = true;
        }

        public override void Execute(ActivityOptions options)
        {
            this.options = options;
            this.actionPointsRequired = 0;
            this.nextSkillId = ((ActivityOptionsMove)options).concatSkillId;
            this.nextSkillOptions = ((ActivityOptionsMove)options).concatSkillOptions;
            isExecuting = true;
            nextWaypoint = 0;
            path = ((ActivityOptionsMove)options).path;

            // Faces toward the first step, ignoring horizontal offsets of 0.05 or less so a
            // near-vertical move keeps the current facing; an xDelta of -0.3 sets isFlipped.
            if (path.steps.Count > 0)
            {
                float xDelta = path.steps[0].node.data.position.x - owner.position.x;
                if (Mathf.Abs(xDelta) > 0.05f)
                {
                    owner.isFlipped = Mathf.Sign(xDelta) == -1;
                }
            }

            // Run is used whenever the animation controller can play it, and isRunning then also
            // switches Update to the run speed stat.
            isRunning = owner.unitView.masterAnimationController.CanPlayAnimation("Run");
            animId = isRunning ? "Run" : "Walk";
            owner.unitView.PlayAnimation(animId);
            evaluateCurve = owner.unitView.masterAnimationController.GetAnimationCurve(animId);

            Events.instance.Raise(new UnitStartedActivity(owner, animId));

            // An empty path still raises the started event, then ends the activity at once with
            // no step charged.
            if (path.steps.Count == 0)
            {
                Debug.LogFormat("MoveAction with empty waypoints");
                End();
                Events.instance.Raise(new UnitEndedActivity(owner, animId));
                return;
            }

            // Charges the first step and tells the stage the unit is leaving its node before any
            // movement happens.
            Path.Step nextStep = path.steps[0];
            owner.ChargeStepCost(nextStep);
            Stage.instance.UnitLeavingNode(owner, nextStep);

            // Re-read after the two calls above, so that if they ended the activity the unit is
            // not flagged as moving.
            if (isExecuting)
            {
                DynamicGridObstacle2D.Instance.UpdateUnitObstacleStatus(owner, true);
            }
        }

        public override void Update()
        {
            evaluateCurve.Evaluate();
            float moveSpeed = owner.stats.GetStatValue("visualMoveSpeed");
            if(isRunning) moveSpeed = owner.stats.GetStatValue("visualRunSpeed");
            // Frame distance is the curve's change times the speed stat times the frame time; for
            // example, a delta of 1, a speed of 2 and 0.02 s give 0.04.
            float visualVelocity = evaluateCurve.GetEvaluatedValueDelta() * moveSpeed * Time.deltaTime;
            nextWaypoint = FollowPath(owner, path, nextWaypoint, visualVelocity);
            if (nextWaypoint < path.steps.Count)
            {
                float xDelta = path.steps[nextWaypoint].node.data.position.x - owner.position.x;
                if(Mathf.Abs(xDelta) > 0.05f)
                {
                    owner.isFlipped = Mathf.Sign(xDelta) == -1;
                }
                // PlayMovingSound starts the footsteps only once, because it keeps the result
                // until StopMovingSound clears it.
                if (isExecuting) PlayMovingSound();
            }
            else
            {
                // On arrival the unit is snapped to the final step and its hex is derived from
                // that position. End runs before the ended event and the chained skill, so the
                // skill starts after this activity has finished.
                owner.position = path.steps[path.steps.Count - 1].node.data.position;
                DynamicGridObstacle2D.Instance.UpdateUnitObstacleStatus(owner, false);
                owner.HexGridItem = Stage.instance.board.PointToHexItem(owner.position);
                End();

                //End activity
                Events.instance.Raise(new UnitEndedActivity(owner, animId));

                if (nextSkillId != null)
                {
                    owner.UseSkill(nextSkillId, nextSkillOptions);
                }
                StopMovingSound();
            }
        }

        private void PlayMovingSound()
        {
            if (movingSound == null)
            {
                movingSound = owner.PlaySound("walk", "krl_sfx_combatGeneric_softFootsteps_dirt");
            }
        }

        private void StopMovingSound()
        {
            if (movingSound != null)
            {
                MasterAudio.FadeSoundGroupToVolume(movingSound.ActingVariation.SoundGroupName, 0f, 0.2f);
                movingSound = null;
            }
        }

        /// <summary>
        /// Spends moveMagnitude across waypoints until it runs out or the path ends, and returns
        /// the new next-waypoint index. Distances are measured with perspective undone, and the
        /// step is reapplied with it. Example: 1.5 to spend and 1.0 to the next waypoint snaps the
        /// unit there, enters the node, charges the following step and moves 0.5 toward it. An
        /// exact match also snaps, since only a strictly smaller amount stops short.
        /// </summary>
        private int FollowPath(Unit unit, Path path, int nextWaypoint, float moveMagnitude)
        {        
            while (true)
            {
                Vector2 distance = (path.steps[nextWaypoint].node.data.position - owner.position).UndoGamePerspective();
                float distanceMagnitude = distance.magnitude;
                if (moveMagnitude < distanceMagnitude)
                {
                    Vector2 distanceNormalized = distance.normalized * moveMagnitude;
                    unit.position += distanceNormalized.ApplyGamePerspective();
                    break;
                }
                unit.position = path.steps[nextWaypoint].node.data.position;
                HexGridItem<GameHexGridItemData> prevHex = unit.HexGridItem;
                unit.HexGridItem = path.steps[nextWaypoint].node;

                // Arrival clears the moving flag and reports the entry with the previous hex
                // before the next step is charged.
                DynamicGridObstacle2D.Instance.UpdateUnitObstacleStatus(unit, false);
                Stage.instance.UnitEnteredNode(unit, prevHex);

                nextWaypoint++;

                //End of path
                if (nextWaypoint >= path.steps.Count) break;

                //Prepare next step
                if (isExecuting)
                {
                    Path.Step nextStep = path.steps[nextWaypoint];
                    owner.ChargeStepCost(nextStep);
                    Stage.instance.UnitLeavingNode(unit, nextStep);
                    // Charging or leaving can stop the activity, and the loop then halts at this
                    // node without moving on.
                    if (!isExecuting)
                        break;
                    DynamicGridObstacle2D.Instance.UpdateUnitObstacleStatus(unit, true);
                }

                //Continue remaining distance
                moveMagnitude -= distanceMagnitude;
            }

            return nextWaypoint;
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

        public override int ActionPointsRequired()
        {
            return actionPointsRequired;
        }

        /// <summary>
        /// Stops wherever the unit is, snapping it to the centre of the node under its position and
        /// re-deriving its hex; the chained skill is not used.
        /// </summary>
        public override void Interrupt()
        {
            StopMovingSound();
            DynamicGridObstacle2D.Instance.UpdateUnitObstacleStatus(owner, false);
            owner.position = PathfindingUtil.Inst.GetCenterOfNode(owner.position);
            owner.HexGridItem = Stage.instance.board.PointToHexItem(owner.position);
            End();
            //End activity
            Events.instance.Raise(new UnitEndedActivity(owner, animId));
        }

        /// <summary>
        /// With the WALKING_ENDS_TURN state on, available actions drop to 0; the stats-changed
        /// event is raised in either case.
        /// </summary>
        protected override void UpdateActionPoints()
        {
            if (owner.states.IsOn("WALKING_ENDS_TURN"))
            {
                owner.stats.SetStatValue("actionsAvailable", 0);
            }
            Events.instance.Raise(new UnitStatsChangedEvent(owner));
        }
    }

    public class ActivityOptionsAttack : ActivityOptions
    {
        public Vector3 targetPoint;

        public ActivityOptionsAttack()
        {

        }

        public ActivityOptionsAttack(Vector3 point)
        {
            targetPoint = point;
        }

        public ActivityOptionsAttack(Unit target)
        {
            this.AddUnit(target);
        }
    }

    /// <summary>
    /// Carries the path and an optional skill to use after arrival; MoveActivity skips the skill
    /// when the move is interrupted or the path is empty.
    /// </summary>
    public class ActivityOptionsMove : ActivityOptions
    {
        public bool canMove;
        public Path path;
        private string _concatSkillId;
        public string concatSkillId { 
            set => _concatSkillId = value;
            get => _concatSkillId;
        }
        public ActivityOptions concatSkillOptions;

        public ActivityOptionsMove()
        {

        }

        public ActivityOptionsMove(Path path)
        {
            this.path = path;
        }

        public void ConcatSkill(string skillId, ActivityOptionsAttack skillOptionsAttack)
        {
            this.concatSkillId = skillId;
            this.concatSkillOptions = skillOptionsAttack;
        }
    }
}
