/*
 * Base for every consideration input: subclasses turn a candidate and ability context into a raw
 * score, optionally attaching extra debug details.
 */
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace Elrizo.Legends.Controller.Game.AI
{
	public abstract class AIConsiderationDataSource
	{
		public string name;

		public abstract float GetData(
			ref AIActionCandidate actionCandidate,
			AbilityContext context,
			ref AIUtilityDebugConsideration considerationDebug);
	}
}
