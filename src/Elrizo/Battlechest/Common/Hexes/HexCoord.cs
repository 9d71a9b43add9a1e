using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Battlechest.Common.Hexes {
    /// <summary>
    /// Represents a singular hex on a grid. Use the data class to store specific data about the hex like weather, or player info
    /// </summary>
    [Serializable]
    public struct HexCoord : IEquatable<HexCoord> {
        /// <summary>
        /// essentially a constant that's 6
        /// how many neighboring hexes are in a hex grid
        /// </summary>
        public const int CANT_NEIGHBOURS = 6;

        /// <summary>
        /// q coordinate
        /// </summary>
        public int q;

        /// <summary>
        /// r coordinate
        /// </summary>
        public int r;

        /// <summary>
        /// s coordinate
        /// </summary>
        public int s;

        /// <summary>
        /// direction is number 0-5. start in EAST which is 0 and go counter-clockwise
        /// </summary>
        public static List<HexCoord> directions = new List<HexCoord>
        {
            new HexCoord(+1, 0, -1), new HexCoord(+1, -1, 0), new HexCoord(0, -1, +1),
            new HexCoord(-1, 0, +1), new HexCoord(-1, +1, 0), new HexCoord(0, +1, -1)
        };

        /// <summary>
        /// The direction numbers by name, in the order of directions.
        /// </summary>
        public static class HexMapDirection
        {
            public const int EAST = 0;
            public const int NORTH_EAST = 1;
            public const int NORTH_WEST = 2;
            public const int WEST = 3;
            public const int SOUTH_WEST = 4;
            public const int SOUTH_EAST = 5;
        }

        /// <summary>
        /// the diagonal directions. start going from the east going for 2 then increase for each subsequent direction
        /// </summary>
        public static List<HexCoord> diagonals = new List<HexCoord>
        {
            new HexCoord(+2, -1, -1), new HexCoord(+1, -2, +1), new HexCoord(-1, -1, +2),
            new HexCoord(-2, +1, +1), new HexCoord(-1, +2, -1), new HexCoord(+1, +1, -2)
        };

        /// <summary>
        /// Create a new hex coord with the given coordinates
        /// </summary>
        /// <param name="q">The q coordinate</param>
        /// <param name="r">the r coordinate</param>
        /// <param name="s">the s coordinate</param>
        public HexCoord(int q, int r, int s) {
            // No check that q + r + s = 0. Length, Distance and the rounding code assume it.
            this.q = q;
            this.r = r;
            this.s = s;
        }

        /// <summary>
        /// Adds two HexCoords together 
        /// </summary>
        /// <param name="a"> hex a</param>
        /// <param name="b">hex b</param>
        /// <returns>a new hex coord in which each QRS are the addition of each others.</returns>
        public static HexCoord Add(HexCoord a, HexCoord b) {
            return new HexCoord(a.q + b.q, a.r + b.r, a.s + b.s);
        }

        /// <summary>
        /// Same as other functions for add and subtract
        /// </summary>
        public static HexCoord Subtract(HexCoord a, HexCoord b) {
            return new HexCoord(a.q - b.q, a.r - b.r, a.s - b.s);
        }

        /// <summary>
        /// Like other, but scales the hexcoord by an int and returns a hexcoord in that same direction
        /// </summary>
        public static HexCoord Scale(HexCoord a, int k) {
            return new HexCoord(a.q * k, a.r * k, a.s * k);
        }

        /// <summary>
        /// returns the direction at the given number
        /// </summary>
        public static HexCoord Direction(int direction) {
            // direction must be 0 to 5, otherwise the list indexer throws
            // ArgumentOutOfRangeException.
            return directions[direction];
        }

        /// <summary>
        /// Returns the neighbor hex for the given hex
        /// </summary>
        /// <param name="hex">original hex</param>
        /// <param name="direction">direction of neighbor</param>
        public static HexCoord Neighbor(HexCoord hex, int direction) {
            return Add(hex, Direction(direction));
        }

        public static HexCoord Neighbor(HexCoord hex, int direction, int directionOffset) {
            // C# % keeps the sign of the left operand, so a negative sum stays negative and is
            // wrapped by adding 6. Example: direction 1, offset -3 gives -2, then 4.
            int fullDirection = (direction + directionOffset) % CANT_NEIGHBOURS;
            if(fullDirection < 0) {
                fullDirection += CANT_NEIGHBOURS;
            }
            return Add(hex, Direction(fullDirection));
        }

        /// <summary>
        /// same as other but uses diagonals instead of directions
        /// </summary>
        public static HexCoord DiagonalNeighbor(HexCoord hex, int direction) {
            // direction must be 0 to 5, as with Direction.
            return Add(hex, diagonals[direction]);
        }

        /// <summary>
        /// finds how far the x,y,z coordinates (in total) are from the grid 0,0
        /// </summary>
        public static int Length(HexCoord hex) {
            // For a valid cube coordinate the absolute parts add up to twice the step count.
            // Example: (2, -1, -1) gives 4 / 2 = 2.
            return (Math.Abs(hex.q) + Math.Abs(hex.r) + Math.Abs(hex.s)) / 2;
        }

        /// <summary>
        /// finds the distance of two hexes - how many may steps it would take to get from a to b
        /// </summary>
        public static int Distance(HexCoord a, HexCoord b) {
            return Length(Subtract(a, b));
        }

        public static List<HexCoord> GetAllNeighbors(HexCoord center) {
            List<HexCoord> hexCoords = new List<HexCoord>();
            for (int i = 0; i < CANT_NEIGHBOURS; i++) {
                hexCoords.Add( Neighbor( center, i) );
            }
            return hexCoords;
        }
        

        /// <summary>
        /// Yields distance + 1 hexes from a to b. Each lerped point is rounded to a whole hex by
        /// the implicit conversion.
        /// </summary>
        public static IEnumerable<HexCoord> Line(HexCoord a, HexCoord b) {
            int distance = HexCoord.Distance(a, b);
            var a_nudge = new FractionalHexCoord(a.q + 0.000001, a.r + 0.000001, a.s - 0.000002);
            var b_nudge = new FractionalHexCoord(b.q + 0.000001, b.r + 0.000001, b.s - 0.000002);
            
            var step = 1.0 / Mathf.Max(distance, 1);
            for (int i = 0; i <= distance; i++) {
                yield return FractionalHexCoord.HexLerp(a_nudge, b_nudge, step * i);
            }
        }
        
        /// <summary>
        /// True only if candidate is one of the hexes Line(a, b) would produce. When a equals b
        /// only a matches.
        /// </summary>
        public static bool IsInLine(HexCoord a, HexCoord b, HexCoord candidate) {
            int distance = HexCoord.Distance(a, b);
            var a_nudge = new FractionalHexCoord(a.q + 0.000001, a.r + 0.000001, a.s - 0.000002);
            var b_nudge = new FractionalHexCoord(b.q + 0.000001, b.r + 0.000001, b.s - 0.000002);
            
            var step = 1.0 / Mathf.Max(distance, 1);
            for (int i = 0; i <= distance; i++) {
                HexCoord lerped = FractionalHexCoord.HexLerp(a_nudge, b_nudge, step * i);
                if (lerped == candidate) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The result is range steps of the interpolation from source toward target. range equal to
        /// the distance gives target, and a larger range extrapolates beyond it.
        /// </summary>
        public static HexCoord GetInLine(HexCoord source, HexCoord target, int range) {
            int distance = HexCoord.Distance(source, target);
            var a_nudge = new FractionalHexCoord(source.q + 0.000001, source.r + 0.000001, source.s - 0.000002);
            var b_nudge = new FractionalHexCoord(target.q + 0.000001, target.r + 0.000001, target.s - 0.000002);
            
            var step = 1.0 / Mathf.Max(distance, 1);
            return FractionalHexCoord.HexLerp(a_nudge, b_nudge, step * range);
        }
        
        /// <summary>
        /// Example: range 0 returns source; a negative range goes the opposite way.
        /// </summary>
        public static HexCoord GetInDirection(HexCoord source, int direction, int range) {
            var directionAndRange = Scale(Direction(direction), range);
            return Add(source, directionAndRange);
        }

        /// <summary>
        /// Returns 0 both for the east neighbour and for a target that is not adjacent.
        /// </summary>
        public static int WhichNeighbour(HexCoord source, HexCoord target) {
            for (int i = 0; i < directions.Count; i++) {
                if (Neighbor(source,i) == target) {
                    return i;
                }
            }

            return 0;
        }
        
        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", q, r, s);
        }

        #region comparators

        public static bool operator ==(HexCoord c1, HexCoord c2)
        {
            return c1.Equals(c2);
        }

        public static bool operator !=(HexCoord c1, HexCoord c2)
        {
            return !c1.Equals(c2);
        }

        public bool Equals(HexCoord other) {
            return q == other.q && r == other.r && s == other.s;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            
            return obj is HexCoord && Equals((HexCoord) obj);
        }

		/// <summary>
		/// unchecked lets the multiply-xor wrap instead of throwing in a checked build. Equal
		/// coordinates always give equal hashes, matching Equals.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = q;
				hashCode = (hashCode * 397) ^ r;
				hashCode = (hashCode * 397) ^ s;
				return hashCode;
			}
		}
        #endregion

        /// <summary>
        /// Returns all the hexes that are within the given range if a ring. 
        /// </summary>
        public static IEnumerable<HexCoord> GetHexsInRing(HexCoord startHex, int range) {
            // Jumps range steps in direction 4, then walks range steps along each of the six
            // directions. This yields 6 * range hexes and ends on the first corner. The center is
            // never included, and a range of 0 or less yields nothing.
            var mod = Scale(Direction(4), range);
            HexCoord coord = Add(startHex, mod);

            for (int i = 0; i < CANT_NEIGHBOURS; i++) {
                for (int j = 0; j < range; j++) {
                    coord = Neighbor(coord, i);
                    yield return coord;
                }
            }
        }
    }
}
