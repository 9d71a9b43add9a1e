namespace Elrizo.Legends.Model.Common.Parsers
{
    public class ExpressionParser
    {
        /// <summary>
        /// The member names are the parse kinds: ToString() gives the key of the parser's
        /// parseFunctions.
        /// </summary>
        public enum ExpressionKind
        {
            GENERIC_EXPRESSION
        }
    }
}
