/*
 * Parses expression text with the generated ANTLR lexer and parser, then checks the resulting
 * trees for operator precedence, for the order a visitor reaches nodes, and for the number of
 * syntax errors. Parse builds the chain from lexer to token stream to parser, replaces the
 * parser's listeners with a counting one, and runs the start rule. It returns the parser, the tree
 * and the counter so that each test can inspect them.
 */
using System.IO;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using Xunit;

namespace Legends.Tests
{
    public class Expressions
    {
        /// <summary>
        /// Counts every syntax error the parser reports and ignores the message, the position and
        /// the exception.
        /// </summary>
        private class ErrorCounter : BaseErrorListener
        {
            public int errors;

            public override void SyntaxError(IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
            {
                errors++;
            }
        }

        // Set up as BaseLogicParser.ParseGenericExpression does.
        private static (ExpressionsParser, IParseTree, ErrorCounter) Parse(string text)
        {
            var lexer = new ExpressionsLexer(new AntlrInputStream(new StringReader(text)));
            var parser = new ExpressionsParser(new CommonTokenStream(lexer));
            var counter = new ErrorCounter();
            // With the default listeners removed, the counter is the only listener, so errors are
            // counted and not also written out.
            parser.RemoveErrorListeners();
            parser.AddErrorListener(counter);
            // The tree is built here, so the counter already holds every error from the parse when
            // the tuple reaches the caller.
            return (parser, parser.start(), counter);
        }

        [Fact]
        public void MultiplicationBindsTighterThanAddition()
        {
            var (parser, tree, counter) = Parse("%a + 2 * hexDistance(%SOURCE, %TARGET)");
            Assert.Equal(0, counter.errors);
            // The root is an addition whose second operand is the multiplication, so 2 *
            // hexDistance(...) was grouped before +.
            var top = Assert.IsType<ExpressionsParser.AddExpressionContext>(((ExpressionsParser.StartContext)tree).expression());
            var right = Assert.IsType<ExpressionsParser.MultExpressionContext>(top.expression(1));
            // The multiplication's right operand is an atom that wraps the call; both argument
            // expressions must be kept.
            var call = Assert.IsType<ExpressionsParser.FuncAtomContext>(((ExpressionsParser.AtomExpressionContext)right.expression(1)).atom());
            Assert.Equal("hexDistance", call.func().funcname().GetText());
            Assert.Equal(2, call.func().expression().Length);
        }

        [Fact]
        public void VisitorWalksTheTree()
        {
            var (_, tree, _) = Parse("(1 - 2) * 3 > #high ? @DamageType(Physical|Magical) : -0.5");
            var visited = new System.Collections.Generic.List<string>();
            new RecordingVisitor(visited).Visit(tree);
            // Each override records its node and only then visits the children, so the list comes
            // out in pre-order: the If, then its condition's subtree left to right, then both
            // branches. Nodes with no override add nothing.
            Assert.Equal(new[] { "If", "Logic", "Mult", "Paren", "Add", "Number", "Number", "Number", "String", "Enum", "Number" }, visited);
        }

        private class RecordingVisitor : ExpressionsBaseVisitor<object>
        {
            private readonly System.Collections.Generic.List<string> visited;
            public RecordingVisitor(System.Collections.Generic.List<string> visited) { this.visited = visited; }
            public override object VisitIfExpression(ExpressionsParser.IfExpressionContext c) { visited.Add("If"); return VisitChildren(c); }
            public override object VisitLogicExpression(ExpressionsParser.LogicExpressionContext c) { visited.Add("Logic"); return VisitChildren(c); }
            public override object VisitMultExpression(ExpressionsParser.MultExpressionContext c) { visited.Add("Mult"); return VisitChildren(c); }
            public override object VisitAddExpression(ExpressionsParser.AddExpressionContext c) { visited.Add("Add"); return VisitChildren(c); }
            public override object VisitParenAtom(ExpressionsParser.ParenAtomContext c) { visited.Add("Paren"); return VisitChildren(c); }
            public override object VisitStringAtom(ExpressionsParser.StringAtomContext c) { visited.Add("String"); return VisitChildren(c); }
            public override object VisitFuncParsedEnum(ExpressionsParser.FuncParsedEnumContext c) { visited.Add("Enum"); return VisitChildren(c); }
            public override object VisitFuncNumber(ExpressionsParser.FuncNumberContext c) { visited.Add("Number"); return VisitChildren(c); }
        }

        [Fact]
        public void MalformedExpressionIsReported()
        {
            // "1 + * 2" must give exactly one error; the unclosed call only has to give at least
            // one.
            Assert.Equal(1, Parse("1 + * 2").Item3.errors);
            Assert.True(Parse("stat(%SOURCE #health").Item3.errors > 0);
        }
    }
}
