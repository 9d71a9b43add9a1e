/*
 * Turns an ANTLR parse tree of the expressions grammar into an IExpression tree, building child
 * nodes before their parent. Numbers, strings, variables, binary operators and if-else map to
 * built-in expression classes. Function calls and enum references are handed to the
 * functionEvaluator and enumEvaluator callbacks that the caller sets. When a callback is unset,
 * visiting that node returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using Antlr4.Runtime;
using Elrizo.Legends.Model.Game.Units.Abilities;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class RealExpressionsVisitor : ExpressionsBaseVisitor<IExpression>
    {
        /// <summary>
        /// Receives the function name and the already-built argument expressions in source order,
        /// and returns the expression for the call.
        /// </summary>
        public Func<string, IExpression[], IExpression> functionEvaluator;
        /// <summary>
        /// Receives the enum type word and the following words as raw text.
        /// </summary>
        public Func<string, string[], IExpression> enumEvaluator;

        public RealExpressionsVisitor()
        {
        }

        public override IExpression VisitNumber(ExpressionsParser.NumberContext context)
        {
            string txtNum = context.GetText();

            // Any literal with a dot becomes a float parsed with invariant culture, so "1.5" reads
            // the same under every locale. Otherwise the literal is an int, so "3" gives
            // ConstantIntegerExpression(3), and a value past Int32.MaxValue throws
            // OverflowException.
            if(txtNum.Contains("."))
            {
                return new ConstantFloatExpression(float.Parse(txtNum, CultureInfo.InvariantCulture));
            }else
            {
                return new ConstantIntegerExpression(Int32.Parse(txtNum));
            }
        }

        public override IExpression VisitAddExpression(ExpressionsParser.AddExpressionContext context)
        {
            IExpression left = Visit(context.expression()[0]);
            IExpression right = Visit(context.expression()[1]);

            var op = context.op;
            // The operator token is reduced to its first character, and BinaryOpExpression decides
            // what that character does.
            return new BinaryOpExpression(left, right, op.Text[0]);
        }

        /// <summary>
        /// Same construction as addition; operator precedence comes entirely from the shape of the
        /// parse tree, and nothing is reordered here.
        /// </summary>
        public override IExpression VisitMultExpression(ExpressionsParser.MultExpressionContext context)
        {
            IExpression left = Visit(context.expression()[0]);
            IExpression right = Visit(context.expression()[1]);

            var op = context.op;
            return new BinaryOpExpression(left, right, op.Text[0]);
        }

        public override IExpression VisitLogicExpression(ExpressionsParser.LogicExpressionContext context)
        {
            IExpression left = Visit(context.expression()[0]);
            IExpression right = Visit(context.expression()[1]);

            var op = context.op;
            return new BinaryOpExpression(left, right, op.Text[0]);
        }

        public override IExpression VisitParenAtom(ExpressionsParser.ParenAtomContext context)
        {
            // Parentheses only group, so they add no node of their own.
            return Visit(context.expression());
        }

        public override IExpression VisitVariable(ExpressionsParser.VariableContext context)
        {
            // Strips the token's first character and stores the variable under the remaining name.
            return new VariableExpression(context.GetText().Substring(1));
        }

        public override IExpression VisitFuncAtom(ExpressionsParser.FuncAtomContext context)
        {
            return Visit(context.func());
        }

        public override IExpression VisitFunc(ExpressionsParser.FuncContext context)
        {
            // Returns null before any argument is visited when no evaluator is set.
            if (functionEvaluator == null)
                return null;
            string functionName = context.funcname().GetText();
            IExpression[] expressions = context.expression().Select(expContext => Visit(expContext)).ToArray();
            return functionEvaluator(functionName, expressions);
        }

        public override IExpression VisitStringLiteral(ExpressionsParser.StringLiteralContext context)
        {
            return new ConstantStringExpression(context.GetText().Substring(1));
        }

        public override IExpression VisitStringAtom(ExpressionsParser.StringAtomContext context)
        {
            return Visit(context.stringLiteral());
        }

        public override IExpression VisitParsedEnum(ExpressionsParser.ParsedEnumContext context)
        {
            if (enumEvaluator == null)
                return null;
            // The type name comes from the enumType's word, and the values come from the remaining
            // word children.
            string enumType = context.enumType().word().GetText();
            string[] words = context.word().Select(wordContext => wordContext.GetText()).ToArray();
            return enumEvaluator(enumType, words);
        }

        public override IExpression VisitIfExpression(ExpressionsParser.IfExpressionContext context)
        {
            // Condition, then-branch and else-branch are the three sub-expressions in order. All
            // three are built here, and the choice between branches is left to
            // ConditionalExpression.
            IExpression condition = Visit(context.expression()[0]);
            IExpression ifExp = Visit(context.expression()[1]);
            IExpression elseExp = Visit(context.expression()[2]);

            return new ConditionalExpression(condition, ifExp, elseExp);
        }
    }
}
