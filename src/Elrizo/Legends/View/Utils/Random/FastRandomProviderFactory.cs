/*
 * Creates FastRandomProvider instances, seeded or unseeded, behind IRandomProviderFactory.
 */
namespace Elrizo.Legends.View.Utils.Random
{
	public class FastRandomProviderFactory : IRandomProviderFactory
	{
		public RandomProvider CreateRandomProvider ()
		{
			return new FastRandomProvider();
		}
		public RandomProvider CreateRandomProvider ( int seed )
		{
			return new FastRandomProvider( seed );
		}
	}
}
