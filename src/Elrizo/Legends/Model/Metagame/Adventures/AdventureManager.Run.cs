using System.Collections.Generic;
using System.Linq;

namespace Elrizo.Legends.Model.Metagame.Adventures
{
    public partial class AdventureManager
    {
        /// <summary>
        /// An adventure without an unlock achievement is open from the start; any other one opens
        /// when its achievement is completed. An id that is not in the config is locked.
        /// </summary>
        public bool IsUnlocked(string id)
        {
            var adventure = adventuresConfig.adventuresById.GetValueOrDefault(id, null);
            if (adventure == null)
                return false;

            return string.IsNullOrWhiteSpace(adventure.unlockAchievement)
                   || achievementManager.IsCompleted(adventure.unlockAchievement);
        }

        /// <summary>
        /// Ids of the unlocked adventures whose unlock the player has not seen yet, in config
        /// order.
        /// </summary>
        public List<string> GetUnlockedUnseenAdventures()
        {
            return adventuresConfig.adventures
                .Where(IsNewUnlock)
                .Select(adventure => adventure.id)
                .ToList();
        }

        /// <summary>
        /// Starts a run on the adventure: the previous run is dropped and the selected difficulty
        /// becomes the run's difficulty. The run starts with the heroes that the caller has set (as
        /// the debug slots do); when none are set, the tutorial starts with Gerald alone, as its
        /// brief shows, and any other adventure with the roster's party.
        /// </summary>
        public void CreateNewAdventure(string adventureId, bool triggerSave = true)
        {
            var startingHeroes = heroManager.StartingHeroes;
            saveGameManager.DeleteRun(false);

            if (startingHeroes == null || startingHeroes.Count == 0)
            {
                startingHeroes = adventureId == adventuresConfig.tutorial.id
                    ? new List<string> { "Gerald" }
                    : heroRosterManager.Party.ToList();
            }
            heroManager.StartingHeroes = startingHeroes;
            gameManager.CurrentAdventure = adventureId;
            guildManager.Difficulty = selectedAdventureDifficulty;
            saveGameManager.MarkRunAsActive();

            if (triggerSave)
            {
                saveGameManager.Save();
            }
        }

        /// <summary>
        /// The seen flags of the configured adventures, then the saved adventures that the config
        /// no longer has, so they are kept for a later config.
        /// </summary>
        public AdventureSave Save()
        {
            var adventures = unlocksSeen
                .Select(entry => new AdventureSaveItem {id = entry.Key, seenUnlock = entry.Value})
                .ToList();
            if (stowawayAdventures != null)
            {
                adventures.AddRange(stowawayAdventures.Select(adventure => adventure.Clone()));
            }

            return new AdventureSave
            {
                adventures = adventures,
                selectedDifficulty = (int) selectedAdventureDifficulty
            };
        }
    }
}
