namespace Elrizo.Legends.Model.Common.Parsers
{
    /// <summary>
    /// Parse kinds for ParseConfig.kind: each value is a key of the parser's parseFunctions.
    /// </summary>
    public static class ParseKind
    {
        public const string ACTION_LIST_EXPRESSION = "ACTION_LIST_EXPRESSION";
        public const string GENERIC_EXPRESSION = "GENERIC_EXPRESSION";
        public const string GENERIC_OBJECT_EXPRESSION = "GENERIC_OBJECT_EXPRESSION";
    }
}
