/*
 * Turns stat definitions into expression objects. ParseText reads a KV1 document whose single
 * top-level node lists one stat per child. Each child's value goes through an ANTLR lexer and
 * parser, then a visitor that builds an IExpression. Function calls inside those expressions are
 * built by FunctionExpressionGenerator from a name-to-type table. A lazily created shared instance
 * loads the UnitStats resource on first request, caches the result until Reset, and logs the debug
 * context when loading fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Antlr4.Runtime;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using KVLib;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = System.Object;
using Random = System.Random;

namespace Elrizo.Legends.Model.Game.Units
{
    public class StatsParser
    {
        private ParseDebugContext parseDebugContext = new ParseDebugContext();

        public StatsParser()
        {
        }

        /// <summary>
        /// Only GetFloat is supported: it reads the named stat from the evaluation context, so
        /// under Stats it yields that stat's filtered value.
        /// </summary>
        private class FunctionStatReference : IExpression
        {
            private readonly IExpression[] parameters;
            private readonly string statKey;

            public FunctionStatReference(IExpression[] parameters)
            {
                this.parameters = parameters;
                if (this.parameters.Length != 1)
                    throw new Exception("Stat Function needs 1 parameters (statName)");

                // The stat name is fixed when the expression is built, by evaluating the single
                // parameter with no context, so that parameter must not need one.
                statKey = (string)this.parameters[0].GetObject(null);
            }

            public int GetInt(IAbilityContext context)
            {
                throw new Exception("Not supported");
            }

            public float GetFloat(IAbilityContext context)
            {
                return context.GetFloat(statKey);
            }

            public Object GetObject(IAbilityContext context)
            {
                throw new Exception("Not supported");
            }

            public string DebugAsFloat(IAbilityContext context)
            {
                return string.Format("MAKESNOSENSE");
            }
        }

        private static IDictionary<string, Type> expressionFunctions = new Dictionary<string, Type>
        {
            {"stat", typeof(FunctionStatReference)},
            {"randomBetween", typeof(FunctionValueBetweenExpression)},
        };

        private static StatsParser instanceInternal = null;

        public IExpression FunctionExpressionGenerator(string funcName, IExpression[] parameters)
        {
            if (expressionFunctions.TryGetValue(funcName, out var type))
            {
                parseDebugContext.Enter(funcName);
                // Each registered type is constructed with the whole parameter array as its single
                // constructor argument. If construction throws, Exit is skipped and the function
                // name stays in the debug context that LoadData logs.
                var value = Activator.CreateInstance(type, args: new object[] { parameters });
                parseDebugContext.Exit();
                return (IExpression)value;
            }
            throw new Exception($"Function {funcName} is not defined");
        }

        public object ParseGenericExpression(KeyValue kv, ParseConfig parseConfig, List<object> extraParameters)
        {
            ICharStream inputCharStream = new AntlrInputStream(new StringReader(kv.Value));

            ExpressionsLexer lexer = new ExpressionsLexer(inputCharStream);

            ITokenStream tokens = new CommonTokenStream(lexer);

            ExpressionsParser parser = new ExpressionsParser(tokens);
            // The bail strategy makes the first syntax error throw instead of recovering, so one
            // malformed value fails the whole parse.
            parser.ErrorHandler = new BailErrorStrategy();

            var parsedTree = parser.start();

            Console.WriteLine(parsedTree.ToStringTree(parser));

            var visitor = new RealExpressionsVisitor();

            // Function calls met while visiting are handed to this parser's generator, which also
            // records them for error reports.
            visitor.functionEvaluator = FunctionExpressionGenerator;

            return visitor.Visit(parsedTree);
        }

        public static StatsParser instance
        {
            get
            {
                if (instanceInternal == null)
                    instanceInternal = new StatsParser();
                return instanceInternal;
            }
            // The setter lets another instance replace the shared one; setting null makes the next
            // read create a fresh one.
            set => instanceInternal = value;
        }

        private IDictionary<string, IExpression> statExpressions;

        private void LoadData()
        {
            try {
                var txt = ResourcesWrapper.Load<TextAsset>("Balance/UnitStats/UnitStats").text;
                statExpressions = ParseText(txt);
            } catch (Exception e) {
                Debug.LogErrorFormat("ERROR PARSING UNIT STATS: {0}\n{1}",
                    parseDebugContext.ToString(), e.ToString());
                throw;
            }
        }

        public IDictionary<string, IExpression> ParseText(string text)
        {
            parseDebugContext.Clear();

            var nodes = KVParser.KV1.ParseAll(text);

            if (nodes.Length != 1)
                throw new Exception("Wrong content of UnitStats.kv");

            KeyValue topKV = nodes[0];

            IDictionary<string, IExpression> statExpressions = new Dictionary<string, IExpression>();

            foreach (KeyValue kv in topKV.Children)
            {
                // A repeated stat key throws rather than letting the later definition overwrite
                // the earlier one.
                if (statExpressions.ContainsKey(kv.Key))
                {
                    throw new Exception("Duplicate stat definition");
                }
                IExpression statExpression = (IExpression)ParseGenericExpression(kv, null, null);
                statExpressions[kv.Key] = statExpression;
            }

            return statExpressions;
        }

        public IDictionary<string, IExpression> GetStatsExpressions()
        {
            // Loads on first use. If loading throws, the cache stays empty, so the next call tries
            // again.
            if (statExpressions == default)
                LoadData();

            return statExpressions;
        }

        public void Reset()
        {
            // Clearing the cache makes the next GetStatsExpressions call reload and reparse the
            // resource.
            statExpressions = default;
        }
    }
}
