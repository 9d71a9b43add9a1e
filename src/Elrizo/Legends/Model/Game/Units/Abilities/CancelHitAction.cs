/*
 * Cancels a hit by setting the HitData's hit flag to false. The damages and tags already on the
 * hit are left untouched.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class CancelHitAction : AbilityAction
    {
        public IExpression hitExpression;

        public override void Execute(AbilityContext context)
        {
            var hit = (HitData)hitExpression.GetObject(context);
            // Only the flag changes; the hit object stays in place for any actions that run after
            // this one.
            hit.hit = false;
        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {"Hit", new ParseConfig {kind = ExpressionKinds.generic_expression, defaultValue = "%HIT"}},
                }
            };
        }

        public CancelHitAction(IDictionary<string, IExpression> attributes)
        {
            // When "Hit" is omitted, the parse default "%HIT" supplies it.
            hitExpression = attributes.GetValueOrDefault("Hit");
        }
    }
}
