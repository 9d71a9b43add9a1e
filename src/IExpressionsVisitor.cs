    using System.CodeDom.Compiler;
    using Antlr4.Runtime.Misc;
    using Antlr4.Runtime.Tree;

    [GeneratedCode("ANTLR", "4.5.1")]
    [System.CLSCompliant(false)]
    public interface
    IExpressionsVisitor<Result> : IParseTreeVisitor<Result>
    {
        Result VisitStart([NotNull] ExpressionsParser.StartContext context);
        Result VisitIfExpression([NotNull] ExpressionsParser.IfExpressionContext context);
        Result VisitAddExpression([NotNull] ExpressionsParser.AddExpressionContext context);
        Result VisitLogicExpression([NotNull] ExpressionsParser.LogicExpressionContext context);
        Result VisitAtomExpression([NotNull] ExpressionsParser.AtomExpressionContext context);
        Result VisitMultExpression([NotNull] ExpressionsParser.MultExpressionContext context);
        Result VisitVarAtom([NotNull] ExpressionsParser.VarAtomContext context);
        Result VisitParenAtom([NotNull] ExpressionsParser.ParenAtomContext context);
        Result VisitFuncAtom([NotNull] ExpressionsParser.FuncAtomContext context);
        Result VisitFuncNumber([NotNull] ExpressionsParser.FuncNumberContext context);
        Result VisitStringAtom([NotNull] ExpressionsParser.StringAtomContext context);
        Result VisitFuncParsedEnum([NotNull] ExpressionsParser.FuncParsedEnumContext context);
        Result VisitParsedEnum([NotNull] ExpressionsParser.ParsedEnumContext context);
        Result VisitEnumType([NotNull] ExpressionsParser.EnumTypeContext context);
        Result VisitFunc([NotNull] ExpressionsParser.FuncContext context);
        Result VisitFuncname([NotNull] ExpressionsParser.FuncnameContext context);
        Result VisitNumber([NotNull] ExpressionsParser.NumberContext context);
        Result VisitVariable([NotNull] ExpressionsParser.VariableContext context);
        Result VisitStringLiteral([NotNull] ExpressionsParser.StringLiteralContext context);
        Result VisitWord([NotNull] ExpressionsParser.WordContext context);
    }
