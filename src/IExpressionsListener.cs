using System;
using Antlr4.Runtime.Misc;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;

/// <summary>
/// This interface defines a complete listener for a parse tree produced by
/// <see cref="ExpressionsParser"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.1")]
[System.CLSCompliant(false)]
public interface IExpressionsListener : IParseTreeListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.start"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStart([NotNull] ExpressionsParser.StartContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.start"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStart([NotNull] ExpressionsParser.StartContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.ifExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIfExpression([NotNull] ExpressionsParser.IfExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.ifExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIfExpression([NotNull] ExpressionsParser.IfExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.addExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAddExpression([NotNull] ExpressionsParser.AddExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.addExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAddExpression([NotNull] ExpressionsParser.AddExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.logicExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLogicExpression([NotNull] ExpressionsParser.LogicExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.logicExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLogicExpression([NotNull] ExpressionsParser.LogicExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.atomExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAtomExpression([NotNull] ExpressionsParser.AtomExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.atomExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAtomExpression([NotNull] ExpressionsParser.AtomExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.multExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMultExpression([NotNull] ExpressionsParser.MultExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.multExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMultExpression([NotNull] ExpressionsParser.MultExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.varAtom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVarAtom([NotNull] ExpressionsParser.VarAtomContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.varAtom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVarAtom([NotNull] ExpressionsParser.VarAtomContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.parenAtom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterParenAtom([NotNull] ExpressionsParser.ParenAtomContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.parenAtom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitParenAtom([NotNull] ExpressionsParser.ParenAtomContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.funcAtom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFuncAtom([NotNull] ExpressionsParser.FuncAtomContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.funcAtom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFuncAtom([NotNull] ExpressionsParser.FuncAtomContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.funcNumber"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFuncNumber([NotNull] ExpressionsParser.FuncNumberContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.funcNumber"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFuncNumber([NotNull] ExpressionsParser.FuncNumberContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>stringAtom</c>
	/// labeled alternative in <see cref="ExpressionsParser.stringAtom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStringAtom([NotNull] ExpressionsParser.StringAtomContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>stringAtom</c>
	/// labeled alternative in <see cref="ExpressionsParser.stringAtom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStringAtom([NotNull] ExpressionsParser.StringAtomContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.funcParsedEnum"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFuncParsedEnum([NotNull] ExpressionsParser.FuncParsedEnumContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.funcParsedEnum"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFuncParsedEnum([NotNull] ExpressionsParser.FuncParsedEnumContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.parsedEnum"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterParsedEnum([NotNull] ExpressionsParser.ParsedEnumContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.parsedEnum"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitParsedEnum([NotNull] ExpressionsParser.ParsedEnumContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.enumType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEnumType([NotNull] ExpressionsParser.EnumTypeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.enumType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEnumType([NotNull] ExpressionsParser.EnumTypeContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.func"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFunc([NotNull] ExpressionsParser.FuncContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.func"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFunc([NotNull] ExpressionsParser.FuncContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>funcname</c>
	/// labeled alternative in <see cref="ExpressionsParser.funcname"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFuncname([NotNull] ExpressionsParser.FuncnameContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>funcname</c>
	/// labeled alternative in <see cref="ExpressionsParser.funcname"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFuncname([NotNull] ExpressionsParser.FuncnameContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="ExpressionsParser.number"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNumber([NotNull] ExpressionsParser.NumberContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="ExpressionsParser.number"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNumber([NotNull] ExpressionsParser.NumberContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>variable</c>
	/// labeled alternative in <see cref="ExpressionsParser.variable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVariable([NotNull] ExpressionsParser.VariableContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>variable</c>
	/// labeled alternative in <see cref="ExpressionsParser.variable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVariable([NotNull] ExpressionsParser.VariableContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>stringLiteral</c>
	/// labeled alternative in <see cref="ExpressionsParser.stringLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStringLiteral([NotNull] ExpressionsParser.StringLiteralContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>stringLiteral</c>
	/// labeled alternative in <see cref="ExpressionsParser.stringLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStringLiteral([NotNull] ExpressionsParser.StringLiteralContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>Word</c>
	/// labeled alternative in <see cref="ExpressionsParser.word"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterWord([NotNull] ExpressionsParser.WordContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>Word</c>
	/// labeled alternative in <see cref="ExpressionsParser.word"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitWord([NotNull] ExpressionsParser.WordContext context);
}
