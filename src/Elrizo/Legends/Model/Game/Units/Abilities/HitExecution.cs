/*
 * Bundles a HitData with three optional callbacks, each invoked with the execution itself, and an
 * AbilityContext created together with the execution.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class HitExecution
	{
		public HitData hitData;
		public Action<HitExecution> logicInit;
		public Action<HitExecution> logicAfterConnect;

		public Action<HitExecution> logicAlways;
		public void ExecuteInit()
		{
			// The null-conditional invoke skips a callback that was never set; the same holds for
			// the other two.
			logicInit?.Invoke(this);
		}

		public void ExecuteAfterConnect()
		{
			logicAfterConnect?.Invoke(this);
		}

		public void ExecuteAlways()
		{
			logicAlways?.Invoke(this);
		}
		public AbilityContext context = new AbilityContext();
	}
}
