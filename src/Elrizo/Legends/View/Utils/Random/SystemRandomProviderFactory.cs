/*
 * Creates SystemRandomProvider instances, seeded or unseeded; equal seeds give System.Random's
 * repeatable sequence.
 */
namespace Elrizo.Legends.View.Utils.Random
{
	public class SystemRandomProviderFactory : IRandomProviderFactory
	{
		public RandomProvider CreateRandomProvider ()
		{
			return new SystemRandomProvider();
		}
		public RandomProvider CreateRandomProvider ( int seed )
		{
			return new SystemRandomProvider( seed );
		}
	}
}
