// Grammar of the ability and stat formulas (GENERIC_EXPRESSION values). ExpressionsLexer.cs,
// ExpressionsParser.cs and their visitor/listener companions are generated from it with the
// C# target of antlr4cs: java -jar antlr4-csharp-4.6.6-complete.jar -Dlanguage=CSharp_v4_5
// -visitor -listener Expressions.g4 (the checked-in code came from the 4.5.1 target; only its
// serialized ATNs were taken from the 4.6.6 output).
//
// %name is a variable, #name a string, @Type(A|B) an enum value (members ORed as flags),
// name(arg, ...) a function call; ?: picks by a condition.
grammar Expressions;

start
   : expression
   ;

expression
   : expression op=(TIMES | DIV) expression                 # MultExpression
   | expression op=(PLUS | MINUS) expression                # AddExpression
   | expression op=(AND | OR | EQUALS | GT | LT) expression # LogicExpression
   | atom                                                   # AtomExpression
   | expression QUESTION expression COLON expression        # IfExpression
   ;

atom
   : variable                 # VarAtom
   | LPAREN expression RPAREN # ParenAtom
   | func                     # FuncAtom
   | number                   # FuncNumber
   | stringLiteral            # StringAtom
   | parsedEnum               # FuncParsedEnum
   ;

parsedEnum
   : enumType LPAREN word (PIPE word)* RPAREN
   ;

enumType
   : AT word
   ;

func
   : funcname LPAREN (expression (COMMA expression)*)? RPAREN
   ;

funcname
   : word
   ;

number
   : MINUS? DIGIT+ (POINT DIGIT+)?
   ;

variable
   : MODULO word
   ;

stringLiteral
   : SHARP word
   ;

word
   : LETTER (LETTER | DIGIT | UNDERSCORE)*
   ;

COS : 'cos' ;
SIN : 'sin' ;
TAN : 'tan' ;
ACOS : 'acos' ;
ASIN : 'asin' ;
ATAN : 'atan' ;
LN : 'ln' ;
LOG : 'log' ;
LPAREN : '(' ;
RPAREN : ')' ;
PLUS : '+' ;
MINUS : '-' ;
TIMES : '*' ;
DIV : '/' ;
AND : '&&' ;
OR : '||' ;
EQUALS : '==' ;
GT : '>' ;
LT : '<' ;
POINT : '.' ;
COMMA : ',' ;
// A run of letters: a single letter would let the keywords above split names such as
// hexDistance ("tan") into tokens that word does not accept.
LETTER : [a-zA-Z]+ ;
DIGIT : [0-9] ;
MODULO : '%' ;
SHARP : '#' ;
UNDERSCORE : '_' ;
AT : '@' ;
PIPE : '|' ;
QUESTION : '?' ;
COLON : ':' ;
WS : [ \t\r\n]+ -> skip ;
