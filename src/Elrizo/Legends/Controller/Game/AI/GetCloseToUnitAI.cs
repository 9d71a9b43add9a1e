/*
 * Generates AI move candidates that bring a unit toward each valid target, and scores each one
 * with a named brain. Execute reads the unit, the shared candidate list and the ability from its
 * attribute expressions. It then sets up the ability's move-and-skill interface and controller and
 * asks the interface which stage units are valid targets, whatever their range. For each target
 * not on the owner's own hex, it finds a path, cuts the path where it would come nearer than
 * MinDistance, and appends a candidate with a brain-computed utility.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI {
    public class GetCloseToUnitAI : AbilityAction {
        /// <summary>
        /// Parsed attribute expressions keyed by the names declared in GetParseConfig, each
        /// evaluated against the context passed to Execute.
        /// </summary>
        private IDictionary<string, IExpression> attributes;

        public GetCloseToUnitAI(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context) {
            Unit owner = (Unit) attributes["Unit"].GetObject(context);
            List<AIActionCandidate> possibleActions = (List<AIActionCandidate>) attributes["PossibleActions"].GetObject(context);
            AbilityInstance ability = (AbilityInstance) attributes["Ability"].GetObject(context);
            
            int minDistance = Mathf.RoundToInt(attributes.GetFloat("MinDistance", context));
            string brainId = (string) attributes.GetObject("BrainId", context);
        
            Activity activity = owner.skills[ability.AbilityId].activity;

            MoveAndSkillInterface aiActivityIface = activity.GetInterfaceInstance() as MoveAndSkillInterface;
            MoveAndSkillController aiActivityController = activity.GetControllerInstance() as MoveAndSkillController;
            // The controller gets the activity id and its interface before any candidate refers to
            // it, and every candidate from this call shares this one pair.
            aiActivityController.ActivityId = activity.activityId;
            aiActivityController.SetInterface(aiActivityIface);

            // get all other units from stage
            List<Unit> units = Stage.instance.units;
        
            // Range is ignored because these candidates exist to close distance to targets that
            // may be out of reach now.
            IList<Unit> reachableTargets = aiActivityIface.GetValidTargetsIgnoringRange(units);

            foreach(Unit target in reachableTargets) {
                // check if target is already in range
                if(HexCoord.Distance(target.HexGridItem.coord, aiActivityIface.Owner.HexGridItem.coord) < 1) {
                    // A distance below 1 only holds when target and owner share a hex, so only
                    // that case is skipped and adjacent targets still get a path.
                    continue;
                }
                aiActivityIface.FindPathToUnit(target);
                // FindPathToUnit leaves its result in the shared repository, so the path is read
                // right after the call and before the next search.
                Path path = InterfaceDataRepository.instance.path;
                
                // trim path, stop early if pathfinding wants to go closer than minDistance
                for(int i = 0; i < path.steps.Count; i++) {
                    if(HexCoord.Distance(path.steps[i].node.coord, target.HexGridItem.coord) < minDistance) {
                        // Example: with MinDistance 2 and step hexes at distances 4, 3, 1, 0 from
                        // the target, the loop stops at index 2 and removes steps 2 and 3. The
                        // move then ends 3 hexes away. With MinDistance 0 no distance falls below
                        // it, so the path stays whole.
                        path.steps.RemoveRange(i, path.steps.Count - i);
                        break;
                    }
                }

                // A path trimmed to nothing, because every step was too close, adds no candidate.
                if(path.steps.Count > 0) {
                    AIActionCandidate candidate = AIActionCandidate.Create();
                    candidate.name = "GetCloseToUnitAI";
                    candidate.activityInterface = aiActivityIface;
                    candidate.activityController = aiActivityController;
                    candidate.target = target;
                    candidate.pathNew = path;
                    candidate.rank = 10;
                    candidate.comment = target.ToString();
                    AIBrain selectedBrain = aiActivityIface.AbilityInstance.Ability.brains.GetValueOrDefault(brainId);
                    if(selectedBrain == null) {
                        // A BrainId not found among the ability's brains aborts the whole pass
                        // with an exception rather than skipping this target.
                        throw new Exception("Could not load brain " + brainId);
                    }
                    // Eval takes the candidate by ref and scores it in the ability instance's own
                    // context, not in the context given to Execute.
                    candidate.utility = selectedBrain.dse.Eval(ref candidate, aiActivityIface.AbilityInstance.InstanceContext);
                    possibleActions.Add(candidate);
                }
            }
        }

        public static ParseConfig GetParseConfig() {
            // MinDistance defaults to 0, which keeps whole paths, while BrainId has no default and
            // must be supplied.
            return new ParseConfig {
            	type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig> {
                    { "Unit", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "%UNIT",
                    } },
                    { "PossibleActions", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "%POSSIBLEACTIONS",
                    } },
                    { "Ability", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "%ABILITY",
                    } },
                    { "MinDistance", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "0"
                    } },
                    { "BrainId", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                    } },
                },
            };
        }
    }
}
