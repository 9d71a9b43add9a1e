/*
 * Buckets grid items by integer cost, with one list for each cost from 0 to the constructor's
 * maxCost, and streams them back cost by cost.
 */
using System.Collections;
using System.Collections.Generic;

namespace Elrizo.Battlechest.Common.Hexes {
    public class HexGridByCost<T> {
        public List<List<HexGridItem<T>>> hexesByCost = new List<List<HexGridItem<T>>>();
        
        /// <summary>
        /// Creates maxCost + 1 empty lists, and a negative maxCost leaves none.
        /// </summary>
        public HexGridByCost(int maxCost) {
            for (int i = 0; i <= maxCost; i++) {
                hexesByCost.Add(new List<HexGridItem<T>>());
            }
        }
        
        public IEnumerable<HexGridItem<T>> Flatten() {
            return Flatten(0, hexesByCost.Count);
        }
        
        /// <summary>
        /// Bounds are clamped to the existing lists, so out-of-range values yield fewer or no items
        /// instead of throwing.
        /// </summary>
        public IEnumerable<HexGridItem<T>> Flatten( int min, int maxExclusive ) {
            min = System.Math.Max(0, min);
            maxExclusive = System.Math.Min(hexesByCost.Count, maxExclusive);
            for (int i = min; i < maxExclusive; i++) {
                List<HexGridItem<T>> row = hexesByCost[i];
                foreach (var hex in row) {
                    yield return hex;
                }
            }
        }
    }
}
