/*
 * Makes one unit use a named skill on a unit or a point. Execute evaluates the Target,
 * AttackTarget and Skill expressions against the context and builds attack options from them.
 * GetParseConfig declares those three attributes as generic expressions and marks the action as
 * returning no expression.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class TriggerSkillAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public TriggerSkillAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            // Each attribute must be present, or the dictionary lookup throws. Target must give a
            // Unit and Skill a string, or the casts throw.
            var targetExpr = (Unit)this.attributes["Target"].GetObject(context);
            var attackTargetExpr = this.attributes["AttackTarget"].GetObject(context);
            var skillIdExpr = (string)this.attributes["Skill"].GetObject(context);

            var opts = new Elrizo.Legends.Model.Game.Units.Activities.ActivityOptionsAttack();

            // A Unit becomes a one-element list. Any other value is unboxed as a Vector3, which
            // throws for null or for any other type.
            if (attackTargetExpr is Unit)
            {
                opts.units = new List<Unit>() { (Unit)attackTargetExpr };
            }
            else
            {
                opts.targetPoint = (Vector3)attackTargetExpr;
            }

            targetExpr.UseSkill(skillIdExpr, opts);
        }

        public static ParseConfig GetParseConfig()
        {
            return new Elrizo.Legends.Model.Common.Parsers.ParseConfig
            {
                type = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    ["Target"] = new ParseConfig
                    {
                        kind = ExpressionParser.ExpressionKind.GENERIC_EXPRESSION.ToString()
                    },
                    ["AttackTarget"] = new ParseConfig
                    {
                        kind = ExpressionParser.ExpressionKind.GENERIC_EXPRESSION.ToString()
                    },
                    ["Skill"] = new ParseConfig
                    {
                        kind = ExpressionParser.ExpressionKind.GENERIC_EXPRESSION.ToString()
                    },
                }
            };
        }
    }
}
