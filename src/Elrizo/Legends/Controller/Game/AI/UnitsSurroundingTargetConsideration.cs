/*
 * Scores an AI action candidate by counting stage units that pass a team-and-range filter around a
 * chosen center, then mapping that count from the Min..Max span onto 0..1. The center is the
 * acting unit's position, the target unit's position, or, for candidates without a target, the
 * candidate's target position. A UnitFilter is configured with that center, the rounded Range and
 * MinRange, and the team relation. Each unit in Stage.instance.units is then tested against it.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI {
    public class UnitsSurroundingTargetConsideration : AIConsiderationDataSource {
        /// <summary>
        /// Expressions keyed as declared in GetParseConfig: TeamFilter, Max and Range have no
        /// default, while Min, MinRange and Owner default to 0.
        /// </summary>
        private IDictionary<string, IExpression> attributes;

        public UnitsSurroundingTargetConsideration(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug) {
            Unit owner = actionCandidate.activityInterface.Owner;

            Vector3 center;
            if(Util.FloatToBool(attributes["Owner"].GetFloat(context))) {
                center = owner.position;
            } else {
                // Without a target unit the candidate's targetPosition is used, which is what hex
                // candidates from GetInRangeAI carry.
                center = actionCandidate.target != null ? (Vector3) actionCandidate.target.position : actionCandidate.targetPosition;
            }
            float range = attributes["Range"].GetFloat(context);
            float rangeMin = attributes["MinRange"].GetFloat(context);
            TeamFilter teamFilter = (TeamFilter) attributes["TeamFilter"].GetInt(context);
            int minRange = attributes["Min"].GetInt(context);
            int maxRange = attributes["Max"].GetInt(context);
            
            UnitFilter unitFilter = new UnitFilter();
            // Team matching is relative to the acting unit's group, even when the center is the
            // target.
            unitFilter.ReferenceTeam = actionCandidate.activityInterface.Owner.unitGroup;
            unitFilter.SetCenter(center);
            // Mathf.RoundToInt rounds halves to the even neighbour, so a Range of 2.5 becomes 2
            // while 3.5 becomes 4.
            unitFilter.Range = Mathf.RoundToInt(range);
            unitFilter.MinRange = Mathf.RoundToInt(rangeMin);
            unitFilter.TeamFilter = teamFilter;
            
            // Holds a unit count despite its name; no unit is excluded here, so the owner and the
            // target count whenever they pass the filter.
            float distance = 0;
            foreach(Unit unit in Stage.instance.units) {
                if(unitFilter.PassesFilter(unit)) {
                    distance++;
                }
            }
            
            // Example: with Min 0 and Max 4, a count of 2 sits halfway through the input span.
            float linearValue = Util.GeneralLerp(minRange, maxRange, 0, 1, distance);
            
            // Reuses the distance debug record, with the count in its distance field and the score
            // in relativeDistance.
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
            	type = typeof(UnitsSurroundingTargetConsideration),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig> {
                    { "TeamFilter", new ParseConfig() {
                        kind = "ENUM_EXPRESSION",
                        extraParams = new List<object> {
                            typeof(TeamFilter)
                        },
                    } },
                    { "Min", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "0"
                    } },
                    { "Max", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                    } },
                    { "Range", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                    } },
                    { "MinRange", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "0"
                    } },
                    { "Owner", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "0"
                    } },
                },
            };
        }
    }
}
