using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Screens.Transition;
using Elrizo.Legends.View.Screens.WorldMap;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Model.Metagame.Encounters;
using Elrizo.Legends.Model.Metagame.Morgue;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Game;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Model.Metagame.Map.Quests.Lua;
using Elrizo.Legends.Model.Metagame.Map.Quests.Serialization;
using Elrizo.Legends.Model.Metagame.Achievements;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    /// <summary>
    /// Process-wide holder that builds and wires every campaign manager; it is reached through the
    /// lazily created static instance.
    /// </summary>
    public class MetagameManager
    {

        private static MetagameManager instanceInternal;
        private static bool instanciating = false;
        private static bool loading = false;

        private HeroManager heroManager;
        private SaveGameManager saveGameManager;
        private MapManager mapManager;
        private ScriptManager scriptManager;
        private EncounterManager encounterManager;
        private CinematicManager cinematicManager;
        private DialogManager dialogManager;
        private GuildManager guildManager;
        private InventoryManager inventoryManager;
        private GameManager gameManager;
        private MorgueManager morgueManager;
        private ArenaManager arenaManager;
        private PlayerContainer playerContainer;
        private PlayerManager playerManager;
        private HeroRosterManager heroRosterManager;
        private UpgradeManager upgradeManager;
        private AchievementManager achievementManager;
        private AdventureManager adventureManager;

        /// <summary>
        /// The first access also triggers the initial save load; the loading flag turns a
        /// re-entrant access during that load into an exception instead of recursion.
        /// </summary>
        public static MetagameManager instance
        {
            get
            {
                if (instanceInternal == null)
                {
                    instanceInternal = MetagameManager.instanceNoLoad;
                }

                if(instanceInternal.saveGameManager.SaveId == null)
                {
                    if (loading) {
                        throw new System.Exception("Metagame was already doing initial load");
                    }
                    loading = true;
                    instanceInternal.saveGameManager.Load();
                    loading = false;
                }

                return instanceInternal;
            }
            // Assigning null drops the current instance, so the next access rebuilds every manager
            // from scratch.
            set
            {
                instanceInternal = value;
                instanciating = false;
                UnityEngine.Debug.Log("Metaga: clearing metagame instance");
            }
        }

        public static MetagameManager instanceNoLoad
        {
            get
            {
                // Guards against a manager constructor reaching back into the instance while it is
                // still being built.
                if (instanceInternal == null)
                {
                    if (instanciating)
                    {
                        throw new System.Exception("Metagame was already being instanciated");
                    }
                    instanciating = true;
                    instanceInternal = new MetagameManager();
                    instanciating = false;
                }

                return instanceInternal;
            }
        }

        public static bool IsInstanceValid
        {
            get {
                return instanceInternal != null;
            }
        }

        /// <summary>
        /// Every manager is created first, then the references are injected, and Init runs only
        /// after all wiring is done, so no Init sees an unset dependency.
        /// </summary>
        private MetagameManager()
        {
            this.playerContainer = new PlayerContainer(this);
            this.playerManager = new PlayerManager();
            this.heroRosterManager = new HeroRosterManager();
            this.upgradeManager = new UpgradeManager();
            this.achievementManager = new AchievementManager();
            this.adventureManager = new AdventureManager();
            this.heroManager = new HeroManager();
            this.saveGameManager = new SaveGameManager();
            this.mapManager = new MapManager();
            this.scriptManager = new ScriptManager();
            this.encounterManager = new EncounterManager();
            this.cinematicManager = new CinematicManager();
            this.dialogManager = new DialogManager();
            this.guildManager = new GuildManager();
            this.inventoryManager = new InventoryManager();
            this.gameManager = new GameManager() ;
            this.morgueManager = new MorgueManager();
            this.arenaManager = new ArenaManager();

            this.upgradeManager.playerManager = this.playerManager;

            this.heroManager.upgradeManager = this.upgradeManager;

            this.heroRosterManager.achievementManager = this.achievementManager;
            this.adventureManager.achievementManager = this.achievementManager;

            this.adventureManager.heroRosterManager = this.heroRosterManager;
            this.adventureManager.heroManager = this.heroManager;
            this.adventureManager.gameManager = this.gameManager;
            this.adventureManager.saveGameManager = this.saveGameManager;
            this.adventureManager.guildManager = this.guildManager;
            this.adventureManager.arenaManager = this.arenaManager;

            this.saveGameManager.playerManager = this.playerManager;
            this.saveGameManager.heroRosterManager = this.heroRosterManager;
            this.saveGameManager.upgradeManager = this.upgradeManager;
            this.saveGameManager.achievementManager = this.achievementManager;
            this.saveGameManager.adventureManager = this.adventureManager;
            this.saveGameManager.heroManager = this.heroManager;
            this.saveGameManager.mapManager = this.mapManager;
            this.saveGameManager.guildManager = this.guildManager;
            this.saveGameManager.inventoryManager = this.inventoryManager;
            this.saveGameManager.gameManager = this.gameManager;
            this.saveGameManager.morgueManager = this.morgueManager;

            this.guildManager.heroManager = this.heroManager;

            this.cinematicManager.scriptManager = this.scriptManager;


            var questDefinitionLoader = new LuaMapQuestDefinitionLoader();
            this.mapManager.questDefinitionLoaderCustomParser = questDefinitionLoader;
            this.mapManager.saveGameManager = this.saveGameManager;

            // The script manager is initialized before the quest, encounter and dialog loaders,
            // which take it and call their own Init right away.
            this.scriptManager.Init();

            questDefinitionLoader.scriptManager = this.scriptManager;
            questDefinitionLoader.mapManager = this.mapManager;
            questDefinitionLoader.inventoryManager = this.inventoryManager;
            questDefinitionLoader.heroManager = this.heroManager;
            questDefinitionLoader.Init();

            var encounterHelper = new EncounterHelper();
            encounterHelper.scriptManager = this.scriptManager;
            this.encounterManager.encounterHelper = encounterHelper;
            this.encounterManager.heroManager = this.heroManager;
            this.encounterManager.dialogManager = this.dialogManager;
            this.encounterManager.mapManager = this.mapManager;
            this.encounterManager.adventureManager = this.adventureManager;
            this.encounterManager.arenaManager = this.arenaManager;
            this.encounterManager.guildManager = this.guildManager;
            encounterHelper.Init();

            var dialogHelper = new DialogLuaHelperLoader();
            dialogHelper.scriptManager = this.scriptManager;
            dialogHelper.Init();
            this.dialogManager.loader = dialogHelper;

            this.morgueManager.savegameManager = this.saveGameManager;

            this.arenaManager.heroManager = this.heroManager;
            this.arenaManager.adventureManager = this.adventureManager;
            this.arenaManager.mapManager = this.mapManager;

            this.achievementManager.adventureManager = this.adventureManager;
            
            this.playerManager.Init();
            this.heroRosterManager.Init();
            this.upgradeManager.Init();
            this.achievementManager.Init();
            this.adventureManager.Init();
            this.heroManager.Init();
            this.mapManager.Init();
            this.saveGameManager.Init();
            this.encounterManager.Init();
            this.cinematicManager.Init();
            this.dialogManager.Init();
            this.inventoryManager.Init();
            this.gameManager.Init();
            this.morgueManager.Init();
            this.arenaManager.Init();
        }

        public IGuildManager GuildManager
        {
            get { return this.guildManager; }
        }

        public IHeroManager HeroManager
        {
            get { return this.heroManager; }
        }

        public ISaveGameManager SaveGameManager
        {
            get { return this.saveGameManager; }
        }

        public IMapManager MapManager
        {
            get { return this.mapManager; }
        }

        public IScriptManager ScriptManager
        {
            get { return this.scriptManager; }
        }

        public IEncounterManager EncounterManager
        {
            get { return this.encounterManager; }
        }

        public ICinematicManager CinematicManager
        {
            get { return this.cinematicManager; }
        }

        public IDialogManager DialogManager
        {
            get { return this.dialogManager; }
        }

        public IInventoryManager InventoryManager
        {
            get { return this.inventoryManager; }
        }

        public IGameManager GameManager
        {
            get { return this.gameManager; }
        }

        public IMorgueManager MorgueManager
        {
            get { return this.morgueManager; }
        }

        public IArenaManager ArenaManager
        {
            get { return this.arenaManager; }
        }

        public PlayerContainer Player
        {
            get { return this.playerContainer; }
        }

        public class PlayerContainer {
            private MetagameManager metagameManager;

            public PlayerContainer(MetagameManager metagameManager) {
                this.metagameManager = metagameManager;
            }
            public IPlayerManager PlayerManager
            {
                get { return this.metagameManager.playerManager; }
            }

            public IHeroRosterManager HeroRosterManager
            {
                get { return this.metagameManager.heroRosterManager; }
            }

            public IUpgradeManager UpgradeManager
            {
                get { return this.metagameManager.upgradeManager; }
            }

            public IAchievementManager AchievementManager {
                get { return this.metagameManager.achievementManager; }
            }

            public IAdventureManager AdventureManager {
                get { return this.metagameManager.adventureManager; }
            }
        }

        public static void Reset()
        {
            instance = null;
        }

        /// <summary>
        /// Drops the old instance, selects the slot, and then accesses instance, which rebuilds the
        /// managers and loads the save for that slot.
        /// </summary>
        public static void StartGame(int slotIdx, AdventureDifficulty? defaultDifficulty = null) {
            Debug.Log($"Starting game from slot {slotIdx}");

            MetagameManager.instance = null;
            Elrizo.Legends.Model.Metagame.SaveGameManager.SetActiveSlot(slotIdx);
            // An explicit second load on top of the one triggered by the first instance access.
            MetagameManager.instance.SaveGameManager.Load();

            // The difficulty is set only when one is passed, so a null argument keeps the
            // difficulty from the save.
            if (defaultDifficulty.HasValue)
                MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty = defaultDifficulty.GetValueOrDefault(AdventureDifficulty.Normal);

            if (string.IsNullOrEmpty(SROptions.Current.DefaultContainer.QuestAssignmentStrategy))
            {
                SROptions.Current.DefaultContainer.QuestAssignmentStrategy = "questAssigner-roguelike";
            }

            string scene;
            // A player who still needs the tutorial goes to the map scene, and a new tutorial
            // adventure is created only if no run is in progress.
            if (MetagameManager.instance.Player.AdventureManager.NeedsToPlayTutorial()) {
                scene = SceneDB.GetScene("map");
                if (!MetagameManager.instance.SaveGameManager.HasRunInProgress()) {
                    MetagameManager.instance.Player.AdventureManager.CreateNewTutorialAdventure();
                }
            } else {
                scene = SceneDB.GetScene("atlasGame");
            }

            // Packed assets are used except in the Windows and macOS players and the Windows
            // editor.
            MetaGameScene.usingPackedAssets = !(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsEditor);
            TransitionSceneComponent.TransitionToNextScene("scenes", scene);
        }
    }
}
