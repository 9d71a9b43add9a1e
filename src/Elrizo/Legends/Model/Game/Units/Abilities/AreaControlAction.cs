/*
 * Runs action lists based on whether a move from one hex to another crosses into or out of a hex
 * range around a center. Execute measures the hex distance from the center to both "From" and
 * "To". The InRange lists run whenever the matching end of the move is inside the range.
 * EnterActions and ExitActions only run when the move crosses the range boundary. Every list runs
 * in the caller's context, in a fixed order: leaving, entered, then enter or exit.
 */
using System;
using System.Collections.Generic;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class AreaControlAction : AbilityAction
    {
        private readonly IDictionary<string, IExpression> attributes;

        public AreaControlAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            var center = (HexGridItem<GameHexGridItemData>)this.attributes["Center"].GetObject(context);
            var range = this.attributes["Range"].GetInt(context);
            var from = (HexGridItem<GameHexGridItemData>)this.attributes["From"].GetObject(context);
            var to = (HexGridItem<GameHexGridItemData>)this.attributes["To"].GetObject(context);
            var unit = (Unit)this.attributes.GetObject("Unit", context);
            
            var enterActions = (List<AbilityAction>)this.attributes.GetObject("EnterActions", context);
            var exitActions = (List<AbilityAction>)this.attributes.GetObject("ExitActions", context);
            var inRangeActionsEntered = (List<AbilityAction>)this.attributes.GetObject("InRangeActionsEntered", context);
            var inRangeActionsLeaving = (List<AbilityAction>)this.attributes.GetObject("InRangeActionsLeaving", context);
            
            // At least one of the four lists must be configured, or the action throws.
            if (enterActions == null && exitActions == null && inRangeActionsEntered == null && inRangeActionsLeaving == null)
            {
                throw new Exception("You need to define either EnterActions or ExitActions or InRangeActions");
            }
            

            // A distance equal to the range counts as inside in every check below.
            var prevDistance = HexCoord.Distance(from.coord, center.coord);
            var afterDistance = HexCoord.Distance(to.coord, center.coord);
            
            
            // Runs when the starting hex was inside the range, whether or not the move ends inside
            // it.
            if (inRangeActionsLeaving != null && prevDistance <= range)
            {
                foreach (var action in inRangeActionsLeaving)
                {
                    action.Execute(context);
                }
            }

            // Runs when the destination is inside the range, whether or not the move started
            // there.
            if (inRangeActionsEntered != null && afterDistance <= range)
            {
                foreach (var action in inRangeActionsEntered)
                {
                    action.Execute(context);
                }
            }

            // For example, with range 2, a move from distance 3 to distance 1 runs
            // InRangeActionsEntered and EnterActions. A move from 1 to 1 runs both InRange lists
            // and neither crossing list.
            if (afterDistance <= range && prevDistance > range)
            {
                if (enterActions != null)
                {
                    foreach (var action in enterActions)
                    {
                        action.Execute(context);
                    }
                }
            }
            else if (afterDistance > range && prevDistance <= range)
            {
                if (exitActions != null)
                {
                    foreach (var action in exitActions)
                    {
                        action.Execute(context);
                    }
                }
            }
        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(AreaControlAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {"Center", new ParseConfig {kind = ExpressionKinds.generic_expression}},
                    {"Range", new ParseConfig {kind = ExpressionKinds.generic_expression}},
                    {"From", new ParseConfig {kind = ExpressionKinds.generic_expression}},
                    {"To", new ParseConfig {kind = ExpressionKinds.generic_expression}},
                    {"EnterActions", new ParseConfig {kind = ExpressionKinds.action_list_expression, optional = true}},
                    {"ExitActions", new ParseConfig {kind = ExpressionKinds.action_list_expression, optional = true}},
                    {"InRangeActionsEntered", new ParseConfig {kind = ExpressionKinds.action_list_expression, optional = true}},
                    {"InRangeActionsLeaving", new ParseConfig {kind = ExpressionKinds.action_list_expression, optional = true}},
                    {"Unit", new ParseConfig {kind = ExpressionKinds.generic_expression, defaultValue = "%UNIT"}},
                }
            };
        }
    }
}
