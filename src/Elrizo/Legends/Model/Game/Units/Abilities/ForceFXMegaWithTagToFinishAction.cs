/*
 * Asks a unit's view to finish the running effects that carry a given tag. Execute resolves the
 * unit and the tag string from the ability context and forwards the tag to the unit's view;
 * GetParseConfig makes both parameters required.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.View.Game.FX;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class ForceFXMegaWithTagToFinishAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public ForceFXMegaWithTagToFinishAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            Unit unit = (Unit)attributes["Unit"].GetObject(context);
            // Tag is parsed as a generic expression but cast to string, so it must evaluate to a
            // string; a value of any other type makes the cast throw.
            string tag = (string)attributes["Tag"].GetObject(context);
            unit.unitView.ForceFXMegaWithTagToFinish(tag);
        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(ForceFXMegaWithTagToFinishAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Unit", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"Tag", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    }
                }
            };
        }
    }
}
