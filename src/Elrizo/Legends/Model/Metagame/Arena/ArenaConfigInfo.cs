/*
 * Declares an empty arena config type with no fields or behavior.
 */
namespace Elrizo.Legends.Model.Metagame.Arena
{
	public class ArenaConfigInfo
	{
	}
}
