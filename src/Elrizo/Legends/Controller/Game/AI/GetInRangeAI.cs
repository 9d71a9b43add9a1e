/*
 * Generates AI move candidates for each hex the unit can walk to, and scores each one with a named
 * brain. Execute sets up the ability's move-and-skill interface and controller, then walks the
 * walkable hexes held in the shared InterfaceDataRepository. For each hex it finds a path from the
 * owner. Any path with steps becomes a candidate that carries the hex's position instead of a
 * target unit. It is then appended to the PossibleActions list taken from the context.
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
    public class GetInRangeAI : AbilityAction {
        /// <summary>
        /// Parsed attribute expressions keyed by the names declared in GetParseConfig.
        /// </summary>
        private IDictionary<string, IExpression> attributes;

        public GetInRangeAI(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context) {
            Unit owner = (Unit) attributes["Unit"].GetObject(context);
            List<AIActionCandidate> possibleActions = (List<AIActionCandidate>) attributes["PossibleActions"].GetObject(context);
            AbilityInstance ability = (AbilityInstance) attributes["Ability"].GetObject(context);
            
            string brainId = (string) attributes.GetObject("BrainId", context);
        
            Activity activity = owner.skills[ability.AbilityId].activity;

            MoveAndSkillInterface aiActivityIface = activity.GetInterfaceInstance() as MoveAndSkillInterface;
            MoveAndSkillController aiActivityController = activity.GetControllerInstance() as MoveAndSkillController;
            aiActivityController.ActivityId = activity.activityId;
            // The controller receives its activity id and interface before the loop because every
            // candidate made below shares this one pair.
            aiActivityController.SetInterface(aiActivityIface);

            // The walkable set is not computed here; it is whatever the shared repository holds
            // when Execute runs.
            foreach(HexGridItem<Battlechest.Common.Game.Gameboard.GameHexGridItemData> testItem in InterfaceDataRepository.instance.reachableHexes.walkables) {
                aiActivityIface.FindPathToPoint(owner, testItem);
                // The search writes its result into the shared repository, so the path is read
                // immediately after each call and before the next one replaces it.
                Path path = InterfaceDataRepository.instance.path;

                // Hexes whose path has no steps add no candidate.
                if(path.steps.Count > 0) {
                    AIActionCandidate candidate = AIActionCandidate.Create();
                    candidate.name = "GetInRangeAI";
                    candidate.activityInterface = aiActivityIface;
                    candidate.activityController = aiActivityController;
                    // No target unit is assigned here; UnitsSurroundingTargetConsideration uses
                    // this position as its center when a candidate has no target.
                    candidate.targetPosition = testItem.data.position;
                    candidate.pathNew = path;
                    candidate.rank = 10;
                    candidate.comment = $"HexCandidate: {testItem.coord}";
                    AIBrain selectedBrain = aiActivityIface.AbilityInstance.Ability.brains.GetValueOrDefault(brainId);
                    if(selectedBrain == null) {
                        // A BrainId missing from the ability's brains stops the whole pass with an
                        // exception.
                        throw new Exception("Could not load brain " + brainId);
                    }
                    // Scored in the ability instance's own context rather than the one passed to
                    // Execute.
                    candidate.utility = selectedBrain.dse.Eval(ref candidate, aiActivityIface.AbilityInstance.InstanceContext);
                    possibleActions.Add(candidate);
                }
            }
        }

        public static ParseConfig GetParseConfig() {
            // Unlike GetCloseToUnitAI there is no MinDistance parameter, and BrainId has no
            // default.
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
                    { "BrainId", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                    } },
                },
            };
        }
    }
}
