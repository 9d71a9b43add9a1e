using Antlr4.Runtime.Misc;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.1")]
[System.CLSCompliant(false)]
public class ExpressionsBaseVisitor<Result> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<Result>, IExpressionsVisitor<Result> {
    public virtual Result VisitStart([NotNull] ExpressionsParser.StartContext context) { return VisitChildren(context); }
    public virtual Result VisitIfExpression([NotNull] ExpressionsParser.IfExpressionContext context) { return VisitChildren(context); }
    public virtual Result VisitAddExpression([NotNull] ExpressionsParser.AddExpressionContext context) { return VisitChildren(context); }
    public virtual Result VisitLogicExpression([NotNull] ExpressionsParser.LogicExpressionContext context) { return VisitChildren(context); }
    public virtual Result VisitAtomExpression([NotNull] ExpressionsParser.AtomExpressionContext context) { return VisitChildren(context); }
    public virtual Result VisitMultExpression([NotNull] ExpressionsParser.MultExpressionContext context) { return VisitChildren(context); }
    public virtual Result VisitVarAtom([NotNull] ExpressionsParser.VarAtomContext context) { return VisitChildren(context); }
    public virtual Result VisitParenAtom([NotNull] ExpressionsParser.ParenAtomContext context) { return VisitChildren(context); }
    public virtual Result VisitFuncAtom([NotNull] ExpressionsParser.FuncAtomContext context) { return VisitChildren(context); }
    public virtual Result VisitFuncNumber([NotNull] ExpressionsParser.FuncNumberContext context) { return VisitChildren(context); }
    public virtual Result VisitStringAtom([NotNull] ExpressionsParser.StringAtomContext context) { return VisitChildren(context); }
    public virtual Result VisitFuncParsedEnum([NotNull] ExpressionsParser.FuncParsedEnumContext context) { return VisitChildren(context); }
    public virtual Result VisitParsedEnum([NotNull] ExpressionsParser.ParsedEnumContext context) { return VisitChildren(context); }
    public virtual Result VisitEnumType([NotNull] ExpressionsParser.EnumTypeContext context) { return VisitChildren(context); }
    public virtual Result VisitFunc([NotNull] ExpressionsParser.FuncContext context) { return VisitChildren(context); }
    public virtual Result VisitFuncname([NotNull] ExpressionsParser.FuncnameContext context) { return VisitChildren(context); }
    public virtual Result VisitNumber([NotNull] ExpressionsParser.NumberContext context) { return VisitChildren(context); }
    public virtual Result VisitVariable([NotNull] ExpressionsParser.VariableContext context) { return VisitChildren(context); }
    public virtual Result VisitStringLiteral([NotNull] ExpressionsParser.StringLiteralContext context) { return VisitChildren(context); }
    public virtual Result VisitWord([NotNull] ExpressionsParser.WordContext context) { return VisitChildren(context); }
}
