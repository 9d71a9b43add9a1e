using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.1")]
[System.CLSCompliant(false)]
public class ExpressionsParser : Parser {
	public const int
		COS=1, SIN=2, TAN=3, ACOS=4, ASIN=5, ATAN=6, LN=7, LOG=8, LPAREN=9, RPAREN=10,
		PLUS=11, MINUS=12, TIMES=13, DIV=14, AND=15, OR=16, EQUALS=17, GT=18, LT=19,
		POINT=20, COMMA=21, LETTER=22, DIGIT=23, MODULO=24, SHARP=25, UNDERSCORE=26,
		AT=27, PIPE=28, QUESTION=29, COLON=30, WS=31;
	public const int
		RULE_start = 0, RULE_expression = 1, RULE_atom = 2, RULE_parsedEnum = 3,
		RULE_enumType = 4, RULE_func = 5, RULE_funcname = 6, RULE_number = 7,
		RULE_variable = 8, RULE_stringLiteral = 9, RULE_word = 10;
	public static readonly string[] ruleNames = {
		"start", "expression", "atom", "parsedEnum", "enumType", "func", "funcname",
		"number", "variable", "stringLiteral", "word"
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

	public override string GrammarFileName { get { return "Expressions.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override string SerializedAtn { get { return _serializedATN; } }

	public ExpressionsParser(ITokenStream input)
		: base(input)
	{
		Interpreter = new ParserATNSimulator(this, _ATN);
	}

	public class StartContext : ParserRuleContext {
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public StartContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_start; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterStart(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitStart(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitStart(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public StartContext start() {
		StartContext _localctx = new StartContext(Context, State);
		EnterRule(_localctx, 0, RULE_start);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 22;
			expression(0);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ExpressionContext expression() {
		return expression(0);
	}

	private ExpressionContext expression(int _p) {
		ParserRuleContext _parentctx = Context;
		int _parentState = State;
		ExpressionContext _localctx = new ExpressionContext(Context, _parentState);
		int _startState = 2;
		EnterRecursionRule(_localctx, 2, RULE_expression, _p);
		int _la;
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			{
			_localctx = new AtomExpressionContext(_localctx);
			Context = _localctx;
			State = 25;
			atom();
			}
			Context.Stop = TokenStream.Lt(-1);
			State = 44;
			ErrorHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(TokenStream, 1, Context);
			while ( _alt!=2 && _alt!=ATN.InvalidAltNumber ) {
				if ( _alt==1 ) {
					if ( ParseListeners!=null )
						TriggerExitRuleEvent();
					{
					State = 42;
					switch ( Interpreter.AdaptivePredict(TokenStream, 0, Context) ) {
					case 1:
						{
						_localctx = new MultExpressionContext(new ExpressionContext(_parentctx, _parentState));
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 27;
						if (!(Precpred(Context, 5))) throw new FailedPredicateException(this, "Precpred(Context, 5)");
						State = 28;
						((MultExpressionContext)_localctx).op = TokenStream.Lt(1);
						_la = TokenStream.La(1);
						if ( !(_la==TIMES || _la==DIV) ) {
							((MultExpressionContext)_localctx).op = ErrorHandler.RecoverInline(this);
						} else {
							Consume();
						}
						State = 29;
						expression(6);
						}
						break;
					case 2:
						{
						_localctx = new AddExpressionContext(new ExpressionContext(_parentctx, _parentState));
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 30;
						if (!(Precpred(Context, 4))) throw new FailedPredicateException(this, "Precpred(Context, 4)");
						State = 31;
						((AddExpressionContext)_localctx).op = TokenStream.Lt(1);
						_la = TokenStream.La(1);
						if ( !(_la==PLUS || _la==MINUS) ) {
							((AddExpressionContext)_localctx).op = ErrorHandler.RecoverInline(this);
						} else {
							Consume();
						}
						State = 32;
						expression(5);
						}
						break;
					case 3:
						{
						_localctx = new LogicExpressionContext(new ExpressionContext(_parentctx, _parentState));
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 33;
						if (!(Precpred(Context, 3))) throw new FailedPredicateException(this, "Precpred(Context, 3)");
						State = 34;
						((LogicExpressionContext)_localctx).op = TokenStream.Lt(1);
						_la = TokenStream.La(1);
						if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << AND) | (1L << OR) | (1L << EQUALS) | (1L << GT) | (1L << LT))) != 0)) ) {
							((LogicExpressionContext)_localctx).op = ErrorHandler.RecoverInline(this);
						} else {
							Consume();
						}
						State = 35;
						expression(4);
						}
						break;
					case 4:
						{
						_localctx = new IfExpressionContext(new ExpressionContext(_parentctx, _parentState));
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 36;
						if (!(Precpred(Context, 1))) throw new FailedPredicateException(this, "Precpred(Context, 1)");
						State = 37;
						Match(QUESTION);
						State = 38;
						expression(0);
						State = 39;
						Match(COLON);
						State = 40;
						expression(2);
						}
						break;
					}
					}
				}
				State = 46;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(TokenStream, 1, Context);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			UnrollRecursionContexts(_parentctx);
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public AtomContext atom() {
		AtomContext _localctx = new AtomContext(Context, State);
		EnterRule(_localctx, 4, RULE_atom);
		try {
			State = 56;
			switch (TokenStream.La(1)) {
			case MODULO:
				_localctx = new VarAtomContext(_localctx);
				EnterOuterAlt(_localctx, 1);
				{
				State = 47;
				variable();
				}
				break;
			case LPAREN:
				_localctx = new ParenAtomContext(_localctx);
				EnterOuterAlt(_localctx, 2);
				{
				State = 48;
				Match(LPAREN);
				State = 49;
				expression(0);
				State = 50;
				Match(RPAREN);
				}
				break;
			case LETTER:
				_localctx = new FuncAtomContext(_localctx);
				EnterOuterAlt(_localctx, 3);
				{
				State = 52;
				func();
				}
				break;
			case MINUS:
			case DIGIT:
				_localctx = new FuncNumberContext(_localctx);
				EnterOuterAlt(_localctx, 4);
				{
				State = 53;
				number();
				}
				break;
			case SHARP:
				_localctx = new StringAtomContext(_localctx);
				EnterOuterAlt(_localctx, 5);
				{
				State = 54;
				stringLiteral();
				}
				break;
			case AT:
				_localctx = new FuncParsedEnumContext(_localctx);
				EnterOuterAlt(_localctx, 6);
				{
				State = 55;
				parsedEnum();
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ParsedEnumContext parsedEnum() {
		ParsedEnumContext _localctx = new ParsedEnumContext(Context, State);
		EnterRule(_localctx, 6, RULE_parsedEnum);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 58;
			enumType();
			State = 59;
			Match(LPAREN);
			State = 60;
			word();
			State = 65;
			ErrorHandler.Sync(this);
			_la = TokenStream.La(1);
			while (_la==PIPE) {
				{
				{
				State = 61;
				Match(PIPE);
				State = 62;
				word();
				}
				}
				State = 67;
				ErrorHandler.Sync(this);
				_la = TokenStream.La(1);
			}
			State = 68;
			Match(RPAREN);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public EnumTypeContext enumType() {
		EnumTypeContext _localctx = new EnumTypeContext(Context, State);
		EnterRule(_localctx, 8, RULE_enumType);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 70;
			Match(AT);
			State = 71;
			word();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public FuncContext func() {
		FuncContext _localctx = new FuncContext(Context, State);
		EnterRule(_localctx, 10, RULE_func);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 73;
			funcname();
			State = 74;
			Match(LPAREN);
			State = 83;
			_la = TokenStream.La(1);
			if ((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << LPAREN) | (1L << MINUS) | (1L << LETTER) | (1L << DIGIT) | (1L << MODULO) | (1L << SHARP) | (1L << AT))) != 0)) {
				{
				State = 75;
				expression(0);
				State = 80;
				ErrorHandler.Sync(this);
				_la = TokenStream.La(1);
				while (_la==COMMA) {
					{
					{
					State = 76;
					Match(COMMA);
					State = 77;
					expression(0);
					}
					}
					State = 82;
					ErrorHandler.Sync(this);
					_la = TokenStream.La(1);
				}
				}
			}

			State = 85;
			Match(RPAREN);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public FuncnameContext funcname() {
		FuncnameContext _localctx = new FuncnameContext(Context, State);
		EnterRule(_localctx, 12, RULE_funcname);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 87;
			word();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public NumberContext number() {
		NumberContext _localctx = new NumberContext(Context, State);
		EnterRule(_localctx, 14, RULE_number);
		int _la;
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			State = 90;
			_la = TokenStream.La(1);
			if (_la==MINUS) {
				{
				State = 89;
				Match(MINUS);
				}
			}

			State = 93;
			ErrorHandler.Sync(this);
			_alt = 1;
			do {
				switch (_alt) {
				case 1:
					{
					{
					State = 92;
					Match(DIGIT);
					}
					}
					break;
				default:
					throw new NoViableAltException(this);
				}
				State = 95;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(TokenStream, 7, Context);
			} while ( _alt!=2 && _alt!=ATN.InvalidAltNumber );
			State = 103;
			switch ( Interpreter.AdaptivePredict(TokenStream, 9, Context) ) {
			case 1:
				{
				State = 97;
				Match(POINT);
				State = 99;
				ErrorHandler.Sync(this);
				_alt = 1;
				do {
					switch (_alt) {
					case 1:
						{
						{
						State = 98;
						Match(DIGIT);
						}
						}
						break;
					default:
						throw new NoViableAltException(this);
					}
					State = 101;
					ErrorHandler.Sync(this);
					_alt = Interpreter.AdaptivePredict(TokenStream, 8, Context);
				} while ( _alt!=2 && _alt!=ATN.InvalidAltNumber );
				}
				break;
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public VariableContext variable() {
		VariableContext _localctx = new VariableContext(Context, State);
		EnterRule(_localctx, 16, RULE_variable);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 105;
			Match(MODULO);
			State = 106;
			word();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public StringLiteralContext stringLiteral() {
		StringLiteralContext _localctx = new StringLiteralContext(Context, State);
		EnterRule(_localctx, 18, RULE_stringLiteral);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 108;
			Match(SHARP);
			State = 109;
			word();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public WordContext word() {
		WordContext _localctx = new WordContext(Context, State);
		EnterRule(_localctx, 20, RULE_word);
		int _la;
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			State = 111;
			Match(LETTER);
			State = 115;
			ErrorHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(TokenStream, 10, Context);
			while ( _alt!=2 && _alt!=ATN.InvalidAltNumber ) {
				if ( _alt==1 ) {
					{
					{
					State = 112;
					_la = TokenStream.La(1);
					if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << LETTER) | (1L << DIGIT) | (1L << UNDERSCORE))) != 0)) ) {
						ErrorHandler.RecoverInline(this);
					} else {
						Consume();
					}
					}
					}
				}
				State = 117;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(TokenStream, 10, Context);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public override bool Sempred(RuleContext _localctx, int ruleIndex, int predIndex) {
		switch (ruleIndex) {
		case 1: return expression_sempred((ExpressionContext)_localctx, predIndex);
		}
		return true;
	}
	private bool expression_sempred(ExpressionContext _localctx, int predIndex) {
		switch (predIndex) {
		case 0: return Precpred(Context, 5);
		case 1: return Precpred(Context, 4);
		case 2: return Precpred(Context, 3);
		case 3: return Precpred(Context, 1);
		}
		return true;
	}

	public static readonly string _serializedATN = "";
	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN.ToCharArray());

	public class AtomContext : ParserRuleContext {
		public AtomContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_atom; } }
		public AtomContext() { }
		public virtual void CopyFrom(AtomContext context) {
			base.CopyFrom(context);
		}
	}
	public class ExpressionContext : ParserRuleContext {
		public ExpressionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_expression; } }
		public ExpressionContext() { }
		public virtual void CopyFrom(ExpressionContext context) {
			base.CopyFrom(context);
		}
	}
	public class AddExpressionContext : ExpressionContext {
		public IToken op;
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode PLUS() { return GetToken(ExpressionsParser.PLUS, 0); }
		public ITerminalNode MINUS() { return GetToken(ExpressionsParser.MINUS, 0); }
		public AddExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterAddExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitAddExpression(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAddExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class AtomExpressionContext : ExpressionContext {
		public AtomContext atom() {
			return GetRuleContext<AtomContext>(0);
		}
		public AtomExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterAtomExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitAtomExpression(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAtomExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class IfExpressionContext : ExpressionContext {
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode QUESTION() { return GetToken(ExpressionsParser.QUESTION, 0); }
		public ITerminalNode COLON() { return GetToken(ExpressionsParser.COLON, 0); }
		public IfExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterIfExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitIfExpression(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitIfExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class LogicExpressionContext : ExpressionContext {
		public IToken op;
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode AND() { return GetToken(ExpressionsParser.AND, 0); }
		public ITerminalNode OR() { return GetToken(ExpressionsParser.OR, 0); }
		public ITerminalNode EQUALS() { return GetToken(ExpressionsParser.EQUALS, 0); }
		public ITerminalNode GT() { return GetToken(ExpressionsParser.GT, 0); }
		public ITerminalNode LT() { return GetToken(ExpressionsParser.LT, 0); }
		public LogicExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterLogicExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitLogicExpression(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitLogicExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class MultExpressionContext : ExpressionContext {
		public IToken op;
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode TIMES() { return GetToken(ExpressionsParser.TIMES, 0); }
		public ITerminalNode DIV() { return GetToken(ExpressionsParser.DIV, 0); }
		public MultExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterMultExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitMultExpression(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitMultExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class FuncAtomContext : AtomContext {
		public FuncContext func() {
			return GetRuleContext<FuncContext>(0);
		}
		public FuncAtomContext(AtomContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterFuncAtom(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitFuncAtom(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFuncAtom(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class ParenAtomContext : AtomContext {
		public ITerminalNode LPAREN() { return GetToken(ExpressionsParser.LPAREN, 0); }
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public ITerminalNode RPAREN() { return GetToken(ExpressionsParser.RPAREN, 0); }
		public ParenAtomContext(AtomContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterParenAtom(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitParenAtom(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParenAtom(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class FuncNumberContext : AtomContext {
		public NumberContext number() {
			return GetRuleContext<NumberContext>(0);
		}
		public FuncNumberContext(AtomContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterFuncNumber(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitFuncNumber(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFuncNumber(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class FuncParsedEnumContext : AtomContext {
		public ParsedEnumContext parsedEnum() {
			return GetRuleContext<ParsedEnumContext>(0);
		}
		public FuncParsedEnumContext(AtomContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterFuncParsedEnum(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitFuncParsedEnum(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFuncParsedEnum(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class FuncnameContext : ParserRuleContext {
		public WordContext word() {
			return GetRuleContext<WordContext>(0);
		}
		public FuncnameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_funcname; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterFuncname(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitFuncname(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFuncname(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class ParsedEnumContext : ParserRuleContext {
		public EnumTypeContext enumType() {
			return GetRuleContext<EnumTypeContext>(0);
		}
		public ITerminalNode LPAREN() { return GetToken(ExpressionsParser.LPAREN, 0); }
		public WordContext[] word() {
			return GetRuleContexts<WordContext>();
		}
		public WordContext word(int i) {
			return GetRuleContext<WordContext>(i);
		}
		public ITerminalNode RPAREN() { return GetToken(ExpressionsParser.RPAREN, 0); }
		public ITerminalNode[] PIPE() { return GetTokens(ExpressionsParser.PIPE); }
		public ITerminalNode PIPE(int i) {
			return GetToken(ExpressionsParser.PIPE, i);
		}
		public ParsedEnumContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_parsedEnum; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterParsedEnum(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitParsedEnum(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParsedEnum(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class EnumTypeContext : ParserRuleContext {
		public ITerminalNode AT() { return GetToken(ExpressionsParser.AT, 0); }
		public WordContext word() {
			return GetRuleContext<WordContext>(0);
		}
		public EnumTypeContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_enumType; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterEnumType(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitEnumType(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitEnumType(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class FuncContext : ParserRuleContext {
		public FuncnameContext funcname() {
			return GetRuleContext<FuncnameContext>(0);
		}
		public ITerminalNode LPAREN() { return GetToken(ExpressionsParser.LPAREN, 0); }
		public ITerminalNode RPAREN() { return GetToken(ExpressionsParser.RPAREN, 0); }
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode[] COMMA() { return GetTokens(ExpressionsParser.COMMA); }
		public ITerminalNode COMMA(int i) {
			return GetToken(ExpressionsParser.COMMA, i);
		}
		public FuncContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_func; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterFunc(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitFunc(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFunc(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class VarAtomContext : AtomContext {
		public VariableContext variable() {
			return GetRuleContext<VariableContext>(0);
		}
		public VarAtomContext(AtomContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterVarAtom(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitVarAtom(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitVarAtom(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class StringAtomContext : AtomContext {
		public StringLiteralContext stringLiteral() {
			return GetRuleContext<StringLiteralContext>(0);
		}
		public StringAtomContext(AtomContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterStringAtom(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitStringAtom(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitStringAtom(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NumberContext : ParserRuleContext {
		public ITerminalNode MINUS() { return GetToken(ExpressionsParser.MINUS, 0); }
		public ITerminalNode[] DIGIT() { return GetTokens(ExpressionsParser.DIGIT); }
		public ITerminalNode DIGIT(int i) {
			return GetToken(ExpressionsParser.DIGIT, i);
		}
		public ITerminalNode POINT() { return GetToken(ExpressionsParser.POINT, 0); }
		public NumberContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_number; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterNumber(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitNumber(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNumber(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class VariableContext : ParserRuleContext {
		public ITerminalNode MODULO() { return GetToken(ExpressionsParser.MODULO, 0); }
		public WordContext word() {
			return GetRuleContext<WordContext>(0);
		}
		public VariableContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_variable; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterVariable(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitVariable(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitVariable(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class StringLiteralContext : ParserRuleContext {
		public ITerminalNode SHARP() { return GetToken(ExpressionsParser.SHARP, 0); }
		public WordContext word() {
			return GetRuleContext<WordContext>(0);
		}
		public StringLiteralContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_stringLiteral; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterStringLiteral(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitStringLiteral(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitStringLiteral(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class WordContext : ParserRuleContext {
		public ITerminalNode[] LETTER() { return GetTokens(ExpressionsParser.LETTER); }
		public ITerminalNode LETTER(int i) {
			return GetToken(ExpressionsParser.LETTER, i);
		}
		public ITerminalNode[] DIGIT() { return GetTokens(ExpressionsParser.DIGIT); }
		public ITerminalNode DIGIT(int i) {
			return GetToken(ExpressionsParser.DIGIT, i);
		}
		public ITerminalNode[] UNDERSCORE() { return GetTokens(ExpressionsParser.UNDERSCORE); }
		public ITerminalNode UNDERSCORE(int i) {
			return GetToken(ExpressionsParser.UNDERSCORE, i);
		}
		public WordContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_word; } }
		public override void EnterRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.EnterWord(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IExpressionsListener typedListener = listener as IExpressionsListener;
			if (typedListener != null) typedListener.ExitWord(this);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Analyzers", "CA1502:AvoidExcessiveComplexity")]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IExpressionsVisitor<TResult> typedVisitor = visitor as IExpressionsVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitWord(this);
			else return visitor.VisitChildren(this);
		}
	}
}
