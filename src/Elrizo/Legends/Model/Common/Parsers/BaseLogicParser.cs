/*
 * Turns KVLib key-value entries into expression objects and configured game objects. ParseStuff
 * dispatches on a kind string to one of four parse functions. Plain text becomes a constant, while
 * expression text goes through an ANTLR lexer and parser, and the resulting visitor calls back
 * into FunctionExpressionGenerator and FunctionEnumEvaluator to build function and enum nodes by
 * name. Generic objects follow a named ParseConfig: each configured parameter is matched to a
 * child key, parsed recursively through ParseStuff, and passed as a dictionary to the type's
 * constructor, after which per-parameter and global validators run. Each step brackets its work
 * with DebugEnter and DebugExit on debugContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using KVLib;
using UnityEngine;

namespace Elrizo.Legends.Model.Common.Parsers {
    /// <summary>
    /// A marker with no data. AllowMultiple false permits it once per class, and Inherited true
    /// makes derived classes report it as well.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class GenerateParserHelperAttribute : System.Attribute {
        public GenerateParserHelperAttribute() {}
    }

    public class BaseLogicParser {
        /// <summary>
        /// The separator for flag-enum text such as "A|B".
        /// </summary>
        protected char[] PIPESPLIT = new char[] {'|'};

        /// <summary>
        /// Enum names usable in expressions. The key is the name as written, and the value is the
        /// enum type whose member names are parsed.
        /// </summary>
        public Dictionary<string, Type> enumTypes = new Dictionary<string, Type>{
            {"UnitGroup", typeof(UnitGroup)},
            {"TeamFilter", typeof(TeamFilter)},
            {"UnitFilterFlag", typeof(UnitFilter.UnitFilterFlag)},
            {"DamageType", typeof(DamageType)}
        };

        /// <summary>
        /// Function names usable in expressions. Each type is created by reflection with the
        /// argument array as its single constructor argument, so each type needs a constructor
        /// taking IExpression[].
        /// </summary>
        public Dictionary<string, Type> expressionFunctions = new Dictionary<string, Type> {
            {"randomBetween", typeof(FunctionValueBetweenExpression)},
            {"expr", typeof(FunctionEvaluateExpression)},
            {"equal", typeof(FunctionEqualsObjectExpression)},
            {"objectList", typeof(FunctionCreateObjectList)},
            {"debugExpression", typeof(FunctionDebugExpression)},
            {"color", typeof(FunctionColorExpression)},
            {"not", typeof(FunctionNot)},
            {"newPoint", typeof(FunctionNewPoint)},
            {"pointNormalize", typeof(FunctionPointNormalize)},
            {"pointAdd", typeof(FunctionPointAdd)},
            {"pointSub", typeof(FunctionPointSub)},
            {"pointMult", typeof(FunctionPointMult)},
            {"pointMultElements", typeof(FunctionPointMultElements)},
            {"pointMagnitude", typeof(FunctionPointMagnitude)},
            {"pointsInCircunferenceP", typeof(FunctionPointsInCircunference)},
            {"safeEquals", typeof(FunctionFloatSafeEquals)},
            {"power", typeof(FunctionPower)},
            {"randomI", typeof(FunctionRandomI)},
            {"lerp", typeof(FunctionLerp)},
            {"round", typeof(FunctionRound)},
            {"floor", typeof(FunctionFloor)},
            {"ceil", typeof(FunctionCeil)},
            {"min", typeof(FunctionMin)},
            {"max", typeof(FunctionMax)}
        };

        /// <summary>
        /// Named configs used by GENERIC_OBJECT_EXPRESSION. The name comes from the first extra
        /// parameter, not from the key. The dictionary is empty after construction and is filled
        /// from outside.
        /// </summary>
        public Dictionary<string, ParseConfig> genericClassConfigs = new Dictionary<string, ParseConfig>();
        /// <summary>
        /// Assigned in the constructor because the delegates are bound to this instance's methods.
        /// </summary>
        public Dictionary<string, Func<KeyValue, ParseConfig, List<object>, object>> parseFunctions;
        public ParseDebugContext debugContext = new ParseDebugContext();

        public BaseLogicParser() {
            this.parseFunctions = new Dictionary<string, Func<KeyValue, ParseConfig, List<object>, object>> {
                {"ENUM_EXPRESSION", this.ParseEnumExpression},
                {"GENERIC_EXPRESSION", ParseGenericExpression},
                {"GENERIC_OBJECT_EXPRESSION", ParseGenericClassWithDictionaryParamsExpression},
                {"STRING_EXPRESSION", ParseStringExpression}
            };
        }

        public long ParseLongFlagEnum(Type type, string[] values) {
            long result = 0L;
            // Each piece is trimmed, parsed with Enum.Parse (case-sensitive, throws on unknown
            // names) and OR-ed into the result. For flags A=1 and B=4, the input "A | B" gives 5.
            // An empty array gives 0.
            for (int i = 0; i < values.Length; ++i) {
                var value = values[i].Trim();
                var enumVal = Convert.ToInt64(Enum.Parse(type, value));
                result |= enumVal;
            }

            return result;
        }

        public long ParseLongFlagEnum(Type type, string value) {
            // RemoveEmptyEntries drops blank pieces, so "A||B" and a trailing "|" are accepted. A
            // whitespace-only piece is kept and then fails in Enum.Parse once trimmed.
            var split = value.Split(PIPESPLIT, StringSplitOptions.RemoveEmptyEntries);
            return ParseLongFlagEnum(type, split);
        }

        public long ParseLongFlagEnum<T>(string value) {
            return ParseLongFlagEnum(typeof(T), value);
        }

        /// <summary>
        /// extraParameters[0] must be the enum Type. The OR-ed flags are cast to int, so the
        /// combined value has to fit in 32 bits.
        /// </summary>
        public object ParseEnumExpression(KeyValue kv, ParseConfig parseConfig, List<object> extraParameters) {
            var type = (Type) extraParameters[0];
            return new ConstantIntegerExpression((int)ParseLongFlagEnum(type, kv.Value));
        }

        /// <summary>
        /// DebugEnter and DebugExit are called in pairs around each parse step, so the debug scope
        /// follows the nesting of what is being parsed.
        /// </summary>
        public void DebugEnter(string scope) {
            debugContext.Enter(scope);
        }
        public void DebugExit() {
            debugContext.Exit();
        }

        /// <summary>
        /// The kind string selects the parser, so for example "STRING_EXPRESSION" runs
        /// ParseStringExpression. An unknown kind throws instead of returning null.
        /// </summary>
        public object ParseStuff(string kind, KeyValue kv, ParseConfig parseConfig, List<object> extraParams) {
            if (this.parseFunctions.TryGetValue(kind, out var parseFunction)) {
                return parseFunction(kv, parseConfig, extraParams);
            } else {
                throw new Exception($"Error while parsing stuff {kind}");
            }
        }

        public IExpression FunctionExpressionGenerator(String funcName, IExpression[] parameters) {
            if (this.expressionFunctions.TryGetValue(funcName, out var parseFunction)) {
                DebugEnter(funcName);
                // The array is wrapped in an object[] so that the whole IExpression[] arrives as
                // one constructor argument rather than being spread across several.
                var result = (IExpression)Activator.CreateInstance(parseFunction, new object[] {parameters});
                DebugExit();
                return result;
            } else {
                throw new Exception($"Function {funcName} is not defined");
            }
        }

        /// <summary>
        /// Called by the visitor for enum literals. The values are combined exactly as in
        /// ParseLongFlagEnum and returned as an integer constant.
        /// </summary>
        public IExpression FunctionEnumEvaluator(string enumTypeName, string[] enumValues) {
            if (this.enumTypes.TryGetValue(enumTypeName, out var parseFunction)) {
                DebugEnter(enumTypeName);
                var result = ParseLongFlagEnum(parseFunction, enumValues);
                DebugExit();
                return new ConstantIntegerExpression((int) result);
            } else {
                throw new Exception($"Enum Type {enumTypeName} is not defined");
            }
        }

        public object ParseStringExpression(KeyValue kv, ParseConfig parseConfig, List<object> extraParameters) {
            String value = kv.Value;
            // A value starting with % or #, or containing "(", is parsed as an expression, while
            // any other value becomes a constant string. For example, "Hello" stays a constant and
            // "max(1,2)" is parsed, so literal text containing a parenthesis cannot be a constant
            // here.
            if(value.StartsWith("%") || value.StartsWith("#") || value.Contains("(")) {
                return ParseGenericExpression(kv, parseConfig, extraParameters);
            }
            return new ConstantObjectExpression(kv.Value);
        }

        /* Receives a KV and a parse config.
           It goes through the configured parameters and matches them to the kv children.
           The parsed expressions are passed to the constructor of the configured type, then validated.
         */
        public object ParseGenericClassWithDictionaryParams(KeyValue kv, ParseConfig config) {
            Type type = config.type;
            Dictionary<string, ParseConfig> parameters = config.parameters;
            var constructorParameters = new Dictionary<string, IExpression>();
            foreach (KeyValuePair<string, ParseConfig> entry in parameters) {
                var paramName = entry.Key;
                DebugEnter(paramName);
                ParseConfig paramConfig = entry.Value;
                // Matches the first child whose key equals the parameter name by ordinal,
                // case-sensitive comparison. Later duplicates, and children named by no parameter,
                // are ignored.
                var expressionKVMatch = kv.Children.FirstOrDefault(kvParam => kvParam.Key.Equals(paramName));
                // A missing child falls back to defaultValue, which is parsed like real input
                // through a synthesized KeyValue. Failing that, it is skipped if optional, and
                // otherwise the method throws. Skipped optional parameters are absent from the
                // dictionary, so the constructor must tolerate missing keys.
                if (expressionKVMatch == null) {
                    if (paramConfig.defaultValue != null) {
                        expressionKVMatch = new KeyValue(paramName);
                        expressionKVMatch.Value = paramConfig.defaultValue;
                    } else if (paramConfig.optional) {
                        DebugExit();
                        continue;
                    } else {
                        throw new Exception("Missing parameter: " + paramName);
                    }
                }

                // The parse config passed down is null. The parameter's extraParams carry what its
                // kind needs, such as the enum Type or the config name.
                var expression = (IExpression) ParseStuff(paramConfig.kind, expressionKVMatch, null, paramConfig.extraParams);
                constructorParameters[entry.Key] = expression;
                DebugExit();
            }

            // The target type must have a constructor that takes Dictionary<string, IExpression>.
            var instance = Activator.CreateInstance(type, new object[] {constructorParameters});

            // Parameters validation
            foreach (KeyValuePair<string, ParseConfig> entry in parameters) {
                var paramName = entry.Key;
                DebugEnter(paramName + "-VALIDATE");
                ParseConfig paramConfig = entry.Value;
                // Validation runs after construction so validators can inspect both the parsed
                // expressions and the built instance. Optional parameters that were skipped are
                // visited here too.
                if (paramConfig.validate != null) {
                    paramConfig.validate(config, entry.Key, constructorParameters, instance);
                }
                DebugExit();
            }

            // Global Parameter validation
            DebugEnter("GlobalValidation");
            if (config.validate != null) {
                // The global validator receives null as the parameter name.
                config.validate(config, null, constructorParameters, instance);
            }
            DebugExit();

            // When this is called through ParseGenericClassWithDictionaryParamsExpression, that
            // method wraps the returned value once more in a ConstantObjectExpression.
            if (config.returnExpression) {
                return new ConstantObjectExpression(instance);
            } else {
                return instance;
            }
        }

        /// <summary>
        /// The second argument is not read, and the config is looked up by the name in
        /// extraParameters[0]. An unknown name throws with the entry's key in the message.
        /// </summary>
        public object ParseGenericClassWithDictionaryParamsExpression(KeyValue kv, ParseConfig dummyParseConfig, List<object> extraParameters) {
            DebugEnter(kv.Key);
            var configName = (string)extraParameters[0];
            ParseConfig config = null;
            if (this.genericClassConfigs.TryGetValue(configName, out config)) {
                var obj = new ConstantObjectExpression(ParseGenericClassWithDictionaryParams(kv, config));
                DebugExit();
                return obj;
            }

            throw new Exception("Could not parse action: " + kv.Key);
        }

        public object ParseGenericExpression(KeyValue kv, ParseConfig parseConfig = null, List<object> extraParameters = null) {
            var kvValue = kv.Value;
            // Lexes the whole value and parses it from the start rule. The visitor gets this
            // parser's function and enum lookups, so names resolve against expressionFunctions and
            // enumTypes.
            var inputStream = new AntlrInputStream(new System.IO.StringReader(kvValue));
            var lexer = new ExpressionsLexer(inputStream);
            // create a buffer of tokens pulled from the lexer
            var tokens = new CommonTokenStream(lexer);
            // create a parser that feeds off the tokens buffer
            var parser = new ExpressionsParser(tokens);
            IParseTree tree = parser.start(); // begin parsing at start rule
            IExpression result = new RealExpressionsVisitor {
                functionEvaluator = this.FunctionExpressionGenerator,
                enumEvaluator = this.FunctionEnumEvaluator,
            }.Visit(tree);

            if (result == null) {
                throw new Exception($"Error while parsing expression {kv.Value}");
            }
            return result;
        }
    }
}
