/*
 * Logs a diagnostic message to the Unity console when an ability step runs. Execute builds one
 * text block from the Text parameter, an optional Expression value and the context's own debug
 * output, then writes it with Debug.LogFormat. GetParseConfig gives Text a default, so the action
 * can be written with no parameters.
 */
using System.Collections.Generic;
using System.Text;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.View;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class DebugContextAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public DebugContextAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            string text = attributes["Text"].GetObject(context).ToString();
            StringBuilder debugString = new StringBuilder();
            
            debugString.AppendLine(text);
            IExpression expression;
            if (attributes.TryGetValue("Expression", out expression))
            {
                // The optional expression is rendered through DebugAsFloat rather than GetFloat
                // and is followed by a literal newline.
                debugString.AppendFormat("Expression: {0}\n", expression.DebugAsFloat(context));
            }
            // The context appends its own debug text to the same builder after the header lines,
            // so the log reads as text, then expression, then context.
            context.DebugString(debugString);
            debugString.AppendLine();
            
            Debug.LogFormat("DebugContextAction\n{0}", debugString);
        }
        
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(DebugContextAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {
                        "Text", new ParseConfig
                        {
                            kind = "STRING_EXPRESSION",
                            defaultValue = "DEBUGCONTEXT"
                        }
                    },
                    {
                        "Expression", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION",
                            optional = true
                        }
                    }
                }
            };
        }
    }
}
