using Antlr4.Runtime.Misc;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.1")]
[System.CLSCompliant(false)]
public class ExpressionsBaseListener : IExpressionsListener {
    public virtual void EnterStart([NotNull] ExpressionsParser.StartContext context) { }
    public virtual void ExitStart([NotNull] ExpressionsParser.StartContext context) { }
    public virtual void EnterIfExpression([NotNull] ExpressionsParser.IfExpressionContext context) { }
    public virtual void ExitIfExpression([NotNull] ExpressionsParser.IfExpressionContext context) { }
    public virtual void EnterAddExpression([NotNull] ExpressionsParser.AddExpressionContext context) { }
    public virtual void ExitAddExpression([NotNull] ExpressionsParser.AddExpressionContext context) { }
    public virtual void EnterLogicExpression([NotNull] ExpressionsParser.LogicExpressionContext context) { }
    public virtual void ExitLogicExpression([NotNull] ExpressionsParser.LogicExpressionContext context) { }
    public virtual void EnterAtomExpression([NotNull] ExpressionsParser.AtomExpressionContext context) { }
    public virtual void ExitAtomExpression([NotNull] ExpressionsParser.AtomExpressionContext context) { }
    public virtual void EnterMultExpression([NotNull] ExpressionsParser.MultExpressionContext context) { }
    public virtual void ExitMultExpression([NotNull] ExpressionsParser.MultExpressionContext context) { }
    public virtual void EnterVarAtom([NotNull] ExpressionsParser.VarAtomContext context) { }
    public virtual void ExitVarAtom([NotNull] ExpressionsParser.VarAtomContext context) { }
    public virtual void EnterParenAtom([NotNull] ExpressionsParser.ParenAtomContext context) { }
    public virtual void ExitParenAtom([NotNull] ExpressionsParser.ParenAtomContext context) { }
    public virtual void EnterFuncAtom([NotNull] ExpressionsParser.FuncAtomContext context) { }
    public virtual void ExitFuncAtom([NotNull] ExpressionsParser.FuncAtomContext context) { }
    public virtual void EnterFuncNumber([NotNull] ExpressionsParser.FuncNumberContext context) { }
    public virtual void ExitFuncNumber([NotNull] ExpressionsParser.FuncNumberContext context) { }
    public virtual void EnterStringAtom([NotNull] ExpressionsParser.StringAtomContext context) { }
    public virtual void ExitStringAtom([NotNull] ExpressionsParser.StringAtomContext context) { }
    public virtual void EnterFuncParsedEnum([NotNull] ExpressionsParser.FuncParsedEnumContext context) { }
    public virtual void ExitFuncParsedEnum([NotNull] ExpressionsParser.FuncParsedEnumContext context) { }
    public virtual void EnterParsedEnum([NotNull] ExpressionsParser.ParsedEnumContext context) { }
    public virtual void ExitParsedEnum([NotNull] ExpressionsParser.ParsedEnumContext context) { }
    public virtual void EnterEnumType([NotNull] ExpressionsParser.EnumTypeContext context) { }
    public virtual void ExitEnumType([NotNull] ExpressionsParser.EnumTypeContext context) { }
    public virtual void EnterFunc([NotNull] ExpressionsParser.FuncContext context) { }
    public virtual void ExitFunc([NotNull] ExpressionsParser.FuncContext context) { }
    public virtual void EnterFuncname([NotNull] ExpressionsParser.FuncnameContext context) { }
    public virtual void ExitFuncname([NotNull] ExpressionsParser.FuncnameContext context) { }
    public virtual void EnterNumber([NotNull] ExpressionsParser.NumberContext context) { }
    public virtual void ExitNumber([NotNull] ExpressionsParser.NumberContext context) { }
    public virtual void EnterVariable([NotNull] ExpressionsParser.VariableContext context) { }
    public virtual void ExitVariable([NotNull] ExpressionsParser.VariableContext context) { }
    public virtual void EnterStringLiteral([NotNull] ExpressionsParser.StringLiteralContext context) { }
    public virtual void ExitStringLiteral([NotNull] ExpressionsParser.StringLiteralContext context) { }
    public virtual void EnterWord([NotNull] ExpressionsParser.WordContext context) { }
    public virtual void ExitWord([NotNull] ExpressionsParser.WordContext context) { }

    public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
    public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
    public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
    public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
