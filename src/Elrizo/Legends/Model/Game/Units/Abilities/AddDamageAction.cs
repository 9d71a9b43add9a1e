/*
 * Appends one damage entry, with an amount and a damage type, to a HitData. The hit, the type and
 * the amount come from attribute expressions captured in the constructor. Execute then rounds the
 * amount to an int and adds a new HitDamage to the hit's damages list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class AddDamageAction : AbilityAction
    {
        public IExpression hitExpression;
        public IExpression typeExpression;
        public IExpression damageExpression;

        public override void Execute(AbilityContext context)
        {
            // By default "Hit" is the "%HIT" expression from GetParseConfig.
            var hit = (HitData)hitExpression.GetObject(context);
            // Mathf.RoundToInt rounds to the nearest integer and sends halves to the even
            // neighbour, so 12.5 becomes 12 and 13.5 becomes 14.
            int damage = UnityEngine.Mathf.RoundToInt(damageExpression.GetFloat(context));
            // The type expression yields the enum's integer value, and that value is cast back to
            // DamageType.
            DamageType damageType = (DamageType)typeExpression.GetInt(context);
            var hitDamage = new HitDamage {damage = damage, damageType = damageType};
            // Each run adds a separate entry, so two AddDamage actions on one hit leave two
            // damages rather than one summed value.
            hit.damages.Add(hitDamage);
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
                    {"Type", new ParseConfig {kind = ExpressionKinds.enum_expression, extraParams = new() {typeof(DamageType)}, defaultValue = Enum.GetName(typeof(DamageType), DamageType.DAMAGE_PHYSICAL)}},
                    {"Damage", new ParseConfig {kind = ExpressionKinds.generic_expression}}
                }
            };
        }

        public AddDamageAction(IDictionary<string, IExpression> attributes)
        {
            hitExpression = attributes.GetValueOrDefault("Hit");
            typeExpression = attributes.GetValueOrDefault("Type");
            damageExpression = attributes.GetValueOrDefault("Damage");
        }
    }
}
