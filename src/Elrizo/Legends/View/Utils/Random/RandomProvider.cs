namespace Elrizo.Legends.View.Utils.Random
{
	/// <summary>
	/// A source of random numbers that can be seeded, so that a seeded arena or combat replays the
	/// same rolls.
	/// </summary>
	public interface RandomProvider
	{
		/// <summary>
		/// An integer in [min, max).
		/// </summary>
		int Next ( int min, int max );

		/// <summary>
		/// A float in [min, max).
		/// </summary>
		float Next ( float min, float max );
	}
}
