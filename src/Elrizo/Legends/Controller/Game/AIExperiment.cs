using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game.AI;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Authoring.Scriptables.Game;
using Elrizo.Legends.Model.Game.Authoring.Scriptables.Game.Abilities;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.View.Game.Units;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game
{
    /// <summary>
    /// Scores every action the unit could take this turn and runs the best one, logging its
    /// reasoning when enabled.
    /// </summary>
    public class AIExperiment
    {
        /// <summary>
        /// Ranks are compared before utility, so any candidate with a higher rank beats every
        /// lower-ranked one, whatever their utilities.
        /// </summary>
        public const int RANK_PASS = 0;

        public const int RANK_MOVEMENT = 10;

        public const int RANK_WAIT = 15;

        public const int RANK_ACT = 20;

        /// <summary>
        /// Four empty lists are added in the constructor; nothing in this class reads them.
        /// </summary>
        private List<List<Vector3>> pathByAP;
        private AIDecisionScoreEvaluator passTurnEvaluator;

        public List<AIEvaluationLog> evaluationLogs = new List<AIEvaluationLog>();

        public static bool shouldWaitForInspector;
        public bool waitingForInspector;

        /// <summary>
        /// Data source that ignores the candidate and context and returns the same number every
        /// time.
        /// </summary>
        private class ConstantByCodeConsideration : AIConsiderationDataSource
        {
            private float value;

            public ConstantByCodeConsideration(float value)
            {
                this.value = value;
            }

            public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context,
                ref AIUtilityDebugConsideration considerationDebug)
            {
                return value;
            }
        }

        public AIExperiment()
        {
            pathByAP = new List<List<Vector3>>();
            pathByAP.Add(new List<Vector3>());
            pathByAP.Add(new List<Vector3>());
            pathByAP.Add(new List<Vector3>());
            pathByAP.Add(new List<Vector3>());

            // Fed a constant 1 through a linear curve, which gives the pass action a fixed
            // positive utility so there is always something selectable.
            passTurnEvaluator = new AIDecisionScoreEvaluator
            {
                weight = 1f,
                considerations = new List<AIConsideration>
                {
                    new AIConsideration
                    {
                        name = "PassTurnEvaluator",
                        responseCurve = new ResponseCurve(ResponseCurveType.Linear, new[] { 0f, 1f, 1f, 0f }),
                        dataSource = new ConstantByCodeConsideration(1),
                    }
                }
            };
        }

        /// <summary>
        /// Runs as a coroutine so it can yield each frame while the debug inspector holds it.
        /// Rendering is turned off during evaluation and back on at the end.
        /// </summary>
        public IEnumerable Check(Unit unit)
        {
            // Only logs; evaluation still goes ahead for a disabled or idle unit.
            if (unit.IsDisabled())
            {
                Debug.LogErrorFormat("AIEXPERIMENT: Tried to use ai on a disabled unit {0}", unit);
            }

            if (!unit.CanDoStuff())
            {
                Debug.LogWarningFormat("AIEXPERIMENT: AI was reached when it didn't have anything to do", unit);
            }

            if (shouldWaitForInspector)
            {
                waitingForInspector = true;
            }

            // The controllers below run selection calls for every candidate, so drawing is
            // suppressed while they are probed.
            InterfaceDataRepository.instance.disableRender = true;

            var logInfo = SROptions.Current.DefaultContainer.LogAIThinking;

            var allCandidates = new List<AIActionCandidate>();

            var skills = unit.skills;
            SkillActivityPointer defaultSkillPointer = null;

            // Collect move/skill interactions
            foreach (var kvp in skills)
            {
                var skill = kvp.Value;
                // The default activity is remembered even when it fails the filters below, because
                // the fallback walk needs it.
                if (skill.activity == unit.GetDefaultActivity())
                {
                    defaultSkillPointer = skill;
                }

                if (!skill.IsInteractive)
                {
                    continue;
                }

                if (!skill.CanExecute)
                {
                    continue;
                }

                // Skills that handle OnThink act as brains over the candidate list, not as
                // candidates themselves.
                if (skill.abilityInstance.ListensToEvent("OnThink"))
                {
                    continue;
                }

                var iFace = skill.activity.GetInterfaceInstance() as MoveAndSkillInterface;
                var controller = skill.activity.GetControllerInstance() as MoveAndSkillController;
                controller.ActivityId = skill.activityId;
                controller.SetInterface(iFace);
                if (iFace.TargetsUnits)
                {
                    foreach (var target in InterfaceDataRepository.instance.unitCandidates)
                    {
                        // Selecting the unit updates the shared repository, and
                        // canApplySkillOnSelectedUnit is read straight afterwards, so these two
                        // steps must stay in this order.
                        controller.OnSelectUnit(target.unitView);

                        if (InterfaceDataRepository.instance.canApplySkillOnSelectedUnit)
                        {
                            var actionCandidate = AIActionCandidate.Create();
                            actionCandidate.name = iFace.AbilityInstance.AbilityId;
                            actionCandidate.activityInterface = iFace;
                            actionCandidate.activityController = controller;
                            actionCandidate.target = target;
                            actionCandidate.rank = RANK_ACT;
                            if (iFace.AbilityInstance.Ability.Brain != null)
                            {
                                actionCandidate.utility = iFace.AbilityInstance.Ability.Brain.dse.Eval(ref actionCandidate, iFace.AbilityInstance.InstanceContext);
                            }
                            else
                            {
                                // A skill with no Brain still becomes a candidate, but its utility
                                // of 0 keeps it from ever being selected.
                                actionCandidate.utility = 0;
                            }

                            allCandidates.Add(actionCandidate);
                        }
                    }
                }
                else
                {
                    // Hex targets are not checked for validity, so every candidate hex becomes an
                    // action.
                    foreach (var hexCandidate in InterfaceDataRepository.instance.hexCandidates)
                    {
                        controller.OnSelectPoint(hexCandidate.data.position);

                        var actionCandidate = AIActionCandidate.Create();
                        actionCandidate.name = iFace.AbilityInstance.AbilityId;
                        actionCandidate.activityInterface = iFace;
                        actionCandidate.activityController = controller;
                        actionCandidate.targetPosition = hexCandidate.data.position;
                        actionCandidate.rank = RANK_ACT;
                        if (iFace.AbilityInstance.Ability.Brain != null)
                        {
                            actionCandidate.utility = iFace.AbilityInstance.Ability.Brain.dse.Eval(ref actionCandidate, iFace.AbilityInstance.InstanceContext);
                        }
                        else
                        {
                            actionCandidate.utility = 0;
                        }

                        allCandidates.Add(actionCandidate);
                    }
                }
            }

            // Set when at least one skill handles OnThink; any such skill then replaces the
            // default walk toward a target.
            var allSkillsTotallyHaveAIBrains = false;
            foreach (var kvp in skills)
            {
                if (kvp.Value.abilityInstance == null || !kvp.Value.abilityInstance.ListensToEvent("OnThink"))
                {
                    continue;
                }

                // Each brain receives the same list and may change it before ranking.
                var context = new AbilityContext();
                context.SetObject("UNIT", unit);
                context.SetObject("POSSIBLEACTIONS", allCandidates);
                context.SetObject("DEFAULTSKILLPOINTER", defaultSkillPointer);

                kvp.Value.abilityInstance.OnEvent("OnThink", context);

                allSkillsTotallyHaveAIBrains = true;
            }

            if (!allSkillsTotallyHaveAIBrains)
            {
                // A null default skill pointer would throw here, so a unit without a brain needs a
                // default activity.
                var iFace = defaultSkillPointer.activity.GetInterfaceInstance() as MoveAndSkillInterface;
                var controller = defaultSkillPointer.activity.GetControllerInstance() as MoveAndSkillController;
                controller.ActivityId = defaultSkillPointer.activityId;
                controller.SetInterface(iFace);

                // Ranged units walk only when no unit is in range; melee units always check for a
                // walk.
                if (iFace.IsMelee || InterfaceDataRepository.instance.unitCandidates.Count == 0)
                {
                    var targets = iFace.GetValidTargetsIgnoringRange(Stage.instance.units);
                    // Melee uses a range of 0, so the distance test below is always true and
                    // adjacency is decided by IsCloseToEnemy.
                    float attackRange = iFace.IsMelee ? 0 : iFace.CastRange;
                    if (targets.Count > 0)
                    {
                        // Only the first valid target is considered.
                        var target = targets[0];
                        if (HexCoord.Distance(target.HexGridItem.coord, iFace.Owner.HexGridItem.coord) >= attackRange)
                        {
                            var isCloseToEnemy = false;
                            if (iFace.IsMelee)
                            {
                                isCloseToEnemy = iFace.IsCloseToEnemy(iFace.Owner, target);
                            }

                            if (!isCloseToEnemy)
                            {
                                if (iFace.IsMelee)
                                {
                                    iFace.FindPathToUnit(target);
                                }
                                else
                                {
                                    iFace.FindPathToPoint(unit, target.HexGridItem);
                                }

                                // The pathfinding call leaves its result in the shared repository;
                                // an empty path adds no walk candidate.
                                var path = InterfaceDataRepository.instance.path;
                                if (path.steps.Count > 0)
                                {
                                    var actionCandidate = AIActionCandidate.Create();
                                    actionCandidate.name = "default_walk";
                                    actionCandidate.activityInterface = iFace;
                                    actionCandidate.activityController = controller;
                                    actionCandidate.pathNew = path;
                                    actionCandidate.rank = RANK_MOVEMENT;
                                    // Movement rank is below act, so a walk is chosen only when no
                                    // action candidate has a utility above the threshold.
                                    actionCandidate.utility = 1;
                                    actionCandidate.comment = $"{target}";
                                    actionCandidate.debug = new AIUtilityDebugAction()
                                    {
                                        name = actionCandidate.name,
                                        target = target,
                                        rank = actionCandidate.rank,
                                        considerations = new List<AIUtilityDebugConsideration>(),
                                        weightedUtility = actionCandidate.utility,
                                        compensatedUtility = actionCandidate.utility,
                                        rawUtility = actionCandidate.utility,
                                    };
                                    allCandidates.Add(actionCandidate);
                                }
                            }
                        }
                    }
                }
            }

            var passAction = AIActionCandidate.Create();
            passAction.name = "PassTurn";
            passAction.passTurn = true;
            passAction.rank = RANK_PASS;
            passAction.utility = passTurnEvaluator.Eval(ref passAction, null);
            allCandidates.Add(passAction);

            // Sorts by rank, then by utility, both descending.
            var rankedArr = allCandidates.OrderByDescending(arg => arg.rank).ThenByDescending(arg => arg.utility).ToList();

            // Candidates at 0.001 or below are skipped. The pass action's positive utility keeps
            // First from throwing.
            var selectedAction = rankedArr.First(candidate => candidate.utility > 0.001f);

            if (logInfo)
            {
                var debug = new StringBuilder();
                rankedArr.ForEach(obj =>
                {
                    if (obj.debug != null)
                    {
                        PrintDSEData(obj.debug, debug);
                    }
                    else
                    {
                        obj.AsString(debug);
                        debug.AppendLine();
                    }
                });

                Debug.LogFormat("AIEXPERIMENT: NEWAI\n{0}", debug.ToString());
            }

            if (SROptions.Current.DefaultContainer.LogAIThinking)
            {
                var log = new AIEvaluationLog
                {
                    unit = Stage.instance.initiative.ActiveUnit,
                    candidates = rankedArr,
                    selected = rankedArr.IndexOf(selectedAction),
                    turn = Mathf.RoundToInt(unit.stats.GetStatValue("turnsPlayed")),
                    actionNumber = Mathf.RoundToInt(unit.stats.GetStatValue("actionsTaken")),
                };
                evaluationLogs.Add(log);

                // Busy-waits one frame at a time until the inspector clears the flag. It happens
                // only when logging is on.
                while (waitingForInspector)
                    yield return null;
            }

            if (selectedAction.passTurn)
            {
                if (SROptions.Current.DefaultContainer.LogAIThinking)
                {
                    Debug.LogFormat("AIEXPERIMENT: Selected Pass Turn - Unit: {0}", unit);
                }
                Stage.instance.EndTurn();
            }
            else if (selectedAction.pathNew != null)
            {
                var moveOptions = new ActivityOptionsMove(selectedAction.pathNew);
                moveOptions.concatSkillId = null;
                moveOptions.concatSkillOptions = null;
                Stage.instance.initiative.ActiveUnit.UseSkill("Move", moveOptions);
            }
            else if (selectedAction.target != null)
            {
                if (SROptions.Current.DefaultContainer.LogAIThinking)
                {
                    Debug.LogFormat("AIEXPERIMENT: Selected {0} with target {1} - Unit: {2}", selectedAction.activityController.ActivityId, selectedAction.target, unit);
                }
                selectedAction.activityController.SetInterface(selectedAction.activityInterface);
                // The second identical call confirms the selection made by the first.
                selectedAction.activityController.OnSelectUnit(selectedAction.target.unitView, true);
                selectedAction.activityController.OnSelectUnit(selectedAction.target.unitView, true);
            }
            else
            {
                if (SROptions.Current.DefaultContainer.LogAIThinking)
                {
                    Debug.LogFormat("AIEXPERIMENT: Selected {0} with targetPosition {1} - Unit: {2}", selectedAction.activityController.ActivityId, selectedAction.targetPosition, unit);
                }
                selectedAction.activityController.SetInterface(selectedAction.activityInterface);
                // The first call previews the point and the second, with the flag set, commits it.
                selectedAction.activityController.OnSelectPoint((Vector2)selectedAction.targetPosition);
                selectedAction.activityController.OnSelectPoint((Vector2)selectedAction.targetPosition, true);
            }

            InterfaceDataRepository.instance.disableRender = false;
        }

        /// <summary>
        /// Appends one line for the action, then one tab-indented line for each consideration with
        /// its input and output.
        /// </summary>
        public static void PrintDSEData(AIUtilityDebugAction debug, StringBuilder builder)
        {
            builder.Append(
                $"r:{debug.rank:F1} - u:{debug.weightedUtility:F6} - act:{debug.name} [{debug.target}] - compensatedUtility:{debug.compensatedUtility:F6} - rawUtility:{debug.rawUtility:F6}\n");
            foreach (var consideration in debug.considerations)
            {
                builder.Append(
                    $"\tcons:{consideration.name} - source:{consideration.type} - I:{consideration.input:F6} - O:{consideration.output:F6}\n");
            }
        }

        /// <summary>
        /// Builds an evaluator that always yields the same constant score, scaled by weight.
        /// </summary>
        public static AIDecisionScoreEvaluator CreateConstantConsideration(float weight, string name)
        {
            return new AIDecisionScoreEvaluator
            {
                weight = weight,
                considerations = new List<AIConsideration>()
                {
                    new AIConsideration
                    {
                        name = name,
                        responseCurve = new ResponseCurve(ResponseCurveType.Linear, new[] {0f, 1f, 1f, 0f}),
                        dataSource = new ConstantByCodeConsideration(1f),
                    }
                }
            };
        }
    }
}
