/*
 * Adapts System.Random to RandomProvider, with or without a seed; the int Next excludes max.
 */
using System;

namespace Elrizo.Legends.View.Utils.Random
{
	public class SystemRandomProvider : RandomProvider
	{
		private readonly System.Random random;

		public SystemRandomProvider ()
		{
			random = new System.Random();
		}

		public SystemRandomProvider ( int seed )
		{
			random = new System.Random( seed );
		}

		public int Next ( int min, int max )
		{
			return random.Next( min, max );
		}

		public float Next ( float min, float max )
		{
			var v = random.NextDouble();
			// NextDouble's range, from 0 up to 1, is mapped linearly onto min to max.
			return (float) ( min + v * ( max - min ) );
		}
	}
}
