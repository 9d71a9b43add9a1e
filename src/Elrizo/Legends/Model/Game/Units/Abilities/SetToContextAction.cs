using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using UnityEngine;
using static ParamTypesDefinitions;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    /// <summary>
    /// Stores a value under a key in a chosen AbilityContext so later steps can read it back; Type
    /// picks how Value is evaluated.
    /// </summary>
    [GenerateParserHelper]
    public class SetToContextAction : AbilityAction
    {
        public IExpression contextExpression;
        public IExpression keyExpression;
        public IExpression valueExpression;
        public IExpression typeExpression;

        public SetToContextAction(IDictionary<string, IExpression> attributes)
        {
            contextExpression = attributes.GetValueOrDefault("Context", null);
            keyExpression = attributes.GetValueOrDefault("Key", null);
            valueExpression = attributes.GetValueOrDefault("Value", null);
            typeExpression = attributes.GetValueOrDefault("Type", null);
        }

        public override void Execute(AbilityContext context)
        {
            var contextDestination = (AbilityContext)contextExpression.GetObject(context);
            var key = (string)keyExpression.GetObject(context);
            // Type is parsed as an enum name and read back as its integer; it defaults to
            // FIELD_FLOAT.
            var type = (ParamTypeEnum)typeExpression.GetInt(context);

            switch (type)
            {
                // Floats are stored without rounding.
                case ParamTypeEnum.FIELD_FLOAT:
                    var valueFloat = valueExpression.GetFloat(context);
                    contextDestination.SetFloat(key, valueFloat);
                    break;
                case ParamTypeEnum.FIELD_INT:
                    // GetInt is called on the value, so the int path does not go through the float
                    // read.
                    var valueInt = valueExpression.GetInt(context);
                    contextDestination.SetInt(key, valueInt);
                    break;
                // Strings and arbitrary objects share the object slot, so a later read of either
                // type must use the object accessor.
                case ParamTypeEnum.FIELD_STRING:
                case ParamTypeEnum.FIELD_OBJECT:
                    var valueString = valueExpression.GetObject(context);
                    contextDestination.SetObject(key, valueString);
                    break;
                // Any other type is ignored silently and nothing is stored.
                default: break;
            }
        }

        public static ParseConfig GetParseConfig()
        {
            ParseConfig parseConfig = new ParseConfig
            {
                type = typeof(SetToContextAction),
                returnExpression = false,
            };
            parseConfig.parameters = new Dictionary<string, ParseConfig>
            {
                { "Context", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                }},
                { "Key", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                }},
                { "Value", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                }},
                { "Type", new ParseConfig
                {
                    kind = ParserKind.ENUM_EXPRESSION,
                    extraParams = new List<object>() {typeof(ParamTypeEnum)},
                    defaultValue = Enum.GetName(typeof(ParamTypesDefinitions.ParamTypeEnum), ParamTypesDefinitions.ParamTypeEnum.FIELD_FLOAT),
                }},
            };

            return parseConfig;
        }
    }

}
