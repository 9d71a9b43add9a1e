/*
 * Loads upgrade definitions from a JSON config grouped into categories. For each category it
 * tracks how many levels the player has bought and how many apply in the current run. Parse fills
 * each definition's category id, category index and 1-based level, and Init then indexes the
 * definitions by id. Persistent levels come from Load; run levels come from LoadRun, or from
 * SnapshotUpgrades, which copies the persistent list into the run. An upgrade is enabled once its
 * category level reaches the upgrade's level. Available stars are the player levels beyond the
 * first, minus the total levels bought.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    [Serializable]
    public class UpgradeDefinition
    {
        public string id;
        public string icon;
        public List<string> modifiers;

        /// <summary>
        /// Filled by Parse from the definition's position in the config, not read from JSON.
        /// </summary>
        [NonSerialized] public string category;
        [NonSerialized] public int categoryIndex;
        [NonSerialized] public int level;
    }

    [Serializable]
    public class UpgradeDefinitionConfigCategory
    {
        public string categoryId;
        public string icon;
        public List<UpgradeDefinition> levels;
    }

    [Serializable]
    public class UpgradeDefinitionConfig
    {
        public List<UpgradeDefinitionConfigCategory> categories;

        /// <summary>
        /// Strips comments before JsonUtility parses the text. Example: the second entry in the
        /// first category gets categoryIndex 0 and level 2. A missing modifiers list becomes an
        /// empty one, so readers can iterate it without a null check.
        /// </summary>
        public static UpgradeDefinitionConfig Parse(string text)
        {
            var config = JsonUtility.FromJson<UpgradeDefinitionConfig>(Util.StripComments(text));
            for (var category = 0; category < config.categories.Count; category++)
            {
                var categoryConfig = config.categories[category];
                for (var level = 0; level < categoryConfig.levels.Count; level++)
                {
                    var levelConfig = categoryConfig.levels[level];
                    levelConfig.category = categoryConfig.categoryId;
                    levelConfig.categoryIndex = category;
                    levelConfig.level = level + 1;
                    if (levelConfig.modifiers == null)
                    {
                        levelConfig.modifiers = new List<string>();
                    }
                }
            }

            return config;
        }
    }

    public class UpgradeManager : IUpgradeManager, IUpgradeManagerRead
    {
        /// <summary>
        /// Number of categories that UpgradesAffecting scans. The config needs at least this many
        /// categories, or the list indexer throws.
        /// </summary>
        public const int CANT_UPGRADE_CATEGORIES = 6;
        public const int UPGRADE_MAX_LEVEL = 5;

        /// <summary>
        /// Both lists are indexed by category index and hold the level bought in that category.
        /// </summary>
        private List<int> upgradeLevelsPlayers;
        private List<int> upgradeLevelsInRun;

        private Dictionary<string, UpgradeDefinition> upgradeDefinitions;
        private UpgradeDefinitionConfig upgradeDefinitionsConfig;

        public IPlayerManager playerManager;

        [Serializable]
        public class UpgradesSave
        {
            public List<int> upgradeLevels;
        }

        [Serializable]
        public class UpgradesRunSave
        {
            public List<int> upgradeLevels;
        }

        public void Init()
        {
            TextAsset upgradesConfigAsset = ResourcesWrapper.Load<TextAsset>("Balance/Upgrades/UpgradesConfig");
            upgradeDefinitionsConfig = UpgradeDefinitionConfig.Parse(upgradesConfigAsset.text);

            upgradeDefinitions = new Dictionary<string, UpgradeDefinition>();

            foreach (var category in upgradeDefinitionsConfig.categories)
            {
                foreach (var level in category.levels)
                {
                    // Dictionary.Add throws if two levels anywhere in the config share an id.
                    upgradeDefinitions.Add(level.id, level);
                }
            }
        }

        public UpgradeDefinitionConfig UpgradeDefinitionConfig => upgradeDefinitionsConfig;

        public bool IsEnabled(string id, bool inRun)
        {
            var upgradeLevels = inRun ? upgradeLevelsInRun : upgradeLevelsPlayers;
            return IsEnabled(id, upgradeLevels);
        }

        public int CategoryLevel(int category, bool inRun)
        {
            var upgradeLevels = inRun ? upgradeLevelsInRun : upgradeLevelsPlayers;
            return CategoryLevel(category, upgradeLevels);
        }

        /// <summary>
        /// Example: player level 6 gives 5 stars gained. Levels 2 and 1 in two categories spend 3,
        /// which leaves 2.
        /// </summary>
        public int StarsAvailable
        {
            get
            {
                int gainedXP = upgradeLevelsPlayers.Sum();

                return StarsGained - gainedXP;
            }
        }

        public int StarsGained => playerManager.Level - 1;

        /// <summary>
        /// Refuses to overwrite a run list that holds any nonzero level. A run list must already be
        /// present, from LoadRun, because Any runs on it before the copy.
        /// </summary>
        public void SnapshotUpgrades()
        {
            if (upgradeLevelsInRun.Any(i => i > 0))
            {
                throw new Exception("Upgrades: Can only snapshot upgrades on empty run");
            }

            upgradeLevelsInRun = upgradeLevelsPlayers.ToList();
        }

        /// <summary>
        /// Only the upper bound is checked, and category must be a valid index into the chosen
        /// list.
        /// </summary>
        public void SetCategoryLevel(int category, int value, bool inRun)
        {
            if (value > UPGRADE_MAX_LEVEL)
            {
                throw new Exception($"Upgrade: Cant set upgrade level bigger than {UPGRADE_MAX_LEVEL}");
            }

            var upgradeLevels = inRun ? upgradeLevelsInRun : upgradeLevelsPlayers;
            upgradeLevels[category] = value;
        }

        /// <summary>
        /// Among the first six categories, the first whose UPGRADES_ tag the unit carries decides
        /// the result, using run levels. A run level of 0 gives null and a run level of 2 gives
        /// that category's first two definitions. A unit with no matching tag also gets null.
        /// </summary>
        public List<UpgradeDefinition> UpgradesAffecting(Model.Game.Units.UnitDefinition unitDefinition)
        {
            for (var category = 0; category < CANT_UPGRADE_CATEGORIES; category++)
            {
                var categoryConfig = upgradeDefinitionsConfig.categories[category];
                var cinematicTag = "UPGRADES_" + categoryConfig.categoryId;
                if (unitDefinition.cinematicTags.Contains(cinematicTag))
                {
                    int categoryLevel = CategoryLevel(category, true);
                    if (categoryLevel == 0)
                    {
                        return null;
                    }

                    return categoryConfig.levels.Take(categoryLevel).ToList();
                }
            }

            return null;
        }

        /// <summary>
        /// Example: an upgrade at level 3 is enabled once its category holds 3 or more. An unknown
        /// id throws rather than counting as disabled.
        /// </summary>
        private bool IsEnabled(string id, List<int> upgradeLevels)
        {
            UpgradeDefinition upgrade = upgradeDefinitions.GetValueOrDefault(id, null);
            if (upgrade == null)
            {
                throw new Exception($"Could not find upgrade with id {id}");
            }

            return upgradeLevels[upgrade.categoryIndex] >= upgrade.level;
        }

        private int CategoryLevel(int category, List<int> upgradeLevels)
        {
            return upgradeLevels[category];
        }

        /// <summary>
        /// Save, Load, SaveRun and LoadRun all copy the lists, so the manager and the save objects
        /// do not share them.
        /// </summary>
        public UpgradesSave Save()
        {
            return new UpgradesSave
            {
                upgradeLevels = upgradeLevelsPlayers.ToList(),
            };
        }

        public void Load(UpgradesSave save)
        {
            upgradeLevelsPlayers = save.upgradeLevels.ToList();
        }

        public UpgradesRunSave SaveRun()
        {
            return new UpgradesRunSave
            {
                upgradeLevels = upgradeLevelsInRun.ToList(),
            };
        }

        public void LoadRun(UpgradesRunSave save)
        {
            upgradeLevelsInRun = save.upgradeLevels.ToList();
        }

        /// <summary>
        /// Clears only the run levels; persistent levels stay loaded. SnapshotUpgrades throws until
        /// LoadRun runs again.
        /// </summary>
        public void Unload()
        {
            upgradeLevelsInRun = null;
        }
    }
}
