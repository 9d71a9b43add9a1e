/*
 * Adds movement candidates for any walkable reachable hex within MaxDistance of a unit, each
 * scored by the AI brain named by BrainId on the ability. Like the keep-distance actions, it
 * returns early once the unit has used walk speed, and it binds the default activity's controller
 * to its interface before pathing. Each hex's path is read back from InterfaceDataRepository after
 * FindPathToPoint. Only nonempty paths become candidates, appended to PossibleActions with rank
 * 20. Scores are kept as the brain returns them, with no comparison against staying put.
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
    public class RetreatIfWeakAI : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public RetreatIfWeakAI(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            var unit = (Unit) attributes["Unit"].GetObject(context);

            var possibleActions = (List<AIActionCandidate>) attributes["PossibleActions"].GetObject(context);

            var ability = (AbilityInstance) attributes["Ability"].GetObject(context);

            var brainId = (string) attributes.GetObject("BrainId", context);
            // The call passes 1 as the fallback value. With a MaxDistance of 2, hexes 0, 1 or 2
            // steps from the unit pass, including its own hex at 0.
            var maxDistance = attributes.GetFloat("MaxDistance", context, 1);
            
            // A unit that has already used walk speed gets no retreat candidates and never reaches
            // the brain lookup below.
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

            // Filtered lazily, so the distance test runs only while the loop below enumerates the
            // hexes.
            var possiblePositions = data.reachableHexes.walkables
                .Where(item =>HexCoord.Distance(item.coord, unit.HexGridItem.coord) <= maxDistance);
            
            AIBrain brain = ability.Ability.brains.GetValueOrDefault(brainId);
            
            if (brain == null)
            {
                // A BrainId with no matching brain on the ability stops the whole action with an
                // exception instead of adding nothing.
                throw new Exception("Could not load brain "+brainId);
            }
            
            // Scored at the unit's current position with no path, and it is not added to
            // PossibleActions.
            AIActionCandidate aract = AIActionCandidate.Create();
            aract.name = "RetreatIfWeakAI";
            aract.activityInterface = activityInterface;
            aract.activityController = activityController;
            aract.targetPosition = unit.HexGridItem.data.position;
            aract.rank = 20;
            aract.utility = brain.dse.Eval(ref aract,activityInterface.AbilityInstance.InstanceContext);
                    
            foreach (var item in possiblePositions)
            {
                // The path is read from the shared repository right after this call, so these two
                // steps must stay in order.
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
                    act.comment = "RETREAT";
                    // Eval receives the candidate by ref after the path and other fields are set,
                    // so any field it reads must be filled in before this line.
                    act.utility = brain.dse.Eval(ref act,activityInterface.AbilityInstance.InstanceContext);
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
                    {"MaxDistance", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION"}},
                    {"PossibleActions", new Model.Common.Parsers.ParseConfig {kind ="GENERIC_EXPRESSION", defaultValue ="%POSSIBLEACTIONS"}},
                    {"Ability", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY"}},
                    {"BrainId", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION"}},
                }
            };
        }
    }
}
