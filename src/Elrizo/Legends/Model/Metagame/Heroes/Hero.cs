/*
 * Wraps a saved HeroDefinition with runtime state built from its archetype's UnitDefinition: a
 * cloned unit definition, map modifier instances and a dummy combat Unit that is given the hero's
 * stats. The constructor's order matters, because RegenerateFakeUnit reapplies the modifiers that
 * ReloadModifiers loaded, and combat modifiers can only be applied once dummyUnit exists.
 * RefreshStats rebuilds heroDefinition.stats from the unit definition while keeping each stat's
 * deviation from the previous archetype. Adding or removing a map modifier also adds or removes
 * its mapped combat modifier on the dummy unit, then adjusts current health for any change in
 * health_max. Level-ups swap to the next archetype, rebuild stats and skills, heal fully and
 * regenerate the dummy unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.AssetBundles;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Model.Metagame.Heroes
{
	public class Hero
	{
		public readonly HeroDefinition heroDefinition;

		/// <summary>
		/// Cloned from the parser's definition for the current archetype and replaced on each
		/// level-up; its stats are the base that stat offsets are measured against.
		/// </summary>
		public UnitDefinition unitDefinition;

		/// <summary>
		/// Kept in step with heroDefinition.modifiers by InnerAddModifier and RemoveModifier;
		/// AddModifier replaces any instance already in the same category.
		/// </summary>
		public List<MapHeroModifierInstance> modifiers = new List<MapHeroModifierInstance>();

		private ExoSkeletonDataAsset _exoSkeletonDataAsset;

		public IMapModifierProvider mapModifierProvider;

		/// <summary>
		/// Rebuilt by RegenerateFakeUnit; InnerApplyCombatModifier and InnerRemoveCombatModifier
		/// use it, so it must exist before either runs.
		/// </summary>
		public Unit dummyUnit;

		private IUpgradeManagerRead upgradeManager;

		public Hero(HeroDefinition heroDefinition, IMapModifierProvider mapModfierProvider,
			IUpgradeManagerRead upgradaManager)
		{
			this.heroDefinition = heroDefinition;
			mapModifierProvider = mapModfierProvider;
			upgradeManager = upgradaManager;
			// RefreshStats gets this same definition as the "old" one, so each offset is the saved
			// hero base minus this archetype's value, which keeps earlier overrides.
			unitDefinition = UnityDefinitionsParser.instance.GetDefinition(heroDefinition.archetype).Clone();
			unitDefinition.heroDefinition = this.heroDefinition;
			RefreshStats(unitDefinition);
			ReloadModifiers();
			UpdateSkills();
			RegenerateFakeUnit();
		}

		/// <summary>
		/// Loaded from the "units" bundle on first read using metaExo and cached; the setter
		/// replaces the cached asset.
		/// </summary>
		public ExoSkeletonDataAsset exoSkeletonDataAsset
		{
			get
			{
				if (_exoSkeletonDataAsset == null)
				{
					_exoSkeletonDataAsset =
						AssetBundleManager.LoadAsset<ExoSkeletonDataAsset>("units", unitDefinition.metaExo);
				}

				return _exoSkeletonDataAsset;
			}
			set => _exoSkeletonDataAsset = value;
		}

		/// <summary>
		/// Only builds instances from saved data; their combat side is applied later by
		/// RegenerateFakeUnit, since dummyUnit does not exist yet here.
		/// </summary>
		private void ReloadModifiers()
		{
			foreach (var modifierData in heroDefinition.modifiers)
			{
				var instance = new MapHeroModifierInstance()
				{
					modifier = mapModifierProvider.GetModifier(modifierData.modifierArchetype),
					modifierData = modifierData,
					target = this,
				};
				modifiers.Add(instance);
			}
		}

		public Stats stats => heroDefinition.stats;

		/// <summary>
		/// Offsets are hero base minus old unit value, for non-expression stats the old definition
		/// also has. Example: old health_max 100, hero base 120 gives offset 20; a new definition
		/// with 150 writes 170.
		/// </summary>
		public void RefreshStats(UnitDefinition oldUnitDefinition)
		{
			var originalStats = heroDefinition.stats.SimpleClone();
			heroDefinition.stats = originalStats;
			var originalHeroOffsets = heroDefinition.stats.stats
				.Where(pair =>
				{
					if (pair.Value.IsExpression)
						return false;
					var originalValue = pair.Value.GetBaseValue();
					float oldUnitValue;
					if (!oldUnitDefinition.stats.TryGetValue(pair.Key, out oldUnitValue))
						return false;
					return oldUnitValue != originalValue;
				}).Select(pair =>
				{
					var delta = pair.Value.GetBaseValue() - oldUnitDefinition.stats.GetValueOrDefault(pair.Key);
					return new KeyValuePair<string, float>(pair.Key, delta);
				}).ToList();
			// FirstOrDefault yields a default pair with Value 0 when no offset was kept, so such
			// stats take the plain unit value. Stats only the hero has are left unchanged.
			foreach (var udStatKV in unitDefinition.stats)
			{
				if (originalStats.HasStat(udStatKV.Key))
				{
					var offsetStatKV = originalHeroOffsets.FirstOrDefault(pair => pair.Key == udStatKV.Key);
					originalStats.SetStatValue(udStatKV.Key, udStatKV.Value + offsetStatKV.Value);
				}
				else
				{
					originalStats.AddStat(udStatKV.Key, new ConstantFloatExpression(udStatKV.Value));
				}
			}

			originalStats.AddStats(StatsParser.instance.GetStatsExpressions());
			StatHelper.ApplyStatControls(originalStats);
		}

		/// <summary>
		/// Positive when the hero's base is above the archetype value; a stat missing from the unit
		/// definition counts as 0 there.
		/// </summary>
		public float GetStatOffset(string statId)
		{
			var oldBase = unitDefinition.stats.GetValueOrDefault(statId);
			var newBase = heroDefinition.stats.GetBaseStatValue(statId);
			return newBase - oldBase;
		}

		public void RegenerateFakeUnit()
		{
			// The hero's Stats are assigned to the new unit, and every loaded map modifier's
			// combat counterpart is reapplied to it.
			dummyUnit = new Unit(Vector3.zero, false, null, UnitClass.Generic, UnitGroup.GoodSide, unitDefinition);
			dummyUnit.stats = heroDefinition.stats;
			foreach (var instance in modifiers)
			{
				InnerApplyCombatModifier(instance);
			}

			dummyUnit.AddUpgradesModifiers(upgradeManager);
		}

		public string Name => heroDefinition.name;

		public string UniqueId => unitDefinition.uniqueId;

		public void AddWound(int wounds)
		{
			// Integer Random.Range excludes its upper bound, so each wound deals 5 to 9 damage; 2
			// wounds deal 10 to 18.
			DoDamage(wounds * Random.Range(5, 10));
			stats.IncreseStatValue("wounds", wounds);
		}

		public void DoDamage(float damage)
		{
			ChangeHealthFixed(-Mathf.RoundToInt(damage));
		}

		public void DoHeal(float amount)
		{
			// healing_augmentation is added flat before rounding and the result is floored at 0.
			// Example: heal 10 with augmentation -15 gives -5, so nothing changes.
			var boostedAmount = Mathf.RoundToInt(stats.GetStatValue("healing_augmentation") + amount);
			boostedAmount = Mathf.Max(0, boostedAmount);
			ChangeHealthFixed(boostedAmount);
		}

		private void ChangeHealthFixed(int amount)
		{
			var max = stats.GetStatValue("health_max");
			// Passes 1 and the current health_max as the extra arguments of IncreseStatValue.
			stats.IncreseStatValue("health", amount, 1, max);
		}

		private void ChangeHealthPercent(float amount)
		{
			var max = stats.GetStatValue("health_max");
			var sign = Mathf.Sign(amount);
			// amount is a signed percentage: its magnitude is rescaled from the 0..100 range to
			// 0..1, and the sign is reapplied. The health_max ceiling is enforced by hand below.
			var percentToChange = Util.GeneralLerp(0, 100, 0, 1, Mathf.Abs(amount));
			var adjustedAmount = max * percentToChange * sign;
			stats.IncreseStatValue("health", adjustedAmount, 1);
			if (stats.GetStatValue("health") > max)
			{
				stats.SetStatValue("health", max);
			}
		}

		public MapHeroModifierInstance AddModifier(string modifierArchetype, int duration,
			IAbilityContext parameters)
		{
			var modifierDefinition = mapModifierProvider.GetModifier(modifierArchetype);
			var modifierInstance = mapModifierProvider.GetModifierInstance(modifierDefinition);
			modifierInstance.target = this;
			modifierInstance.modifierData.remaining = duration;
			return AddModifier(modifierInstance);
		}

		public MapHeroModifierInstance AddModifier(string category, int level, int duration)
		{
			// Level 0 means no modifier, so it is logged and null is returned.
			if (level == 0)
			{
				Debug.LogWarningFormat("Modifier: Trying to add modifier from category: {0} and level 0", category);
				return null;
			}

			var modifierDefinition = mapModifierProvider.GetModifier(category, level);
			var modifierInstance = mapModifierProvider.GetModifierInstance(modifierDefinition);
			modifierInstance.target = this;
			modifierInstance.modifierData.remaining = duration;
			return AddModifier(modifierInstance);
		}

		public MapHeroModifierInstance IncreaseModifier(string category, int levelDelta, int duration)
		{
			// Example: at level 2, delta -2 removes it and returns null; delta +1 removes level 2
			// and adds level 3; delta 0 returns the current instance, which may be null.
			var modifierInstance = GetModifierInCategory(category);
			var currentLevel = modifierInstance != null ? modifierInstance.modifier.level : 0;
			var newLevel = currentLevel + levelDelta;
			if (newLevel == currentLevel) return modifierInstance;
			if (currentLevel != 0)
			{
				RemoveModifier(modifierInstance);
			}

			if (newLevel == 0) return null;
			return AddModifier(category, newLevel, duration);
		}

		public MapHeroModifierInstance GetModifierInCategory(string category)
		{
			if (category == null) return null;
			var modifierInstance =
				modifiers.FirstOrDefault(instance => instance.modifier.category == category);
			return modifierInstance;
		}

		public MapHeroModifierInstance AddModifier(MapHeroModifierInstance newInstance)
		{
			// At most one modifier per category is kept: an existing one is fully removed, combat
			// side included, before the new one is added.
			var modifierInstance = GetModifierInCategory(newInstance.modifier.category);
			if (modifierInstance != null)
			{
				RemoveModifier(modifierInstance);
				InnerAddModifier(newInstance);
			}
			else
			{
				InnerAddModifier(newInstance);
			}

			return newInstance;
		}

		private void InnerAddModifier(MapHeroModifierInstance instance)
		{
			// Adding the data to heroDefinition keeps the modifier in the saved definition.
			heroDefinition.modifiers.Add(instance.modifierData);
			modifiers.Add(instance);
			InnerApplyCombatModifier(instance);
		}

		private void InnerApplyCombatModifier(MapHeroModifierInstance instance)
		{
			// Map modifiers without an ability modifier whose mapMapping matches their id have no
			// combat effect and are only tracked.
			var combatModfier =
				AbilitiesDefinitions.instance.ability_modifiers.Values.FirstOrDefault(modifier =>
					modifier.mapMapping == instance.modifier.id);
			if (combatModfier != null)
			{
				instance.combatModifier = combatModfier;
				var combatModifierInstance = new ModifierInstance(combatModfier, new AbilityContext());
				// health_max is captured before the combat modifier changes it, so
				// RefreshDependingAttributes can move current health by the difference.
				var dependingAttributesPrepare = DependingAttributesPrepare();
				dummyUnit.AddModifier(combatModifierInstance, dummyUnit, 0, "fromMap");
				RefreshDependingAttributes(dependingAttributesPrepare, true);
			}
		}

		public void RemoveModifier(MapHeroModifierInstance modifierInstance)
		{
			// The combat side goes first, since its lookup matches on this instance's modifier id.
			InnerRemoveCombatModifier(modifierInstance);
			modifiers.Remove(modifierInstance);
			heroDefinition.modifiers.Remove(modifierInstance.modifierData);
		}

		private void InnerRemoveCombatModifier(MapHeroModifierInstance instance)
		{
			// Only the first matching combat modifier on the dummy unit is removed.
			var modifier = dummyUnit.modifiers.FirstOrDefault(combatModifierInstance =>
				AbilitiesDefinitions.instance.ability_modifiers[combatModifierInstance.ModifierId].mapMapping ==
				instance.modifier.id);
			if (modifier != null)
			{
				var dependingAttributesPrepare = DependingAttributesPrepare();
				dummyUnit.RemoveModifier(modifier);
				RefreshDependingAttributes(dependingAttributesPrepare, false);
			}
		}

		public Dictionary<string, float> DependingAttributesPrepare()
		{
			Dictionary<string, float> dependingAttributesOldMaxs = new Dictionary<string, float>();
			dependingAttributesOldMaxs.Add("health_max", stats.GetStatValue("health_max"));
			return dependingAttributesOldMaxs;
		}

		public void RefreshDependingAttributes(Dictionary<string, float> oldMaxs, bool adding)
		{
			// Example: health 50 of 80, max raised to 100 while adding gives 70. When removing, a
			// raised max leaves health unchanged. A lowered max only applies newMax as the upper
			// limit.
			var originalCurrentHealth = stats.GetStatValue("health");
			var originalMax = oldMaxs["health_max"];
			var newMax = stats.GetStatValue("health_max");
			var increaseMaxDelta = newMax - originalMax;
			if (increaseMaxDelta != 0)
			{
				if (increaseMaxDelta > 0)
				{
					if (!adding)
						increaseMaxDelta = 0;
					stats.IncreseStatValue("health", increaseMaxDelta, 0, newMax);
				}
				else
				{
					stats.IncreseStatValue("health", 0, 0, newMax);
				}
			}
		}

		public void OnEvent(string eventId, AbilityContext context)
		{
			SendEventToModifiers(eventId, context);
		}

		private void SendEventToModifiers(string eventId, AbilityContext context)
		{
			// Iterating a copy lets modifiers add or remove modifiers while handling the event;
			// ones added during dispatch do not get this event.
			var modifierList = new List<MapHeroModifierInstance>(modifiers);
			for (var i = 0; i < modifierList.Count; i++)
			{
				var modifierInstance = modifierList[i];
				modifierInstance.OnEvent(eventId, context);
			}
		}

		public bool MatchesTag(string id)
		{
			return UniqueTag == id || unitDefinition.cinematicTags.Contains(id);
		}

		public string UniqueTag => heroDefinition.guid;

		public void SetLevelUP(string skillChoice)
		{
			// A null next archetype means top level, and nothing happens.
			var nextLevel = unitDefinition.nextLevelArchetype;
			if (nextLevel != null)
			{
				var oldUnitDefinition = unitDefinition;
				Debug.LogFormat("HERO: LevelingUp {0} - from:{1} to:{2}", Name, heroDefinition.archetype,
					nextLevel);
				var unitDef = UnityDefinitionsParser.instance.GetDefinition(nextLevel).Clone();
				unitDef.heroDefinition = heroDefinition;
				// unitDefinition must be swapped before RefreshStats, which reads the new
				// definition and compares it with oldUnitDefinition.
				unitDefinition = unitDef;
				heroDefinition.archetype = nextLevel;

				RefreshStats(oldUnitDefinition);

				heroDefinition.defaultAttack = unitDefinition.defaultSkill;

				if (!string.IsNullOrWhiteSpace(skillChoice))
				{
					heroDefinition.skills.Add(skillChoice);
				}

				UpdateSkills();

				// Healing to full before regenerating the dummy unit; reapplied modifiers that
				// raise health_max also raise health by the same amount.
				stats.SetStatValue("health", stats.GetStatValue("health_max"));
				RegenerateFakeUnit();
			}
		}

		public bool CheckReachedTopLevel()
		{
			return unitDefinition.nextLevelArchetype == null;
		}

		public string GUID => heroDefinition.guid;

		public void UpdateSkills()
		{
			// Skills of the current definition are merged in first, without duplicates.
			if (heroDefinition.skills == null)
			{
				heroDefinition.skills = new List<string>();
			}

			foreach (var skill in unitDefinition.skills)
			{
				if (!heroDefinition.skills.Contains(skill))
				{
					heroDefinition.skills.Add(skill);
				}
			}

			if (unitDefinition.skillProgression != null)
			{
				// level must be 1..3 here or levelUps[level - 1] throws. Non-passive skills count
				// as picks; a count of 1 to 3 maps to levels 1 to 3, anything else to 0. Example:
				// level 3 with one pick adds random options for levels 2 and 3.
				var level = Mathf.RoundToInt(stats.GetStatValue("level"));
				int[] levelUps = {1, 2, 3};
				var expectedPickCount = levelUps[level - 1];
				var skillPicks = heroDefinition.skills.Where(eng).ToList().Count;
				var levelPickedCount = levelUps.ToList().IndexOf(skillPicks) + 1;
				for (var skillIndex = levelPickedCount + 1; skillIndex <= level; skillIndex++)
				{
					var skills = unitDefinition.skillProgression.GetValueOrDefault(skillIndex);
					if (skills == null)
						throw new Exception(string.Format("Hero: could not find skill options for hero level {0}",
							skillIndex));
					// The index i is the option's position in that level's list; options locked
					// for this hero, level and run are excluded.
					var validSkills = skills.Where((s, i) => !MetagameManager.instance.Player.HeroRosterManager
						.IsSkillVariantLockedInRun(unitDefinition.uniqueId, skillIndex, i));

					var skill = validSkills.Random();
					heroDefinition.skills.Add(skill);
				}
			}
			else
			{
				// With no pool, the skill list becomes exactly the definition's skills and drops
				// any others.
				if (unitDefinition.skillPool.IsEmpty())
				{
					heroDefinition.skills = unitDefinition.skills.ToList();
				}
				else
				{
					// Level 1..4 expects level - 1 non-passive skills; missing ones are taken in
					// pool order from pool skills not yet active. Example: level 3 with one active
					// adds one; a negative shortfall adds nothing.
					var level = Mathf.RoundToInt(stats.GetStatValue("level"));
					int[] skillsPerLevel = {0, 1, 2, 3};
					var expectedSkillsCount = skillsPerLevel[level - 1];
					var currentSkillsActive = heroDefinition.skills.Where(enh).ToList();
					var pickedSkills = unitDefinition.skillPool.Where(s => !currentSkillsActive.Contains(s)).ToList();
					heroDefinition.skills.AddRange(pickedSkills.Take(expectedSkillsCount - currentSkillsActive.Count));
				}
			}
		}

		public void ApplyStatOverride(string stat, int value)
		{
			// heroBase is the archetype value, and value is added on top of the current offset.
			// Example: unit 10, hero 12, value 3, width 4: desired 5 is clamped to 4, so the final
			// value is 14.
			var heroValue = stats.GetBaseStatValue(stat);
			var statOffset = GetStatOffset(stat);
			var heroBase = heroValue - statOffset;
			var desiredStatValue = statOffset + value;
			var mapStatWidth = stats.GetStatValue("map_stats_max_modification");
			var statId = "stat_def_width__" + stat;
			// The per-stat width overrides map_stats_max_modification, so the total deviation from
			// the archetype stays within plus or minus width.
			var width = stats.GetStatValue(statId, mapStatWidth);
			var statIdMin = "stat_def_min__" + stat;
			var min = stats.GetStatValue(statIdMin, float.MinValue);
			desiredStatValue = Mathf.Clamp(desiredStatValue, -width, width);
			var finalValue = Mathf.Max(heroBase + desiredStatValue, min);
			var dependingAttributesPrepare = DependingAttributesPrepare();
			stats.OverrideStatValue(stat, finalValue);
			RefreshDependingAttributes(dependingAttributesPrepare, true);
		}

		public void ApplyStatOverrideLimited(string stat, int value)
		{
			// Moves the stat only back toward its archetype value, never past it. Example: offset
			// -3 with value 5 applies 3, restoring the base; same-sign or zero inputs do nothing.
			var statOffset = GetStatOffset(stat);
			if (value > 0 && statOffset < 0)
			{
				var maxToReachBase = System.Math.Min(-statOffset, value);
				ApplyStatOverride(stat, Mathf.RoundToInt(maxToReachBase));
			}
			else if (value < 0 && statOffset > 0)
			{
				var maxToReachBase = System.Math.Max(-statOffset, value);
				ApplyStatOverride(stat, Mathf.RoundToInt(maxToReachBase));
			}
		}

		/// <summary>
		/// Follows the nextLevelArchetype chain to its last definition. The parser's instance is
		/// returned without cloning, and the parameter shadows the field.
		/// </summary>
		public UnitDefinition GetMaxLevel(UnitDefinition unitDefinition)
		{
			var next = unitDefinition;
			while (!string.IsNullOrEmpty(next.nextLevelArchetype))
			{
				next = UnityDefinitionsParser.instance.GetDefinition(next.nextLevelArchetype);
			}

			return next;
		}

		/// <summary>
		/// Finds the ability for s and returns true only for a known non-passive ability;
		/// UpdateSkills counts these as picks in the progression branch.
		/// </summary>
		private bool eng(string s)
		{
			var ability = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(s);
			if (ability == null)
			{
				Debug.LogErrorFormat("HERO: Can't find skill: {0} in hero: {1}", s, Name);
				return false;
			}
			// A missing skill is logged and not counted as a pick.
			return !ability.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE);
		}

		/// <summary>
		/// Same test as eng, used by UpdateSkills to count active skills in the skill-pool branch.
		/// </summary>
		private bool enh(string s)
		{
			var ability = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(s);
			if (ability == null)
			{
				Debug.LogErrorFormat("HERO: Can't find skill: {0} in hero: {1}", s, Name);
				return false;
			}
			return !ability.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE);
		}
	}
}
