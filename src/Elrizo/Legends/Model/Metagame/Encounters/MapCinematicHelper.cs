/*
 * Holds a script manager reference and has no logic of its own.
 */
using Elrizo.Legends.Model.Metagame.Scripts;

namespace Elrizo.Legends.Model.Metagame.Encounters
{
	public class MapCinematicHelper
	{
		public IScriptManager scriptManager;
	}
}
