/*
 * Scores an AI action candidate by counting the units in the shared affected-units list whose team
 * matches the selected relation to the acting unit. The count is mapped from the Min..Max span
 * onto 0..1 and written to a distance-style debug record. The list is not built here; it is
 * whatever InterfaceDataRepository holds at call time.
 */
using System.Collections.Generic;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI {
    public class UnitsAffectedConsideration : AIConsiderationDataSource {
        /// <summary>
        /// Expressions keyed as declared in GetParseConfig: Max has no default and Min defaults to
        /// 0.
        /// </summary>
        IDictionary<string, IExpression> attributes;

        public UnitsAffectedConsideration(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug) {
            Unit owner = actionCandidate.activityInterface.Owner;

            // TeamFilter is parsed as an enum expression and read back as its integer value.
            TeamFilter teamFilter = (TeamFilter) attributes["TeamFilter"].GetInt(context);
            int maxRange = attributes["Max"].GetInt(context);
            int minRange = attributes["Min"].GetInt(context);
            
            // Holds a unit count despite its name; for example, three affected units on the
            // matching team give 3.
            float distance = 0;
            foreach(Unit unit in InterfaceDataRepository.instance.affectedUnits) {
                if(Util.MatchesTeam(owner.unitGroup, unit.unitGroup, teamFilter)) {
                    distance++;
                }
            }
            
            // The count is the input, Min..Max its span and 0..1 the output span.
            float linearValue = Util.GeneralLerp(minRange, maxRange, 0, 1, distance);
            
            // The distance debug type is reused, so its distance field carries the count and
            // relativeDistance the score.
            considerationDebug.extraDebug = new DistanceToTargetConsideration.DistanceDebugConsideration {
                minRange = minRange,
                maxRange = maxRange,
                distance = distance,
                relativeDistance = linearValue,
            };
            return linearValue;
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig {
            	type = typeof(UnitsAffectedConsideration),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig> {
                    { "TeamFilter", new ParseConfig() {
                        kind = "ENUM_EXPRESSION",
                        extraParams = new List<object> {
                            typeof(TeamFilter)
                        },
                    } },
                    { "Max", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                    } },
                    { "Min", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "0"
                    } },
                },
            };
        }
    }
}
