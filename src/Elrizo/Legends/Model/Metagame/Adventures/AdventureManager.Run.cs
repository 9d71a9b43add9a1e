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
        /// Starts a run on the adventure: the previous run is dropped, the roster's party becomes
        /// the run's starting heroes and the selected difficulty the run's difficulty.
        /// </summary>
        public void CreateNewAdventure(string adventureId, bool triggerSave = true)
        {
            saveGameManager.DeleteRun(false);

            heroManager.StartingHeroes = heroRosterManager.Party.ToList();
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
