/*
 * Builds a UnitFilter describing which units an area effect should select, from parameters
 * evaluated against the ability context; unlike the action classes it returns the filter instead
 * of acting on units. GetParseConfig supplies defaults for most parameters, such as TEAM_ENEMY for
 * Teams, RANGE_CIRCLE for Kind, NONE for Flags and 0 for MinRadius, Random and Width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class UnitTargetHelper
    {
        private IDictionary<string, IExpression> attributes;

        public UnitTargetHelper(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public UnitFilter Execute(AbilityContext context)
        {
            // Center is optional; it may be a Unit, whose position is used, or a boxed Vector3,
            // and when null the filter's center is left unset.
            var center = attributes.GetObject("Center", context);
            var radius = attributes["Radius"].GetFloat(context);
            var minRadius = attributes["MinRadius"].GetFloat(context);
            // Teams, Kind and Flags are parsed as enum expressions and read back as integers, then
            // cast to their enum types without range checks.
            var team = (TeamFilter)attributes["Teams"].GetInt(context);
            // Source must evaluate to a Unit, defaulting to %SOURCE; its unit group becomes the
            // filter's reference team, and a null source throws here.
            var referenceTeam = ((Unit)attributes["Source"].GetObject(context)).unitGroup;
            var excludedUnits = (IList)attributes.GetObject("ExcludedUnits", context);
            var max = attributes["MaxTargets"].GetInt(context);
            var random = attributes["Random"].GetInt(context);
            var kind = (AOEKind)attributes["Kind"].GetInt(context);
            var width = attributes["Width"].GetFloat(context);

            // SourcePos accepts either a boxed Vector2 or Vector3, the latter losing z; any other
            // value, including null, leaves source empty and the filter's Source untouched.
            Vector2? source = null;
            var _source = attributes.GetObject("SourcePos", context);
            if (_source is Vector2) source = (Vector2)_source;
            if (_source is Vector3) source = (Vector2)((Vector3)_source);

            var unitFilterFlags = (UnitFilter.UnitFilterFlag)attributes["Flags"].GetInt(context);

            // CustomFilter is optional and is assigned to the filter as is, null included.
            var customFilter = (UnitFilterCustomFilter)attributes.GetObject("CustomFilter", context);

            var filter = new UnitFilter();
            filter.Kind = kind;
            filter.Width = width;
            if (center != null)
            {
                if (center is Unit) filter.SetCenter(((Unit)center).position);
                else filter.SetCenter((Vector3)center);
            }
            if (source != null) filter.Source = source.Value;
            filter.ReferenceTeam = referenceTeam;
            // Both radii are rounded to whole ranges, so a Radius of 2.6 gives Range 3 and a
            // MinRadius of 0.4 gives MinRange 0.
            filter.Range = Mathf.RoundToInt(radius);
            filter.MinRange = Mathf.RoundToInt(minRadius);
            filter.TeamFilter = team;
            // Excluded units are wrapped as a Unit list only when given; otherwise ExcludedUnits
            // keeps whatever the new filter starts with.
            if (excludedUnits != null) filter.ExcludedUnits = new GenericListWrapper<Unit>(excludedUnits);
            // MaxTargets is passed straight through; its parse default is -1.
            filter.Max = max;
            // Random is treated as a flag: any positive value sets RandomTargets, while 0 or
            // negatives clear it.
            filter.RandomTargets = random > 0;
            filter.UnitFilterFlags = unitFilterFlags;
            filter.customFilter = customFilter;

            return filter;
        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(UnitTargetHelper),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    { "Source", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%SOURCE"} },
                    { "SourcePos", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true} },
                    { "Center", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true} },
                    { "Radius", new ParseConfig { kind = "GENERIC_EXPRESSION"} },
                    { "MinRadius", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue = "0"} },
                    {
                        "Teams", new ParseConfig
                        {
                            kind = "ENUM_EXPRESSION",
                            extraParams = new List<object>{typeof(TeamFilter)},
                            defaultValue = Enum.GetName(typeof(TeamFilter), TeamFilter.TEAM_ENEMY)
                        }
                    },
                    { "ExcludedUnits", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true} },
                    { "MaxTargets", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue="-1"} },
                    { "Random", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue="0"} },
                    { "Width", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue="0"} },
                    {
                        "Kind", new ParseConfig
                        {
                            kind = "ENUM_EXPRESSION",
                            extraParams = new List<object>{typeof(AOEKind)},
                            defaultValue = Enum.GetName(typeof(AOEKind), AOEKind.RANGE_CIRCLE)
                        }
                    },
                    {
                        "Flags", new ParseConfig
                        {
                            kind = "ENUM_EXPRESSION",
                            extraParams = new List<object>{typeof(UnitFilter.UnitFilterFlag)},
                            defaultValue = Enum.GetName(typeof(UnitFilter.UnitFilterFlag), UnitFilter.UnitFilterFlag.NONE)
                        }
                    },
                    { "CustomFilter", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true} }
                }
            };
        }
    }
}
