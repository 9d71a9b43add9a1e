// Stand-in for SharpNEAT's FastRandom: a xorshift (Marsaglia) pseudo-random generator, seeded from the clock or a given seed.
using System;

namespace SharpNeatLib.Maths
{
    public class FastRandom
    {
        const double RealUnitInt = 1.0 / (int.MaxValue + 1.0);
        const uint Y = 842502087, Z = 3579807591, W = 273326509;

        uint x, y, z, w;

        public FastRandom() : this(Environment.TickCount) { }

        public FastRandom(int seed)
        {
            x = (uint)seed;
            y = Y;
            z = Z;
            w = W;
        }

        uint NextUInt()
        {
            var t = x ^ (x << 11);
            x = y; y = z; z = w;
            return w = (w ^ (w >> 19)) ^ (t ^ (t >> 8));
        }

        // A value in [lowerBound, upperBound).
        public int Next(int lowerBound, int upperBound)
        {
            if (lowerBound > upperBound) throw new ArgumentOutOfRangeException(nameof(upperBound), "upperBound must be >= lowerBound");
            long range = (long)upperBound - lowerBound;
            return lowerBound + (int)(RealUnitInt * (int)(0x7FFFFFFF & NextUInt()) * range);
        }

        // A value in [0, 1).
        public double NextDouble()
        {
            return RealUnitInt * (int)(0x7FFFFFFF & NextUInt());
        }
    }
}
