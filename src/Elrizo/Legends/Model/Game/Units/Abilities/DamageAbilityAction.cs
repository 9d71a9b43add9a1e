/*
 * Deals damage from one unit to another when an ability runs. Execute resolves the source, target,
 * damage type and amount from the parsed expressions and passes them, with the inherited
 * ActionContextId, to the target's DoDamage. GetParseConfig tells the parser which expressions to
 * build and gives defaults for Source and Type.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class DamageAbilityAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public DamageAbilityAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            // Source defaults to the %SOURCE expression when it is left out, so an ability only
            // has to write Target and Damage.
            Unit source = (Unit)attributes["Source"].GetObject(context);
            Unit target = (Unit)attributes["Target"].GetObject(context);
            // Type is parsed as an enum expression over DamageType, read back as an integer and
            // cast to the enum; when it is omitted it defaults to the DAMAGE_PHYSICAL name.
            DamageType type = (DamageType)attributes["Type"].GetInt(context);
            float damage = attributes["Damage"].GetFloat(context);
            target.DoDamage(source, type, damage, ActionContextId);
        }
        
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(DamageAbilityAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Source", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION",
                            defaultValue = "%SOURCE"
                        }
                    },
                    {"Target", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {
                        "Type", new ParseConfig
                        {
                            kind = "ENUM_EXPRESSION",
                            extraParams = new List<object>{typeof(DamageType)},
                            defaultValue = Enum.GetName(typeof(DamageType), DamageType.DAMAGE_PHYSICAL)
                        }
                    },
                    {"Damage", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    }
                }
            };
        }
    }
}
