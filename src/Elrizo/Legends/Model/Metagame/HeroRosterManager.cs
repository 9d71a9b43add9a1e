/*
 * Tracks per-hero metagame progress (unlock flag, XP, last rank shown, unlock-seen flag) in a
 * dictionary keyed by hero id, along with the three-hero party. Init must run first. It parses the
 * roster config, using a text file under the mod folder instead when that file has more than ten
 * characters, and it rebuilds the static XP brackets that every level calculation reads. Load
 * fills the dictionary from a save, and GetData creates default entries on demand. Save writes
 * back only the non-default entries plus entries for heroes that have no definition. Level comes
 * from XP through the brackets and is capped by the hero's max level, which also gates skill
 * variants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Metagame.Screens.Logic;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    public class HeroRosterManager : IHeroRosterManager
    {
        /// <summary>
        /// Width of each XP bracket. Init turns these into the consecutive ranges 0–999, 1000–2499,
        /// 2500–4999 and 5000–9999 for levels 0 to 3, then appends a level 4 bracket that starts at
        /// 10000.
        /// </summary>
        public static int[] XP_PER_LEVEL = {1000, 1500, 2500, 5000};
        /// <summary>
        /// Static and rebuilt by each Init call, so all instances share it and it stays null until
        /// Init has run. A bracket's position in the list equals its level.
        /// </summary>
        public static List<HeroRosterXPBracket> XP_BRACKETS;
        /// <summary>
        /// Per-hero save entries keyed by hero id. Load replaces the dictionary and Unload sets it
        /// to null.
        /// </summary>
        private Dictionary<string, HeroRosterItemSave> heroRosterState;
        private List<string> party;
        private HeroRosterConfig heroRosterConfig;
        /// <summary>
        /// Assigned from outside. Only IsUnlocked reads it, for heroes that an achievement unlocks.
        /// </summary>
        public IAchievementManager achievementManager;
        //heroes in the save that doesn't exist anymore, to preserve in the save file
        private List<HeroRosterItemSave> stowawayItems;
        
        /// <summary>
        /// The row is the skill index, the column is the skill variant and the value is the minimum
        /// hero level for that variant. Rows 0 and 1 hold a single zero, so their one variant is
        /// open at any level. Rows 2 and 3 open extra variants at levels 1 and 3, and at levels 2
        /// and 4.
        /// </summary>
        private readonly int[][] skillUnlockRequirements = {
            new int[1],
            new int[1],
            new int[3] {0, 1, 3},
            new int[3] {0, 2, 4},
        };
        public void Init()
        {
            TextAsset heroRosterConfigAsset = ResourcesWrapper.Load<TextAsset>("Balance/HeroRoster/HeroRoster");
            string modHeroRosterPath = System.IO.Path.Combine(ModManager.GetModFolderPath(), "RLHeroes", "heroes_roster.txt");
            // An existing file with more than ten characters replaces the built-in config. A
            // shorter file is overwritten with the built-in text, so later Init calls read the
            // full config from it.
            if (File.Exists(modHeroRosterPath))
            {
                TextAsset modHeroRoster = new TextAsset(File.ReadAllText(modHeroRosterPath));
                if (modHeroRoster.text.Length > 10)
                {
                    heroRosterConfigAsset = new TextAsset(modHeroRoster.text);
                }
                else
                {
                    File.WriteAllText(modHeroRosterPath, heroRosterConfigAsset.text);
                }
            }
            
            heroRosterConfig = HeroRosterConfig.Parse(heroRosterConfigAsset.text);

            // Each bracket's min is the sum of the earlier widths and its max is one below the
            // next min, so every XP value from 0 to 9999 falls in exactly one bracket with no
            // gaps.
            var brackets = new List<HeroRosterXPBracket>();
            var lastRangeMax = 0;
            for (int i = 0; i < XP_PER_LEVEL.Length; i++)
            {
                int newWidth = XP_PER_LEVEL[i];
                var bracket = new HeroRosterXPBracket();
                bracket.index = i;
                bracket.min = lastRangeMax;
                lastRangeMax += newWidth;
                bracket.max = lastRangeMax - 1;
                bracket.width = newWidth;
                brackets.Add(bracket);
            }
            // The final bracket covers only 10000–10001, but GetLevelForXP falls back to it for
            // any larger XP, so it acts as an open-ended top level.
            brackets.Add(new HeroRosterXPBracket
            {
                index = brackets.Count,
                min = lastRangeMax,
                max = lastRangeMax + 1,
                width = 1,
            });
            XP_BRACKETS = brackets;
        }


        public HeroRosterConfig HeroRosterConfig => heroRosterConfig;

        /// <summary>
        /// Includes every id that GetData has created since Load, even heroes that were only
        /// queried, not just those read from the save.
        /// </summary>
        public List<string> HeroIds()
        {
            return heroRosterState.Keys.ToList();
        }

        /// <summary>
        /// Checks in order: the saved unlocked flag, then a config entry with locked false (which
        /// persists the unlock), then an unlock achievement. With file access disabled, an
        /// achievement-gated hero reports unlocked without being saved as unlocked. Because this
        /// method can write state, any loop that calls it can change what Save writes.
        /// </summary>
        public bool IsUnlocked(string id)
        {
            var itemSave = heroRosterState.GetValueOrDefault(id, null);
            if (itemSave?.unlocked == true)
            {
                return true;
            }
            var cfg = heroRosterConfig.all.GetValueOrDefault(id, null);
            if (!cfg.locked)
            {
                Unlock(id);
                return true;
            }

            if (!string.IsNullOrWhiteSpace(cfg.unlockAchievement))
            {
                if (SaveGameManager.disableFileAccess)
                {
                    return true;
                }
                var completed = achievementManager.IsCompleted(cfg.unlockAchievement);
                if (completed)
                {
                    Unlock(id);
                }
                return completed;
            }
            return false;
        }

        /// <summary>
        /// Creates the entry through GetData if it is missing. Lock only clears the flag and leaves
        /// XP and the seen fields as they are.
        /// </summary>
        public void Unlock(string id)
        {
            var itemSave = GetData(id);
            itemSave.unlocked = true;
        }

        public void Lock(string id)
        {
            var itemSave = GetData(id);
            itemSave.unlocked = false;
        }



        public int GetXP(string id)
        {
            var itemSave = GetData(id);
            return itemSave.xp;
        }
        

        /// <summary>
        /// Adds the XP, then clamps the total between 0 and the first XP value of the hero's
        /// max-level bracket. Example: max level 2 selects bracket 2 with min 2500, so 2000 XP plus
        /// 900 ends at 2500.
        /// </summary>
        public void GainXP(string id, int xp)
        {
            var itemSave = GetData(id);
            itemSave.xp += xp;

            int maxLevel = GetHeroMaxLevel(id);
            var bracket = XP_BRACKETS[maxLevel];
            itemSave.xp = Math.Max(0, Math.Min(bracket.min, itemSave.xp));
        }

        /// <summary>
        /// Raises XP to the top of the target rank's bracket, with the rank capped at the hero's
        /// max level; it never lowers XP. Example: rank 2 on a level 1 hero sets XP to 4999, the
        /// last value of level 2.
        /// </summary>
        public void LevelToRank(string id, int rank)
        {
            rank = Math.Min(GetHeroMaxLevel(id), rank);
            var heroLevel = GetHeroLevel(id);
            if (heroLevel < rank)
            {
                var itemSave = GetData(id);
                var bracket = XP_BRACKETS[rank];
                itemSave.xp = Mathf.Max(itemSave.xp, bracket.max);
            }
        }

        public bool IsSkillVariantLockedInMetagame(string heroId, int skillIndex, int skillVariant)
        {
            int heroLevel = GetHeroLevel(heroId);
            return IsSkillVariantLockedInLevel(heroLevel, skillIndex, skillVariant);
        }

        public bool IsSkillVariantLockedInRun(string heroId, int skillIndex, int skillVariant)
        {
            return false;
        }

        /// <summary>
        /// Indexes the requirement table directly, so a skill index outside 0–3 or a variant past
        /// the end of its row throws IndexOutOfRangeException. Example: at level 2, skill 3 variant
        /// 2 needs level 4 and is locked, while variant 1 needs level 2 and is open.
        /// </summary>
        public bool IsSkillVariantLockedInLevel(int level, int skillIndex, int skillVariant)
        {
            return skillUnlockRequirements[skillIndex][skillVariant] > level;
        }

        public int GetHeroLevel(string heroId)
        {
            int xp = GetXP(heroId);
            int maxLevel = GetHeroMaxLevel(heroId);
            return GetLevelForXP(xp, maxLevel);
        }

        /// <summary>
        /// Finds the bracket whose inclusive min..max range holds the XP, and falls back to the
        /// last bracket when none does. The bracket index is the level, capped at maxLevel.
        /// Example: 3000 XP lies in 2500–4999, which gives level 2. 12000 XP falls back to level 4,
        /// or to 2 for a hero whose max is 2.
        /// </summary>
        public int GetLevelForXP(int currentXP, int maxLevel)
        {
            var xpBracket = XP_BRACKETS.FirstOrDefault(bracket => currentXP >= bracket.min && currentXP <= bracket.max);
            if (xpBracket == null)
            {
                xpBracket = XP_BRACKETS[XP_BRACKETS.Count - 1];
            }

            var level = xpBracket.index;
            return Math.Min(maxLevel, level);
        }

        /// <summary>
        /// Heroes whose definition carries the Legend cinematic tag reach level 4; all other heroes
        /// stop at 2.
        /// </summary>
        public int GetHeroMaxLevel(string heroId)
        {
            var def = UnityDefinitionsParser.instance.DefinitionsByUnique[heroId];
            return !def.cinematicTags.Contains("Legend") ? 2 : 4;
        }

        /// <summary>
        /// Returns the skill progression entry for the first table cell whose requirement equals
        /// the level. Level 0 returns null, since every skill has a variant at 0. Levels 1 to 4 map
        /// to skill 2 variant 1, skill 3 variant 1, skill 2 variant 2 and skill 3 variant 2. Any
        /// other level matches no cell and returns null.
        /// </summary>
        public string GetSkillUnlockedAtLevel(string heroId, int level)
        {
            var def = UnityDefinitionsParser.instance.DefinitionsByUnique[heroId];
            
            if (level == 0)
            {
                return null;
            }

            for (int i = 0; i < skillUnlockRequirements.Length; i++)
            {
                var requirements = skillUnlockRequirements[i];
                for (int j = 0; j < requirements.Length; j++)
                {
                    if (requirements[j] == level)
                    {
                        return def.skillProgression[i][j];
                    }
                }
            }

            return null;
        }

        public int GetHeroLastRankSeen(string heroId)
        {
            var itemSave = GetData(heroId);
            return itemSave.lastRankSeen;
        }

        public void SetHeroLastRankSeen(string heroId, int lastRankSeen)
        {
            var itemSave = GetData(heroId);
            itemSave.lastRankSeen = lastRankSeen;
        }

        public bool GetSeenHeroUnlocked(string heroId)
        {
            var itemSave = GetData(heroId);
            return itemSave.seenUnlocked;
        }

        public void SetSeenHeroUnlocked(string heroId)
        {
            var itemSave = GetData(heroId);
            itemSave.seenUnlocked = true;
        }

        /// <summary>
        /// True as soon as any configured hero's current level exceeds the rank stored by
        /// SetHeroLastRankSeen. Entries start with 0 seen, so every hero above level 0 counts until
        /// that value is updated.
        /// </summary>
        public bool HasNewRankUp()
        {
            foreach (var config in heroRosterConfig.allOrdered)
            {
                var heroId = config.id;
                var currentLevel = GetHeroLevel(heroId);
                var seenLevel = GetHeroLastRankSeen(heroId);
                if (currentLevel > seenLevel)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false right away when file access is disabled, even though IsUnlocked reports
        /// achievement-gated heroes as unlocked in that mode.
        /// </summary>
        public bool HasNewUnlock()
        {
            if (SaveGameManager.disableFileAccess)
            {
                return false;
            }
            foreach (var config in heroRosterConfig.allOrdered)
            {
                var heroId = config.id;
                if (IsUnlocked(heroId) && !GetSeenHeroUnlocked(heroId))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Uses the same test as HasNewUnlock but skips the file-access check, and collects the ids
        /// in config order.
        /// </summary>
        public List<string> GetUnlockedUnseenHeroes()
        {
            return heroRosterConfig.allOrdered
                .Where(config =>
                {
                    var heroId = config.id;
                    if (IsUnlocked(heroId) && !GetSeenHeroUnlocked(heroId))
                    {
                        return true;
                    }

                    return false;
                })
                .Select(config => config.id)
                .ToList();
        }
        
        /// <summary>
        /// Counts configured heroes only, so ids held in the state but absent from the config are
        /// not counted.
        /// </summary>
        public int GetUnlockedHeroesCount()
        {
            return heroRosterConfig.allOrdered
                .Count(config => IsUnlocked(config.id));
        }
        
        /// <summary>
        /// Creates and stores an all-default entry when none exists, so even the getters add the
        /// hero to the state. Save later drops such entries through IsDefault.
        /// </summary>
        private HeroRosterItemSave GetData(string id)
        {
            var itemSave = heroRosterState.GetValueOrDefault(id, null);
            if (itemSave == null)
            {
                itemSave = new HeroRosterItemSave();
                itemSave.id = id;
                itemSave.unlocked = false;
                itemSave.xp = 0;
                itemSave.lastRankSeen = 0;
                itemSave.seenUnlocked = false;
                heroRosterState[id] = itemSave;
            }

            return itemSave;
        }


        /// <summary>
        /// Returns the live list, so callers that edit it change what the next Save writes.
        /// </summary>
        public List<string> Party => party;

        [Serializable]
        public class HeroRosterItemSave
        {
            public string id;
            public bool unlocked;
            public int xp;
            public int lastRankSeen;
            public bool seenUnlocked;
            
            /// <summary>
            /// Copies field by field, so the state and the save objects for known heroes do not
            /// share instances.
            /// </summary>
            public HeroRosterItemSave Clone()
            {
                return new HeroRosterItemSave
                {
                    id = id,
                    unlocked = unlocked,
                    xp = xp,
                    lastRankSeen = lastRankSeen,
                    seenUnlocked = seenUnlocked,
                };
            }

            /// <summary>
            /// Matches the state that GetData creates, and Save leaves such entries out.
            /// </summary>
            public bool IsDefault()
            {
                return !unlocked && xp == 0 && !seenUnlocked && lastRankSeen == 0;
            }
        }

        [Serializable]
        public class HeroRosterSave
        {
            public List<HeroRosterItemSave> data;
            public List<string> party;
        }

        /// <summary>
        /// Known entries are filtered to non-default ones, cloned and sorted by id. Stowaway
        /// entries follow them unsorted, as the same instances that Load kept.
        /// </summary>
        public HeroRosterSave Save()
        {
            var save = new HeroRosterSave();
            save.data = heroRosterState.Where(pair => !pair.Value.IsDefault()).Select(pair => pair.Value.Clone())
                .OrderBy(itemSave => itemSave.id).ToList();
            
            //Save the stowaway items at the end
            if (stowawayItems != null && stowawayItems.Count > 0)
            {
                foreach (var stowawayItem in stowawayItems)
                {
                    save.data.Add(stowawayItem);
                }
            }
            save.party = party.ToList();
            return save;
        }

        /// <summary>
        /// Expects non-null data and party lists. Entries whose id has a definition are cloned into
        /// the state, and the rest go to stowawayItems so that Save writes them back unchanged. A
        /// duplicate id in the data makes Dictionary.Add throw.
        /// </summary>
        public void Load(HeroRosterSave save)
        {
            if (stowawayItems == null)
            {
                stowawayItems = new List<HeroRosterItemSave>();
            }
            else
            {
                stowawayItems.Clear();
            }
            heroRosterState = new Dictionary<string, HeroRosterItemSave>();
            foreach (var itemSave in save.data)
            {
                if (UnityDefinitionsParser.instance.DefinitionsByUnique.ContainsKey(itemSave.id))
                {
                    heroRosterState.Add(itemSave.id, itemSave.Clone());
                }
                else
                {
                    stowawayItems.Add(itemSave);
                }
            }
            
            party = new List<string>();
            // Party ids without a definition are dropped. Unless exactly three ids remain, the
            // whole party is replaced with the starting party.
            foreach (var heroId in save.party)
            {
                if (UnityDefinitionsParser.instance.DefinitionsByUnique.ContainsKey(heroId))
                {
                    party.Add(heroId);
                }
            }

            if (party.Count != 3)
            {
                // Party regenerated.
                party = SaveGame.CreateStartingPartyIds();
            }
        }

        /// <summary>
        /// Clears only the hero state; the party, stowaway entries and config stay until the next
        /// Load or Init.
        /// </summary>
        public void Unload()
        {
            heroRosterState = null;
        }
        
        
        /// <summary>
        /// One level's XP range, inclusive at both ends. Width is the XP_PER_LEVEL entry the
        /// bracket was built from, or 1 for the top bracket.
        /// </summary>
        public class HeroRosterXPBracket
        {
            public int min;
            public int max;
            public int index;
            public int width;
        }
    }
}
