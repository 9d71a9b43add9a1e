/*
 * Adapts SharpNeat's FastRandom to RandomProvider, with or without a seed.
 */
using System;
using SharpNeatLib.Maths;

namespace Elrizo.Legends.View.Utils.Random
{
	public class FastRandomProvider : RandomProvider
	{
		private readonly FastRandom fastRandom;

		public FastRandomProvider ()
		{
			fastRandom = new FastRandom();
		}

		public FastRandomProvider ( int seed )
		{
			fastRandom = new FastRandom( seed );
		}

		public int Next ( int min, int max )
		{
			return fastRandom.Next( min, max );
		}

		public float Next ( float min, float max )
		{
			var v = fastRandom.NextDouble();
			// NextDouble is scaled linearly onto min to max: a draw of 0.25 with min 2 and max 6
			// gives 3.
			return (float) ( min + v * ( max - min ) );
		}
	}
}
