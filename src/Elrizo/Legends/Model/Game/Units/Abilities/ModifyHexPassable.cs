/*
 * Switches one board hex between passable and not passable. Hex must evaluate to a HexGridItem
 * carrying GameHexGridItemData. Passable is evaluated as a float and turned into the new
 * isPassable value by Util.FloatToBool. Neither parameter is marked optional or given a default.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using System.Reflection;
using UnityEngine;
using Elrizo.Legends.Utils;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class ModifyHexPassable : AbilityAction
    {
        public IExpression hexExpression;
        public IExpression passableExpression;

        public ModifyHexPassable(IDictionary<string, IExpression> attributes)
        {
            hexExpression = attributes.GetValueOrDefault("Hex", null);
            passableExpression = attributes.GetValueOrDefault("Passable", null);
        }

        public override void Execute(AbilityContext context)
        {
            // The cast needs the exact generic type HexGridItem<GameHexGridItemData>. Any other
            // object throws InvalidCastException.
            HexGridItem<GameHexGridItemData> hex = (HexGridItem<GameHexGridItemData>)hexExpression.GetObject(context);
            bool passable = Util.FloatToBool(passableExpression.GetFloat(context));
            // Only the passable flag changes; the hex's other data is untouched.
            hex.data.isPassable = passable;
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
                { "Hex", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "Passable", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
            };

            return parseConfig;
        }
    }

}
