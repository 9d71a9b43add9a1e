namespace Elrizo.Legends.Model.Common.Parsers
{
    /// <summary>
    /// Parse kinds for ParseConfig.kind: each value is a key of BaseLogicParser.parseFunctions.
    /// </summary>
    public static class ParserKind
    {
        public const string ENUM_EXPRESSION = "ENUM_EXPRESSION";
        public const string GENERIC_EXPRESSION = "GENERIC_EXPRESSION";
        public const string STRING_EXPRESSION = "STRING_EXPRESSION";
    }
}
