/*
 * Inspector-driven component that pushes debug overrides into the live MetagameManager: heroes,
 * darkness, quest context values, upgrade levels, arena diversifiers and a custom event. Each
 * Override method does nothing unless its flag is set. The exception is arena mode, where heroes
 * always go to the arena party and darkness is skipped. isArena also picks the arena quest status
 * or the last map quest status as the context to edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.Model.Metagame.Cheats
{
	public class SaveGameOverrideNew : MonoBehaviour
	{
		public List<HeroOverrideInfo> heroes;
		public bool overrideHeroes;
		
		public bool overrideDarkness;
		public int darknessCounter;
		
		public List<ContextOverride> questContextOverride;
		public bool overrideQuestContext;
		public string QuestToUse;
		
		public List<int> upgradeLevels;
		public bool overrideUpgradeLevels;
		
		public UnityEvent customEvent;
		
		public bool isArena;
		public bool overrideArenaDiversifiers;
		public List<string> arenaDiversifiers;

		public void OverrideHeroes()
		{
			if(isArena)
			{
				MetagameManager.instance.ArenaManager.SetParty(heroes);
				return;
			}
			
			if(!overrideHeroes)
			{
				return;
			}
			
			// Existing heroes are discarded first, so the list fully replaces the roster.
			MetagameManager.instance.HeroManager.GetAllHeroes().Clear();

			foreach (var heroOverrideInfo in heroes)
			{
				// Entries beginning with # are skipped, so an entry can be switched off without
				// being deleted.
				if (heroOverrideInfo.archetype.StartsWith("#"))
				{
					continue;
				}
				// An archetype that is a definition key is added as is, ignoring its skill
				// variants. Otherwise it is treated as a uniqueId and resolved to its level-1
				// definition.
				if (UnityDefinitionsParser.instance.Definitions.GetValueOrDefault(heroOverrideInfo.archetype) != null)
				{
					MetagameManager.instance.HeroManager.AddHero(heroOverrideInfo.archetype);
				}
				else
				{
					var lvl1 = UnityDefinitionsParser.instance.Definitions.Values.FirstOrDefault(definition => definition.uniqueId == heroOverrideInfo.archetype && Mathf.RoundToInt(definition.stats.GetValueOrDefault("level", -1)) == 1);
					if (lvl1 == null)
					{
						throw new Exception("SAVEGAMEOVERRIDE: could not find hero lvl1 with uniqueId: " + heroOverrideInfo.archetype);
					}
					var hero = MetagameManager.instance.HeroManager.AddHero(lvl1.id);
					// Each entry is one level-up. Blank entries and entries naming a base skill
					// pass null, and entries past top level are skipped.
					foreach (var skilVariant in heroOverrideInfo.skillVariants)
					{
						if (hero.CheckReachedTopLevel())
						{
							continue;
						}

						string value = string.IsNullOrWhiteSpace(skilVariant) ? null : skilVariant.Trim();
						if (hero.heroDefinition.skills.Contains(value))
						{
							value = null;
						}
						hero.SetLevelUP(value);
					}

				}
			}
		}
		
		public void OverrideDarkness()
		{
			if(isArena)
				return;
			
			if(!overrideDarkness)
				return;
			
			MetagameManager.instance.MapManager.DarknessLevel = darknessCounter;
		}

		public void OverrideQuestContext()
		{
			if(!overrideQuestContext)
				return;

			var context = isArena
				? MetagameManager.instance.ArenaManager.QuestStatus.context
				: MetagameManager.instance.MapManager.LastQuestStatus.context;

			foreach (var contextOverride in questContextOverride)
			{
				context.SetObject(contextOverride.key, contextOverride.value);
			}
		}
		
		public void OverrideUpgradeLevels()
		{
			if(!overrideUpgradeLevels)
				return;

			// The index is passed as the category and the value as the level, so {0,2,0,0,0,0}
			// sets category 1 to 2.
			for (int i = 0; i < upgradeLevels.Count; i++)
			{
				int category = upgradeLevels[i];
				MetagameManager.instance.Player.UpgradeManager.SetCategoryLevel(i, category, true);
			}
		}
		
		public void OverrideArenaDiversifiers()
		{
			if(!overrideArenaDiversifiers)
				return;

			// ToList copies the list, so later inspector edits do not change the active set.
			MetagameManager.instance.ArenaManager.ActiveDiversifiers = arenaDiversifiers.ToList();
		}

		public void TriggerCustomEvent()
		{
			customEvent.Invoke();
		}
		
		private void OnValidate()
		{
			// Unity calls this when inspector values change; any length other than six resets the
			// list to six zeros.
			if (upgradeLevels.Count != 6)
			{
				upgradeLevels = new List<int>{0,0,0,0,0,0};
			}
		}

		[Serializable]
		public class HeroOverrideInfo
		{
			public string archetype;
			public List<string> skillVariants;
		}

		[Serializable]
		public class ContextOverride
		{
			public string key;
			public string value;
		}
	}
}
