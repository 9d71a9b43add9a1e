/*
 * Describes typed parameter declarations, each an expression with a declared kind, and turns them
 * into a new AbilityContext. Every expression is evaluated against a caller's context and stored
 * under its name with the matching typed setter.
 */
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class ParamTypesDefinitions
    {
        public IDictionary<string, ParamType> parameters;

        public ParamTypesDefinitions(IDictionary<string, ParamType> parameters)
        {
            this.parameters = parameters;
        }

        public class ParamType
        {
            public ParamTypeEnum type;
            public IExpression value;
        }
        /// <summary>
        /// FIELD_INT is an alias of FIELD_INTEGER, so both select the same case below.
        /// </summary>
        public enum ParamTypeEnum : long {
            FIELD_FLOAT,
            FIELD_INTEGER,
            FIELD_EXPRESSION,
            FIELD_OBJECT,
            FIELD_STRING,
            FIELD_INT = FIELD_INTEGER
        }
    }

    public class ParamsToCurrentAbilityContext
    {
        public static AbilityContext Instantiate(AbilityContext context, ParamTypesDefinitions parameters)
        {
            // The result starts empty and unlinked; the caller's context is used only to evaluate
            // the expressions, not copied into the result.
            AbilityContext result = new AbilityContext();
            foreach (KeyValuePair<string,ParamTypesDefinitions.ParamType> param in parameters.parameters)
            {
                string param_name = param.Key;
                IExpression param_value = param.Value.value;
                ParamTypesDefinitions.ParamTypeEnum param_type = param.Value.type;
                switch (param_type)
                {
                    case ParamTypesDefinitions.ParamTypeEnum.FIELD_FLOAT:
                        result.SetFloat(param_name, param_value.GetFloat(context));
                        break;
                    case ParamTypesDefinitions.ParamTypeEnum.FIELD_INTEGER:
                        result.SetInt(param_name, param_value.GetInt(context));
                        break;
                    // Expression and object parameters are both stored as whatever GetObject
                    // returns.
                    case ParamTypesDefinitions.ParamTypeEnum.FIELD_EXPRESSION:
                        result.SetObject(param_name, param_value.GetObject(context));
                        break;
                    case ParamTypesDefinitions.ParamTypeEnum.FIELD_OBJECT:
                        result.SetObject(param_name, param_value.GetObject(context));
                        break;
                }
            }

            return result;
        }
    }
}
