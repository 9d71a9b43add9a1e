/*
 * Describes how one value is parsed: its target type or kind, nested named parameters, an optional
 * default, whether an expression is returned, and a validation callback.
 */
using System;
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Common.Parsers
{
    public class ParseConfig
    {
        public Type type;
        public string kind;
        public Dictionary<String, ParseConfig> parameters;
        public List<Object> extraParams;
        public bool returnExpression = true;
        public string defaultValue;
        public bool optional;
        public string description;
        public Action<ParseConfig, string, Dictionary<string, Elrizo.Legends.Model.Game.Units.Abilities.IExpression>, object> validate;
    }
}
