/*
 * Marks a unit and/or a hex as affected by adding them to the shared InterfaceDataRepository
 * lists, skipping entries that are already there. Both attributes are optional, and each one is
 * handled independently when Execute runs.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Common;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    /// <summary>
    /// The expression fields are public and assigned once from the attribute map in the
    /// constructor.
    /// </summary>
    [GenerateParserHelper]
    public class AddAsAffectedAction : AbilityAction
    {
        public IExpression unitExpression;
        public IExpression hexaExpression;

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {"Unit", new ParseConfig {kind = ExpressionKinds.generic_expression, optional = true}},
                    {"Hexa", new ParseConfig {kind = ExpressionKinds.generic_expression, optional = true}},
                }
            };
        }

        public AddAsAffectedAction(IDictionary<string, IExpression> attributes)
        {
            // GetValueOrDefault leaves a field null when its attribute was not given, so a missing
            // "Unit" or "Hexa" never throws here.
            unitExpression = attributes.GetValueOrDefault("Unit");
            hexaExpression = attributes.GetValueOrDefault("Hexa");
        }

        public override void Execute(AbilityContext context)
        {
            // The null-conditional call yields null for an absent expression, and the checks below
            // then skip that half of the work.
            var unit = (Unit)unitExpression?.GetObject(context);
            var hexa = (HexGridItem<GameHexGridItemData>)hexaExpression?.GetObject(context);
            if (unit != null)
            {
                // AddIfMissing keeps the list free of duplicates when the same unit is marked more
                // than once.
                InterfaceDataRepository.instance.affectedUnits.AddIfMissing(unit);
            }

            if (hexa != null)
            {
                // Hexes go into their own list, separate from units.
                InterfaceDataRepository.instance.aoeAffectedHexs.AddIfMissing(hexa);
            }
        }
    }
}
