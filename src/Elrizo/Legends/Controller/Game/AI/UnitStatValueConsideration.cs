/*
 * Two utility considerations that score an AI action candidate from data on one unit.
 * UnitStatValueConsideration reads a stat of either the acting unit or the candidate's target. It
 * then either tests the stat against an exact value, giving 1 or 0, or places it within a Min..Max
 * span mapped onto 0..1. UnitStateOnConsideration returns 1 or 0 for whether a named state is on.
 * Both fill the debug record with what they compared, and a validator hook requires the stat
 * consideration to have an exact value or both range bounds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI {
    public class UnitStatValueConsideration : AIConsiderationDataSource {
        /// <summary>
        /// Optional expressions may be missing from this dictionary, which is why they are fetched
        /// with GetValueOrDefault and checked for null.
        /// </summary>
        private IDictionary<string, IExpression> attributes;

        public UnitStatValueConsideration(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug) {
            string statId = (string) attributes["Stat"].GetObject(context);
            // Owner defaults to 0, so the candidate's target is read unless the Owner expression
            // evaluates to true, which selects the unit performing the activity.
            Unit unit = Util.FloatToBool(attributes["Owner"].GetFloat(context)) ? actionCandidate.activityInterface.Owner : actionCandidate.target;
            IExpression min = attributes.GetValueOrDefault("Min");
            IExpression max = attributes.GetValueOrDefault("Max");
            IExpression exactValue = attributes.GetValueOrDefault("ExactValue");

            if(unit == null) {
                // A missing unit scores 0, and no debug data is written on this path.
                return 0;
            }

            float stat = unit.stats.GetStatValue(statId);

            // ExactValue takes precedence when present, even if Min and Max are also given.
            if(exactValue != null) {
                float statComparable = exactValue.GetFloat(context);
                // Compares with a small tolerance rather than exact float equality.
                bool statsMatch = Mathf.Approximately(stat, statComparable);
                considerationDebug.extraDebug = new UnitStatValueDebugConsideration {
                    statId = statId,
                    rawValue = stat,
                    exactValue = statComparable,
                    checksMatch = true,
                };
                return Util.BoolToFloat(statsMatch);
            }

            // Reached only without ExactValue, where GlobalValidate has required both Min and Max,
            // so neither is null here.
            float minVal = min.GetFloat(context);
            float maxVal = max.GetFloat(context);
            // The stat is the input, Min..Max its span and 0..1 the output span, so the stat's
            // place within the range becomes the score.
            float linearValue = Util.GeneralLerp(minVal, maxVal, 0, 1, stat);
            considerationDebug.extraDebug = new UnitStatValueDebugConsideration {
                statId = statId,
                rawValue = stat,
                min = minVal,
                max = maxVal,
                checksMatch = false,
            };
            return linearValue;
        }

        /// <summary>
        /// Debug record of one evaluation. checksMatch shows which branch filled it: true for the
        /// exact comparison and false for the range. Only that branch's fields are set.
        /// </summary>
        public class UnitStatValueDebugConsideration {
            public float rawValue;
            public float exactValue;
            public float min;
            public float max;
            public string statId;
            public bool checksMatch;
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig {
            	type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig> {
                    { "Stat", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                    } },
                    { "Min", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        optional = true
                    } },
                    { "Max", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        optional = true
                    } },
                    { "ExactValue", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        optional = true
                    } },
                    { "Owner", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
                        defaultValue = "0"
                    } },
                },
                validate = GlobalValidate,
            };
        }

        /// <summary>
        /// Hooked in as the ParseConfig validate callback and given the built instance as arg4. It
        /// throws when neither ExactValue nor both Min and Max exist, so GetData never reaches the
        /// range branch with a missing bound.
        /// </summary>
        private static void GlobalValidate(ParseConfig arg1, string arg2, Dictionary<string, IExpression> arg3, object arg4) {
            UnitStatValueConsideration instance = (UnitStatValueConsideration) arg4;
            // has to be either exact value or range
            if(instance.attributes.GetValueOrDefault("ExactValue") == null) {
                if(instance.attributes.GetValueOrDefault("Min") == null || instance.attributes.GetValueOrDefault("Max") == null) {
                    throw new Exception("UnitStatValue needs either exactvalue or (min and max) defined");
                }
            }
        }
    }

    public class UnitStateOnConsideration : AIConsiderationDataSource {
        private IDictionary<string, IExpression> attributes;

        public UnitStateOnConsideration(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug) {
            // The value read is a state id, despite the variable being named for stats.
            string statId = (string) attributes["State"].GetObject(context);
            Unit unit = Util.FloatToBool(attributes["Owner"].GetFloat(context)) ? actionCandidate.activityInterface.Owner : actionCandidate.target;

            if(unit == null) {
                return 0;
            }
            bool checkVal = unit.states.IsOn(statId);
            float floatVal = Util.BoolToFloat(checkVal);
            // Reuses the stat debug record with exactValue fixed at 1, since the check asks only
            // whether the state is on.
            considerationDebug.extraDebug = new UnitStatValueConsideration.UnitStatValueDebugConsideration {
                statId = statId,
                rawValue = floatVal,
                exactValue = 1,
                checksMatch = true,
            };
            return floatVal;
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig {
            	type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig> {
                    { "State", new ParseConfig() {
                        kind = "GENERIC_EXPRESSION",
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
