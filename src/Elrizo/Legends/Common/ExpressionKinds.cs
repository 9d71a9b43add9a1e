namespace Elrizo.Legends.Common
{
    /// <summary>
    /// Parse kinds for ParseConfig.kind: each value is a key of the ability parser's
    /// parseFunctions.
    /// </summary>
    public static class ExpressionKinds
    {
        public const string action_list_expression = "ACTION_LIST_EXPRESSION";
        public const string custom_params_expression = "CUSTOM_PARAMS_EXPRESSION";
        public const string enum_expression = "ENUM_EXPRESSION";
        public const string generic_expression = "GENERIC_EXPRESSION";
        public const string generic_object_expression = "GENERIC_OBJECT_EXPRESSION";
        public const string reflection_action_expression = "REFLECTION_ACTION_EXPRESSION";
        public const string string_expression = "STRING_EXPRESSION";
    }
}
