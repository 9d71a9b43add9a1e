/*
 * Adds one-step movement candidates for a unit and scores each with an AI brain's decision
 * evaluator, zeroing any move that does not beat staying put. It skips units that have already
 * used walk speed and binds the default activity's controller to its interface. It then looks up
 * the brain named by BrainId on the ability. A baseline candidate at the unit's current position
 * is scored first. Then every walkable reachable neighbor with a nonempty path is scored and
 * appended to PossibleActions, while the baseline itself is never added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Controller.Game.AI
{
    public class KeepDistanceAI2 : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public KeepDistanceAI2(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            var unit = (Unit) attributes["Unit"].GetObject(context);

            var possibleActions = (List<AIActionCandidate>) attributes["PossibleActions"].GetObject(context);

            var ability = (AbilityInstance) attributes["Ability"].GetObject(context);

            // BrainId has no default in GetParseConfig, and a name with no matching brain on the
            // ability throws below.
            var brainId = (string) attributes.GetObject("BrainId", context);
            
            if (Mathf.RoundToInt(unit.stats.GetStatValue("walkSpeedUsed")) != 0)
            {
                return;
            }

            var activity = unit.GetDefaultActivity();
            var activityInterface = activity.GetInterfaceInstance() as MoveAndSkillInterface;
            var activityController = activity.GetControllerInstance() as MoveAndSkillController;
            
            activityController.ActivityId = activity.activityId;
            activityController.SetInterface(activityInterface);
            
            var data = InterfaceDataRepository.instance;
            var candidates = data.unitCandidates;

            // Exactly one step away, so the unit's own hex is excluded. The query is lazy and is
            // evaluated while the loop below enumerates it.
            var mySpotCandidates = data.reachableHexes.walkables
                .Where(item => HexCoord.Distance(item.coord, unit.HexGridItem.coord) == 1);
            
            AIBrain brain = ability.Ability.brains.GetValueOrDefault(brainId);
            
            // This check runs only after the walk-speed test, so a unit that has already moved
            // never throws here.
            if (brain == null)
            {
                throw new Exception("Could not load brain "+brainId);
            }
            
            // Baseline for staying in place: it has a target position but no path, and its score
            // is the bar every move must beat.
            AIActionCandidate aract = AIActionCandidate.Create();
            aract.name = "KeepDistanceAI2";
            aract.activityInterface = activityInterface;
            aract.activityController = activityController;
            aract.targetPosition = unit.HexGridItem.data.position;
            aract.rank = 20;
            // Eval takes the candidate by ref, so it can change fields on the candidate as well as
            // return the score.
            aract.utility = brain.dse.Eval(ref aract,activityInterface.AbilityInstance.InstanceContext);
                    
            foreach (var item in mySpotCandidates)
            {
                activityInterface.FindPathToPoint(unit, item);
                    
                Path path = InterfaceDataRepository.instance.path;

                if (path.steps.Count > 0)
                {
                    AIActionCandidate act = AIActionCandidate.Create();
                    act.name = "KeepDistanceAI2";
                    act.activityInterface = activityInterface;
                    act.activityController = activityController;
                    act.pathNew = path;
                    act.rank = 20;
                    act.comment = "KEEPING DISTANCE";
                    act.utility = brain.dse.Eval(ref act,activityInterface.AbilityInstance.InstanceContext);
                    // Ties count as not better. Example: if staying scores 0.6, a move scoring 0.6
                    // or 0.5 is zeroed, while one scoring 0.7 keeps 0.7. Zeroed moves are still
                    // added, with the debug weightedUtility cleared to match.
                    if (act.utility <= aract.utility)
                    {
                        act.utility = 0;
                        act.debug.weightedUtility = 0;
                    }
                    possibleActions.Add(act);
                } 
            }
        }
        
        public static Model.Common.Parsers.ParseConfig GetParseConfig()
        {
            return new Model.Common.Parsers.ParseConfig
            {
                type = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, Model.Common.Parsers.ParseConfig> {
                    {"Unit", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%UNIT"}},
                    {"PossibleActions", new Model.Common.Parsers.ParseConfig {kind ="GENERIC_EXPRESSION", defaultValue ="%POSSIBLEACTIONS"}},
                    {"Ability", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY"}},
                    {"BrainId", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION"}},

                }
            };
        }
    }
}
