using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Model.Metagame.Game;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Adventures
{
    [Serializable]
    public class AdventureDefinition
    {
        public string id;
        public string unlockAchievement;
        public bool isTutorial;
        public List<string> victoryAchievements;
    }

    public class AdventureDefinitionConfig
    {
        public List<AdventureDefinition> adventures;
        [NonSerialized] public Dictionary<string, AdventureDefinition> adventuresById;
        public AdventureDefinition tutorial;

        /// <summary>
        /// Config must contain an adventure with id "tutorial", otherwise this throws. Duplicate
        /// ids also throw in ToDictionary.
        /// </summary>
        public static AdventureDefinitionConfig Parse(string text)
        {
            var json = JsonUtility.FromJson<AdventureDefinitionConfig>(Util.StripComments(text));
            json.adventuresById = json.adventures.ToDictionary(definition => definition.id);
            json.tutorial = json.adventuresById["tutorial"];
            return json;
        }
    }

    public static class AdventureDifficultyExtensions
    {
        /// <summary>
        /// Out-of-range saved values fall back to the default instead of casting to an undefined
        /// enum.
        /// </summary>
        public static AdventureDifficulty SafeConvert(int value, AdventureDifficulty defaultValue)
        {
            if (Enum.IsDefined(typeof(AdventureDifficulty), value))
            {
                return (AdventureDifficulty) value;
            }

            return defaultValue;
        }
    }

    public partial class AdventureManager : IAdventureManager
    {
        public IHeroRosterManager heroRosterManager;
        public IAchievementManager achievementManager;
        public ISaveGameManager saveGameManager;
        public IHeroManager heroManager;
        public IGameManager gameManager;
        public IGuildManager guildManager;
        public IArenaManager arenaManager;

        /// <summary>
        /// Set by Init. Most members dereference it, so Init must run first.
        /// </summary>
        private AdventureDefinitionConfig adventuresConfig;
        private AdventureDifficulty selectedAdventureDifficulty;
        public AdventureDefinitionConfig AdventuresConfig => adventuresConfig;

        /// <summary>
        /// Whether the player has seen each adventure's unlock. A missing key counts as not seen.
        /// </summary>
        public Dictionary<string, bool> unlocksSeen = new Dictionary<string, bool>();

        public const string AFTER_TUTORIAL_ACHIEVEMENT = "after_tutorial";

        /// <summary>
        /// Saved adventures whose ids are not in the current config. They are set aside and kept
        /// apart from unlocksSeen.
        /// </summary>
        private List<AdventureSaveItem> stowawayAdventures;
        
        public void Init()
        {
            var textAsset = ResourcesWrapper.Load<TextAsset>("Balance/Adventures/AdventuresConfig");
            adventuresConfig = AdventureDefinitionConfig.Parse(textAsset.text);
        }
        
        public bool NeedsToPlayTutorial()
        {
            // With file access disabled, the tutorial is never required.
            if (SaveGameManager.disableFileAccess)
                return false;

            return achievementManager.IsCompleted(AFTER_TUTORIAL_ACHIEVEMENT) == false;
        }

        public void SkipTutorial()
        {
            achievementManager.IncrementProgress(AFTER_TUTORIAL_ACHIEVEMENT, 1);
        }

        public bool HasNewUnlock()
        {
            if (SaveGameManager.disableFileAccess)
                return false;

            foreach (var adventure in adventuresConfig.adventures)
            {
                if (IsNewUnlock(adventure))
                    return true;
            }

            return false;
        }

        public void SetSeenAdventureUnlocked(string adventureId)
        {
            unlocksSeen[adventureId] = true;
        }

        private bool IsNewUnlock(AdventureDefinition adventure)
        {
            // Only adventures gated by an unlock achievement can show as new.
            return IsUnlocked(adventure.id)
                   && string.IsNullOrWhiteSpace(adventure.unlockAchievement) == false
                   && unlocksSeen.GetValueOrDefault(adventure.id, false) == false;
        }

        public void CreateNewTutorialAdventure()
        {
            CreateNewAdventure(adventuresConfig.tutorial.id, true);
        }

        public AdventureDifficulty SelectedAdventureDifficulty
        {
            get { return selectedAdventureDifficulty; }
            set { selectedAdventureDifficulty = value; }
        }

        public bool IsCurrentRunTutorial()
        {
            return gameManager.CurrentAdventure == adventuresConfig.tutorial.id;
        }

        public string GetReturnToMetagameScene()
        {
            // Only an unfinished tutorial run returns to the main screen. Every other run returns
            // to the atlas.
            if (IsCurrentRunTutorial() && NeedsToPlayTutorial())
            {
                return "mainScreen";
            }
            else
            {
                return "atlasGame";
            }
        }

        public bool IsPlayingArena
        {
            get { return arenaManager.IsInArena; }
        }
        
        [Serializable]
        public class AdventureSaveItem
        {
            public string id;
            public bool seenUnlock;
            
            public AdventureSaveItem Clone()
            {
                return new AdventureSaveItem
                {
                    id = id,
                    seenUnlock = seenUnlock
                };
            }
        }
        
        [Serializable]
        public class AdventureSave
        {
            public List<AdventureSaveItem> adventures;
            public int selectedDifficulty;
        }
        
        public void Load(AdventureSave save)
        {
            // Without save data, all unlocks count as unseen. The stowaway list and difficulty are
            // left untouched.
            if (save == null || save.adventures == null)
            {
                unlocksSeen = new Dictionary<string, bool>();
                return;
            }

            if (stowawayAdventures == null)
            {
                stowawayAdventures = new List<AdventureSaveItem>();
            } 
            else
            {
                stowawayAdventures.Clear();
            }
            
            unlocksSeen = new Dictionary<string, bool>();
            foreach (var adventure in save.adventures)
            {
                if (adventuresConfig.adventuresById.GetValueOrDefault(adventure.id, null) != null)
                {
                    // Duplicate ids in the save make Add throw.
                    unlocksSeen.Add(adventure.id, adventure.seenUnlock);
                }
                else
                {
                    stowawayAdventures.Add(adventure);
                }
            }
            
            selectedAdventureDifficulty = AdventureDifficultyExtensions.SafeConvert(save.selectedDifficulty, AdventureDifficulty.Normal);
        }
    }
}
