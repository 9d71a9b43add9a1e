/*
 * Pairs an Activity with the id of the item, skill or weapon that provides it. The item and weapon
 * kinds add nothing to the base. The skill kind forwards cooldown, AP cost, icon, variable lookups
 * and turn-start handling to its AbilityInstance, so those answers track the instance's current
 * state rather than copies taken at construction.
 */
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units
{
	public class ActivityPointer
	{
		public string activityId;
		public Activity activity;
		public int actionPointsCost;

		public ActivityPointer(string activityId, Activity activity)
		{
			this.activityId = activityId;
			this.activity = activity;
		}
	}

	public class ItemActivityPointer : ActivityPointer
	{
		public ItemActivityPointer(string itemId, Activity activity) : base(itemId, activity)
		{ }
	}

	public class SkillActivityPointer : ActivityPointer
	{
		public AbilityInstance abilityInstance;
		/// <summary>
		/// Fixed at construction and false when the argument is omitted; nothing here changes it
		/// afterwards.
		/// </summary>
		private bool isInteractive;

		public SkillActivityPointer(string skillId, Activity activity, AbilityInstance abilityInstance, bool isInteractive = false) :
			base(skillId, activity)
		{
			this.abilityInstance = abilityInstance;
			this.isInteractive = isInteractive;
		}

		public bool IsOnCooldown => abilityInstance.IsOnCooldown;

		public int Cooldown => abilityInstance.AbilityCooldown;

		public float ResolveVariable(string variableName) =>
			abilityInstance.ResolveFloatVariable(variableName);

		public string ResolveStringVariable(string variableName) =>
			abilityInstance.ResolveStringVariable(variableName);

		public string Icon => abilityInstance.Icon;
		public int APCost => abilityInstance.AbilityAPCost;

		public bool IsInteractive => isInteractive;

		public string AbilityId => abilityInstance.AbilityId;

		public void TurnStarted()
		{
			// Skipped when no ability instance is attached, so a pointer without one can still
			// receive turn starts.
			if (abilityInstance != null)
				abilityInstance.TurnStarted();
		}

		public int TurnsRemainingInCooldown => abilityInstance.TurnsRemainingInCooldown;

		public bool CanExecute => abilityInstance.CanExecute;

		public void ResetCooldown()
		{
			// Skipped when no ability instance is attached.
			if (abilityInstance != null)
				abilityInstance.ResetCooldown();
		}
	}

	public class WeaponActivityPointer : ActivityPointer
	{
		public WeaponActivityPointer(string weaponId, Activity activity) : base(weaponId, activity)
		{ }
	}
}
