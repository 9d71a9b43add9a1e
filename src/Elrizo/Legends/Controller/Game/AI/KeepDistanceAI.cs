/*
 * Adds movement candidates that step a unit one hex farther from each candidate unit while keeping
 * that unit within its default activity's cast range. For each unit in InterfaceDataRepository's
 * candidate list, it filters the repository's reachable walkable hexes. It then asks the activity
 * interface for a path to each hex and reads the resulting path back from the repository. Every
 * nonempty path becomes an AIActionCandidate with a fixed rank of 20 and utility of 10, appended
 * to the PossibleActions list taken from the context. All candidates share one interface instance
 * and one controller instance.
 */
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
    public class KeepDistanceAI : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public KeepDistanceAI(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            var unit = (Unit) attributes["Unit"].GetObject(context);

            var possibleActions = (List<AIActionCandidate>) attributes["PossibleActions"].GetObject(context);

            var ability = (AbilityInstance) attributes["Ability"].GetObject(context);

            // Once the unit's walkSpeedUsed stat rounds to anything but zero, no candidates are
            // added at all.
            if (Mathf.RoundToInt(unit.stats.GetStatValue("walkSpeedUsed")) != 0)
            {
                return;
            }

            var activity = unit.GetDefaultActivity();
            // Both casts use as, so a default activity that does not supply a
            // MoveAndSkillController leaves it null and the ActivityId assignment below throws.
            var activityInterface = activity.GetInterfaceInstance() as MoveAndSkillInterface;
            var activityController = activity.GetControllerInstance() as MoveAndSkillController;
            
            activityController.ActivityId = activity.activityId;
            activityController.SetInterface(activityInterface);
            
            var data = InterfaceDataRepository.instance;

            foreach (var possibleUnit in data.unitCandidates)
            {
                var reachables = data.reachableHexes;
                var distanceToTarget = HexCoord.Distance(unit.HexGridItem.coord, possibleUnit.HexGridItem.coord);
                var maxRange = Mathf.RoundToInt(activityInterface.CastRange);
            
                // A hex qualifies when it is at most one step from the unit, still within cast
                // range of the target, and farther from the target than the unit now stands; the
                // unit's own hex counts at distance 0. Example: with the target 2 away and cast
                // range 4, a neighbor 3 away qualifies, but one 2 away or 5 away does not. A hex
                // that qualifies for two targets yields two candidates.
                foreach (var item in reachables.walkables.Where(item =>
                    HexCoord.Distance(item.coord, unit.HexGridItem.coord) <= 1
                    && HexCoord.Distance(item.coord, possibleUnit.HexGridItem.coord) <= maxRange
                    && HexCoord.Distance(item.coord, possibleUnit.HexGridItem.coord) > distanceToTarget
                    ))
                {
                    // The code reads the path from the shared repository right after this call, so
                    // these two steps must stay together and in this order.
                    activityInterface.FindPathToPoint(unit, item);

                    
                    Path path = InterfaceDataRepository.instance.path;

                    // An empty step list adds no candidate for this hex.
                    if (path.steps.Count > 0)
                    {
                        AIActionCandidate act = AIActionCandidate.Create();
                        act.name = "KeepDistanceAI";
                        act.activityInterface = activityInterface;
                        act.activityController = activityController;
                        act.pathNew = path;
                        act.rank = 20;
                        act.comment = "KEEPING DISTANCE TO " + possibleUnit;
                        act.utility = 10;
                        possibleActions.Add(act);
                    }
                }
            }
        }
        
        /// <summary>
        /// Unit, PossibleActions and Ability fall back to %-prefixed default values when the rule
        /// data omits them, and Base defaults to 1.
        /// </summary>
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
                    {"Base", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "1"}},
                }
            };
        }
    }
}
