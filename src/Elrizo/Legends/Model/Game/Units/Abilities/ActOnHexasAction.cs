/*
 * Script action that picks a set of board hexes and runs a list of child actions once per hex.
 * Execute evaluates its arguments and gathers hexes either in a circle around a center or along a
 * line from an origin. It keeps the hexes that are active, free of obstacles, passable when
 * required and at least MinRange away, then optionally shuffles and caps them. Each chosen hex
 * gets its own read-only child context that binds the hex, and optionally its index, under
 * script-given names. After the loop, one action list runs if any hex was chosen and another if
 * none was.
 */
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class ActOnHexasAction : AbilityAction
    {
        public IExpression kindExpression;
        public IExpression centerExpression;
        public IExpression rangeExpression;
        public IExpression minRangeExpression;
        public IExpression originExpression;
        public IExpression endExpression;
        public IExpression actionsExpression;
        public IExpression iteratorNameExpression;
        public IExpression iteratorIndexNameExpression;
        public IExpression requireEmptyExpression;
        public IExpression maxExpression;
        public IExpression randomExpression;
        public IExpression actionsIfFoundExpression;
        public IExpression actionsIfNotFoundExpression;

        /// <summary>
        /// Each argument is looked up by its script name; a name absent from the map leaves its
        /// field null, which Execute handles as a default only for Max, Random, ActionsIfFound and
        /// ActionsIfNotFound.
        /// </summary>
        public ActOnHexasAction(IDictionary<string, IExpression> attributes)
        {
            kindExpression = attributes.GetValueOrDefault("Kind", null);
            centerExpression = attributes.GetValueOrDefault("Center", null);
            rangeExpression = attributes.GetValueOrDefault("Range", null);
            minRangeExpression = attributes.GetValueOrDefault("MinRange", null);
            originExpression = attributes.GetValueOrDefault("Origin", null);
            endExpression = attributes.GetValueOrDefault("End", null);
            actionsExpression = attributes.GetValueOrDefault("Actions", null);
            iteratorNameExpression = attributes.GetValueOrDefault("IteratorName", null);
            iteratorIndexNameExpression = attributes.GetValueOrDefault("IteratorIndexName", null);
            requireEmptyExpression = attributes.GetValueOrDefault("RequireEmpty", null);
            maxExpression = attributes.GetValueOrDefault("Max", null);
            randomExpression = attributes.GetValueOrDefault("Random", null);
            actionsIfFoundExpression = attributes.GetValueOrDefault("ActionsIfFound", null);
            actionsIfNotFoundExpression = attributes.GetValueOrDefault("ActionsIfNotFound", null);
        }

        public override void Execute(AbilityContext context)
        {
            string iteratorName = (string)iteratorNameExpression.GetObject(context);
            string iteratorIndexName = (string)iteratorIndexNameExpression.GetObject(context);
            List<AbilityAction> actionsToExecute = (List<AbilityAction>)actionsExpression.GetObject(context);
            List<AbilityAction> actionsFound = (List<AbilityAction>)actionsIfFoundExpression?.GetObject(context);
            List<AbilityAction> actionsNotFound = (List<AbilityAction>)actionsIfNotFoundExpression?.GetObject(context);
            bool requireEmpty = requireEmptyExpression.GetFloat(context).FloatToBool();
            // No Max means int.MaxValue, which the later check reads as no cap.
            int maximum = maxExpression == null ? int.MaxValue : maxExpression.GetInt(context);
            // Ranges are rounded to whole hex counts, so a Range of 2.6 becomes 3 and 2.4 becomes
            // 2.
            int minRange = Mathf.RoundToInt(minRangeExpression.GetFloat(context));
            // Without a Random argument the hexes are shuffled; a value that FloatToBool reads as
            // false keeps the order the grid query gave.
            bool random = randomExpression == null ? true : randomExpression.GetFloat(context).FloatToBool();
            int range = Mathf.RoundToInt(rangeExpression.GetFloat(context));

            AOEKind kind = (AOEKind)kindExpression.GetInt(context);

            // Starts empty, so a kind other than the two cases selects no hex and leads to the
            // not-found branch.
            IEnumerable<HexGridItem<GameHexGridItemData>> hexList = new List<HexGridItem<GameHexGridItemData>>();
            switch (kind)
            {
                case AOEKind.RANGE_CIRCLE:
                    {
                        HexGridItem<GameHexGridItemData> center = (HexGridItem<GameHexGridItemData>)centerExpression.GetObject(context);
                        // Circle: the hexes GetHexsInRange returns for the rounded range,
                        // filtered. Distance is measured from the center, so with Range 3 and
                        // MinRange 1 the center itself, at distance 0, is dropped and hexes 1 to 3
                        // steps out stay. RequireEmpty only adds the isPassable test, while
                        // obstacles and inactive hexes are always excluded.
                        hexList = Stage.instance.board.HexGrid.GetHexsInRange(center, range)
                            .Where(hex => hex.isActive && !hex.data.hasObstacle
                                                       && (!requireEmpty || hex.data.isPassable)
                                                       && HexCoord.Distance(hex.coord, center.coord) >= minRange);
                        break;
                    }
                case AOEKind.RANGE_LINE:
                    {
                        HexGridItem<GameHexGridItemData> origin = (HexGridItem<GameHexGridItemData>)originExpression.GetObject(context);
                        HexGridItem<GameHexGridItemData> end = (HexGridItem<GameHexGridItemData>)endExpression.GetObject(context);
                        // The line's end is recomputed from origin, End and the rounded range
                        // through HexCoord.GetInLine, so the walked line depends on Range and not
                        // only on where End lies.
                        var newEnd = Stage.instance.board.GetHexItem(HexCoord.GetInLine(origin.coord, end.coord, Mathf.RoundToInt(range)));
                        // MinRange here counts from the origin, so a MinRange of 1 skips the
                        // origin hex; the same active, obstacle and passable tests as the circle
                        // apply.
                        hexList = Stage.instance.board.HexGrid.Line(origin, newEnd).ToList().Where(hex => hex.isActive && !hex.data.hasObstacle
                                                   && (!requireEmpty || hex.data.isPassable)
                                                   && HexCoord.Distance(hex.coord, origin.coord) >= minRange);
                        break;
                    }
            }

            // Shuffling before Take makes Max choose a random subset; with Random off, Max keeps
            // the first hexes in query order.
            if(random) hexList = hexList.Randomize();
            if(maximum < int.MaxValue) hexList = hexList.Take(maximum);

            // Materialised once so the lazy filter and shuffle run a single time; the count, the
            // indices and the found or not-found tests all refer to the same hexes.
            List<HexGridItem<GameHexGridItemData>> actList = hexList.ToList();

            for (int i = 0; i < actList.Count; i++)
            {
                HexGridItem<GameHexGridItemData> hex = actList[i];

                // A fresh context per hex, whose Parent is the caller's context, so each pass
                // binds its own hex under iteratorName; the variable is set before ReadOnly is
                // turned on.
                AbilityContext newContext = new AbilityContext();
                newContext.SetObject(iteratorName, hex);
                newContext.ReadOnly = true;
                newContext.Parent = context;

                // The index variable is bound only when the name evaluates to non-null; it is the
                // hex's zero-based position after shuffling and capping.
                if (iteratorIndexName != null)
                {
                    newContext.SetInt(iteratorIndexName, i);
                }

                // Every action runs for one hex before the next hex starts, in list order.
                foreach (AbilityAction action in actionsToExecute)
                {
                    action.Execute(newContext);
                }
            }

            // Runs once, after all hexes, with iteratorName bound to the whole chosen list instead
            // of a single hex.
            if (actionsFound != null && actList.Count > 0)
            {
                AbilityContext newContext = new AbilityContext();
                newContext.SetObject(iteratorName, actList);
                newContext.ReadOnly = true;
                newContext.Parent = context;

                foreach (AbilityAction action in actionsFound)
                {
                    action.Execute(newContext);
                }
            }

            // Runs only when no hex passed, with a context that declares nothing of its own.
            if (actionsNotFound != null && actList.Count == 0)
            {
                AbilityContext newContext = new AbilityContext();
                newContext.ReadOnly = true;
                newContext.Parent = context;

                foreach (AbilityAction action in actionsNotFound)
                {
                    action.Execute(newContext);
                }
            }
        }

        /// <summary>
        /// Kind defaults to RANGE_CIRCLE, the iterator names to #TARGET and #INDEX, and MinRange
        /// and RequireEmpty to 0; Range and Actions carry neither a default nor the optional mark.
        /// </summary>
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = MethodInfo.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    { "Kind", new ParseConfig { kind = "ENUM_EXPRESSION", extraParams = new List<object> { typeof(AOEKind) }, defaultValue = Enum.GetName(typeof(AOEKind), AOEKind.RANGE_CIRCLE) } },
                    { "Center", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true } },
                    { "Range", new ParseConfig { kind = "GENERIC_EXPRESSION" } },
                    { "MinRange", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue  = "0"} },
                    { "Origin", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true } },
                    { "End", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true } },
                    { "Actions", new ParseConfig { kind = "ACTION_LIST_EXPRESSION" } },
                    { "IteratorName", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue = "#TARGET" } },
                    { "IteratorIndexName", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true, defaultValue = "#INDEX" } },
                    { "RequireEmpty", new ParseConfig { kind = "GENERIC_EXPRESSION", defaultValue = "0" } },
                    { "Max", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true } },
                    { "Random", new ParseConfig { kind = "GENERIC_EXPRESSION", optional = true } },
                    { "ActionsIfFound", new ParseConfig { kind = "ACTION_LIST_EXPRESSION", optional = true } },
                    { "ActionsIfNotFound", new ParseConfig { kind = "ACTION_LIST_EXPRESSION", optional = true } },
                },
                description = "Executes multiple actions on every hex section by the size, position and shape given by the arguments.\n" +
                              "In every hex, context variables are declared including the iterated hex, and optionally, the iteration index.\n" + 
                              "Possible kinds of area are RANGE_CIRCLE (between the given center and range) and RANGE_LINE (from origin to end, at most a certain range).\n" + 
                              "MinRange is the minimum distance required for a hex to be considered on target, starting from the center given for those kind of areas"
            };
        }
    }
}
