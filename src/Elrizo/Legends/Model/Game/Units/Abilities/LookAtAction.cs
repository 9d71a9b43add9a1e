/*
 * Turns a unit either toward a point or by setting its flip flag directly. The constructor reads
 * the Target, LookAt and IsFlipped expressions from the parsed attributes and leaves any missing
 * one null. GetParseConfig marks LookAt and IsFlipped as optional and installs GlobalValidate,
 * which rejects an action that has neither. At execution LookAt takes precedence, so IsFlipped is
 * read only when LookAt is absent.
 */
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class LookAtAction : AbilityAction
    {

        public IExpression targetExpression;
        public IExpression lookAtExpression;
        public IExpression isFlippedExpression;

        public LookAtAction(IDictionary<string, IExpression> attributes)
        {
            targetExpression = attributes.GetValueOrDefault("Target", null);
            lookAtExpression = attributes.GetValueOrDefault("LookAt", null);
            isFlippedExpression = attributes.GetValueOrDefault("IsFlipped", null);
        }

        public override void Execute(AbilityContext context)
        {
            Unit target = (Unit)targetExpression.GetObject(context);

            // When both expressions are given, this branch runs and IsFlipped is never evaluated.
            if (lookAtExpression != null)
            {
                // LookAt must evaluate to a boxed Vector3. The cast to Vector2 drops z, so only x
                // and y steer the unit.
                Vector3 lookAt = (Vector3)lookAtExpression.GetObject(context);
                target.LookAt((Vector2)lookAt);
            }
            else
            {
                // IsFlipped is evaluated as a float, and Util.FloatToBool turns it into the flag
                // that is written directly.
                bool isFlipped = Util.FloatToBool(isFlippedExpression.GetFloat(context));
                target.isFlipped = isFlipped;
            }
        }

        public static ParseConfig GetParseConfig()
        {
            ParseConfig parseConfig = new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
            };
            parseConfig.parameters = new Dictionary<string, ParseConfig>
            {
                { "Target", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "LookAt", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                    optional = true,
                }},
                { "IsFlipped", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                    optional = true,
                }},
            };

            // The validator runs on the built action, so it can check which optional expressions
            // were left null.
            parseConfig.validate = GlobalValidate;

            return parseConfig;
        }

        /// <summary>
        /// Only the fourth argument, the action being validated, is used. The other three are
        /// ignored.
        /// </summary>
        private static void GlobalValidate(ParseConfig arg1, string arg2, Dictionary<string, IExpression> arg3, object arg4)
        {
            LookAtAction action = (LookAtAction)arg4;

            //If we didnt give a lookat position... look at a hard-coded direction (isflipped hack), so we need this
            if (action.lookAtExpression == null && action.isFlippedExpression == null)
            {
                throw new System.Exception("Look at action needs lookat position or isflipped parameter defined");
            }
        }
    }
}
