using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.1")]
[System.CLSCompliant(false)]
public class ExpressionsLexer : Lexer
{
    public const int
        COS = 1, SIN = 2, TAN = 3, ACOS = 4, ASIN = 5, ATAN = 6, LN = 7, LOG = 8, 
        LPAREN = 9, RPAREN = 10, PLUS = 11, MINUS = 12, TIMES = 13, DIV = 14, 
        AND = 15, OR = 16, EQUALS = 17, GT = 18, LT = 19, POINT = 20, COMMA = 21, 
        LETTER = 22, DIGIT = 23, MODULO = 24, SHARP = 25, UNDERSCORE = 26, AT = 27, 
        PIPE = 28, QUESTION = 29, COLON = 30, WS = 31;
    public static string[] modeNames = {
        "DEFAULT_MODE"
    };

    public static readonly string[] ruleNames = {
        "COS", "SIN", "TAN", "ACOS", "ASIN", "ATAN", "LN", "LOG", "LPAREN", "RPAREN", 
        "PLUS", "MINUS", "TIMES", "DIV", "AND", "OR", "EQUALS", "GT", "LT", "POINT", 
        "COMMA", "LETTER", "DIGIT", "MODULO", "SHARP", "UNDERSCORE", "AT", "PIPE", 
        "QUESTION", "COLON", "WS"
    };

    private static readonly string[] _LiteralNames = {
        null, "'cos'", "'sin'", "'tan'", "'acos'", "'asin'", "'atan'", "'ln'", 
        "'log'", "'('", "')'", "'+'", "'-'", "'*'", "'/'", "'&&'", "'||'", "'=='", 
        "'>'", "'<'", "'.'", "','", null, null, "'%'", "'#'", "'_'", "'@'", "'|'", 
        "'?'", "':'"
    };
    private static readonly string[] _SymbolicNames = {
        null, "COS", "SIN", "TAN", "ACOS", "ASIN", "ATAN", "LN", "LOG", "LPAREN", 
        "RPAREN", "PLUS", "MINUS", "TIMES", "DIV", "AND", "OR", "EQUALS", "GT", 
        "LT", "POINT", "COMMA", "LETTER", "DIGIT", "MODULO", "SHARP", "UNDERSCORE", 
        "AT", "PIPE", "QUESTION", "COLON", "WS"
    };
    public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

    [NotNull]
    public override IVocabulary Vocabulary
    {
        get
        {
            return DefaultVocabulary;
        }
    }

    public ExpressionsLexer(ICharStream input)
        : base(input)
    {
        Interpreter = new LexerATNSimulator(this, _ATN);
    }

    public override string GrammarFileName { get { return "Expressions.g4"; } }

    public override string[] RuleNames { get { return ruleNames; } }

    public override string[] ModeNames { get { return modeNames; } }

    public override string SerializedAtn { get { return _serializedATN; } }

    public static readonly string _serializedATN = ""; public static readonly ATN _ATN = new ATNDeserializer().Deserialize(_serializedATN.ToCharArray());
}
