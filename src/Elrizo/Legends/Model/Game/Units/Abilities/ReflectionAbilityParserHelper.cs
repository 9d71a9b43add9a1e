/*
 * Builds a ParseConfig for a type from attributes on its fields. Each non-public instance field
 * tagged with AbilityParseFieldAttribute becomes a named parameter whose kind, optional flag and
 * default come from that attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [AttributeUsage(AttributeTargets.Field)]
    public class AbilityParseFieldAttribute : Attribute
    {
        public string Id { get; set; }
        public string Kind { get; set; }
        public bool optional { get; set; }
        public string defaultValue { get; set; }
    }

    public class ReflectionAbilityParserHelper
    {
        public ParseConfig GetParseConfig<T>()
        {
            Type type = typeof(T);
            ParseConfig config = new ParseConfig();
            config.returnExpression = false;
            config.type = type;
            config.parameters = new Dictionary<string, ParseConfig>();
            // Only non-public instance fields are scanned, so tagged public or static fields are
            // ignored.
            foreach (var info in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(info => info.GetCustomAttribute<AbilityParseFieldAttribute>() != null))
            {
                AbilityParseFieldAttribute attributeInfo = info.GetCustomAttribute<AbilityParseFieldAttribute>();
                ParseConfig paramConfig = new ParseConfig();
                paramConfig.kind = attributeInfo.Kind;
                paramConfig.optional = attributeInfo.optional;
                paramConfig.defaultValue = attributeInfo.defaultValue;
                // Add throws ArgumentException if two fields share an Id, and
                // ArgumentNullException if an Id is null.
                config.parameters.Add(attributeInfo.Id, paramConfig);
            }
            return config;
        }
    }
}
