/*
 * Defines the serializable save layout: a persistent part with the hero roster, achievements and
 * adventures, and a per-run part that bundles heroes, map, guild, inventory, game, morgue and run
 * achievement data. CreateEmpty on each type builds saves whose lists are non-null for the
 * managers' Load methods to iterate. Clone on each type deep-copies through a JsonUtility round
 * trip, so only the fields JsonUtility serializes survive it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Game;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Model.Metagame.Morgue;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    [Serializable]
    public class SaveGameRun
    {
        public bool activeRun;
        public HeroManager.HeroesSave heroesData;
        public MapManager.MapSave mapSave;
        public GuildManager.GuildSave guildData;
        public InventoryManager.InventorySave inventoryData;
        public GameManager.GameSave gameData;
        public MorgueManager.MorgueSave morgueData;
        public AchievementManager.AchievementsSave achievementData;

        /// <summary>
        /// Creates every nested save object and its lists; gameData is constructed with no fields
        /// set here.
        /// </summary>
        public static SaveGameRun CreateEmpty()
        {
            return new SaveGameRun
            {
                activeRun = false,
                heroesData = new HeroManager.HeroesSave
                {
                    heroes = new List<HeroDefinition>(),
                    startingHeroes = new List<string>(),
                },
                mapSave = new MapManager.MapSave
                {
                    ephemeralQuests = new List<string>(),
                    questsInAdventure = new List<string>(),
                    questsInGame = new List<string>(),
                    questStatuses = new List<MapQuestStatus>(),
                },
                guildData = new GuildManager.GuildSave
                {
                    context = new SerializableAbilityContext(),
                },
                gameData = new GameManager.GameSave(),
                inventoryData = new InventoryManager.InventorySave()
                {
                    inventory = new List<InventoryManager.InventoryItemSave>(),
                },
                morgueData = new MorgueManager.MorgueSave
                {
                    times = new List<MorgueManager.MorgueTime>(),
                },
                achievementData = new AchievementManager.AchievementsSave
                {
                    states = new List<AchievementState>(),
                }
            };
        }


        /// <summary>
        /// Builds a fresh empty run that keeps a copy of the starting hero list, the assigner and
        /// the current adventure. Everything else, including activeRun, goes back to the
        /// CreateEmpty values.
        /// </summary>
        public SaveGameRun RestartRun()
        {
            var newRump = CreateEmpty();
            
            //Keep these from the run
            newRump.heroesData.startingHeroes = heroesData.startingHeroes.ToList();
            newRump.gameData.assigner = gameData.assigner;
            newRump.gameData.currentAdventure = gameData.currentAdventure;
            
            return newRump;
        }

        public SaveGameRun Clone()
        {
            var serialized = JsonUtility.ToJson(this);
            return JsonUtility.FromJson<SaveGameRun>(serialized);
        }
    }

    [Serializable]
    public class SaveGame
    {
        public int saveVersion = -9990;
        public int minVersion = -9990;

        public HeroRosterManager.HeroRosterSave heroRosterData;
        public AchievementManager.AchievementsSave achievementData;
        public AdventureManager.AdventureSave adventureData;

        /// <summary>
        /// RestartRun returns a replacement for this object rather than changing it in place.
        /// </summary>
        public SaveGameRun run;

        public string saveId;
        public string saveGuid;
        public string revGuid;
        public string sessionGuid;
        public long timestamp;
        public List<string> mergeRevGuids;

        public static SaveGame CreateEmpty()
        {
            var save = new SaveGame();

            // Holds the same three ids as CreateStartingPartyIds. HeroRosterManager.Load also
            // falls back to that list when a loaded party does not have exactly three known
            // heroes.
            save.heroRosterData = new HeroRosterManager.HeroRosterSave()
            {
                data = new List<HeroRosterManager.HeroRosterItemSave>(),
                party = new List<string>
                {
                    "Gerald",
                    "Ranger",
                    "ArcaneMage",
                },
            };
            save.achievementData = new AchievementManager.AchievementsSave()
            {
                states = new List<AchievementState>(),
            };
            save.adventureData = new AdventureManager.AdventureSave
            {
                adventures = new List<AdventureManager.AdventureSaveItem>(),
            };
            save.run = SaveGameRun.CreateEmpty();
            return save;
        }

        public SaveGame Clone()
        {
            var serialized = JsonUtility.ToJson(this);
            return JsonUtility.FromJson<SaveGame>(serialized);
        }

        /// <summary>
        /// Builds a new list on each call, so a caller can change it without affecting anyone else.
        /// </summary>
        public static List<string> CreateStartingPartyIds()
        {
            var newParty = new List<string>();
            newParty.Add("Gerald");
            newParty.Add("Ranger");
            newParty.Add("ArcaneMage");
            return newParty;
        }
    }
}
