/*
 * Holds a route over the hex grid as an ordered list of steps, each carrying its own AP cost and
 * the running total so far, plus a separate list of grid items in remainder. The route's total
 * cost is read off the last step.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units
{
    public class Path
    {
        /// <summary>
        /// Static counter shared by every Step: each new Step takes the current value and then
        /// increments it, so ids rise in creation order across all paths, not per path.
        /// </summary>
        public static int stepIdNext;

        public class Step
        {
            public HexGridItem<GameHexGridItemData> node;
            public int costsAP;
            public int accumulatedCost;
            public int stepId;

            public Step()
            {
                stepId = stepIdNext++;
            }

            public override string ToString()
            {
                return
                    $"coord:{node.coord} - stepCost:{costsAP} - accumulatedCost:{accumulatedCost} - stepId:{stepId}";
            }
        }

        public List<Step> steps = new List<Step>();

        public List<HexGridItem<GameHexGridItemData>> remainder =
            new List<HexGridItem<GameHexGridItemData>>();

        /// <summary>
        /// Relies on steps being appended in order with accumulatedCost kept as a running sum; an
        /// empty path costs 0.
        /// </summary>
        public int Cost => !steps.IsEmpty() ? steps.Last().accumulatedCost : 0;

        public override string ToString()
        {
            var ret = new System.Text.StringBuilder();

            for (var i = 0; i < steps.Count; ++i)
            {
                var step = steps[i];
                ret.AppendFormat("{0} - coord:{1} - stepCost:{2} - accumulatedCost:{3} - stepId:{4}\n", i, step.node.coord,
                    step.costsAP, step.accumulatedCost, step.stepId);
            }

            return ret.ToString();
        }
    }
}
