/*
 * Adds a string tag to a HitData's tag collection. By default the hit is the "%HIT" expression,
 * and the tag is a string expression evaluated each time Execute runs.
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
    public class AddHitTagAction : AbilityAction
    {
        public IExpression hitExpression;
        public IExpression tagExpression;

        public override void Execute(AbilityContext context)
        {
            // The hit expression must evaluate to a HitData.
            var hit = (HitData)hitExpression.GetObject(context);
            var tag = (string)tagExpression.GetObject(context);
            // The tag is added as evaluated, with no check for null or for a tag that is already
            // present.
            hit.tags.Add(tag);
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
                    {"Tag", new ParseConfig {kind = ExpressionKinds.string_expression}},
                }
            };
        }

        public AddHitTagAction(IDictionary<string, IExpression> attributes)
        {
            hitExpression = attributes.GetValueOrDefault("Hit");
            tagExpression = attributes.GetValueOrDefault("Tag");
        }
    }
}
