namespace Elrizo.Legends.View.Utils.Random
{
	/// <summary>
	/// Makes random providers of one kind; PlatformManager holds the one the game uses.
	/// </summary>
	public interface IRandomProviderFactory
	{
		RandomProvider CreateRandomProvider ();
		RandomProvider CreateRandomProvider ( int seed );
	}
}
