/*
 * Grants armor to a unit during an ability. The constructor reads the Target and ArmorAmount
 * expressions into public fields, Execute evaluates them against the context and calls the
 * target's GiveArmor, and GetParseConfig declares both as required.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class GiveArmorAction : AbilityAction
    {
        public IExpression targetExpression;
        public IExpression armorAmountExpression;

        #region [Constructor]
        public GiveArmorAction(IDictionary<string, IExpression> attributes)
        {
            // Both keys are required in the parse config, and Execute uses the fields without a
            // null check, so they must be present after parsing.
            targetExpression = attributes.GetValueOrDefault("Target", null);
            armorAmountExpression = attributes.GetValueOrDefault("ArmorAmount", null);
        }
        #endregion

        #region [Execute]
        public override void Execute(AbilityContext context)
        {
            Unit target = (Unit)targetExpression.GetObject(context);
            // The amount is evaluated each time Execute runs, so an expression that depends on
            // context values gives their current value on every run.
            float armorAmount = armorAmountExpression.GetFloat(context);
            target.GiveArmor(armorAmount);
        }
        #endregion

        #region [GetParseConfig]
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(GiveArmorAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Target", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"ArmorAmount", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    }
                }
            };
        }
        #endregion

    }
}
