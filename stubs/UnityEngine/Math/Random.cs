// Stand-in for the engine's Random: a seeded generator with ranges, points and rotations.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State { internal int s0, s1; }

        static System.Random s_Rng = new System.Random(Environment.TickCount);
        static int s_Seed = Environment.TickCount;
        static int s_Draws;

        public static void InitState(int seed) { s_Seed = seed; s_Rng = new System.Random(seed); s_Draws = 0; }
        // The state is the seed and the number of draws since: restoring it replays the generator to that point.
        public static State state
        {
            get => new State { s0 = s_Seed, s1 = s_Draws };
            set { InitState(value.s0); for (int i = 0; i < value.s1; i++) Next(); }
        }

        static double Next() { s_Draws++; return s_Rng.NextDouble(); }

        public static float value => (float)Next();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Next() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return minInclusive + (int)Math.Floor(Next() * ((long)maxExclusive - minInclusive));
        }
        public static Vector2 insideUnitCircle
        {
            get { double a = Next() * 2 * Math.PI, r = Math.Sqrt(Next()); return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a))); }
        }
        public static Vector3 onUnitSphere
        {
            get { double z = Next() * 2 - 1, a = Next() * 2 * Math.PI, r = Math.Sqrt(1 - z * z); return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z); }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(Next(), 1.0 / 3.0);
        public static Quaternion rotation => rotationUniform;
        public static Quaternion rotationUniform
        {
            get
            {
                double u1 = Next(), u2 = Next() * 2 * Math.PI, u3 = Next() * 2 * Math.PI, a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
            => Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
    }
}
