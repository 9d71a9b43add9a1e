/*
 * Holds the game-level choices for the current run: the quest-assignment strategy name, the
 * current adventure, and the store and recruit definition names. It persists these through
 * GameSave. The quest assigner is built lazily on first access to LoadedQuestAssigner, falling
 * back to the debug-options default when no strategy name is set. The adventure config is resolved
 * from that assigner's config and picks a random level-1 adventure when none is chosen. Load
 * copies saved fields in, Save copies them out, and Unload clears them along with the cached
 * assigner.
 */
using System;
using System.IO;
using System.Linq;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;

namespace Elrizo.Legends.Model.Metagame.Game {
    public class GameManager : IGameManager {

        // Assigner
        public string Assigner { get; set; }
        /// <summary>
        /// Cached assigner. Only Unload resets it, so changing Assigner after the first access does
        /// not rebuild it.
        /// </summary>
        private MapQuestAssigner questAssigner;
        public MapQuestAssigner LoadedQuestAssigner {
            get {
                if (questAssigner == null) {
                    if (string.IsNullOrEmpty(Assigner)) {
                        // The default is written back into Assigner so that Save persists the
                        // strategy actually used.
                        Assigner = SROptions.Current.DefaultContainer.QuestAssignmentStrategy;
                    }

                    MapQuestAssignerProvider provider = new MapQuestAssignerProvider();
                    questAssigner = provider.Create(Assigner);
                }
                return questAssigner;
            }
        }


        /// <summary>
        /// The cast assumes the active assigner's config is a MapQuestAssignerPerNodeList.Config.
        /// Any other config type throws InvalidCastException here.
        /// </summary>
        public MapQuestAssignerPerNodeList.Config LoadedAssignerConfig {
            get {
                return (MapQuestAssignerPerNodeList.Config) LoadedQuestAssigner.LoadedConfig;
            }
        }

        // Adventure
        public string CurrentAdventure { get; set; }

        private MapQuestAssignerPerNodeList.AdventureConfig _loadedAdventureConfig = null;
        /// <summary>
        /// Recomputed on every read. When no adventure is set, it picks a random level-1 adventure
        /// and stores its id in CurrentAdventure, so later reads and Save see the same adventure.
        /// When the stored id is not in the config, FirstOrDefault returns null.
        /// </summary>
        public MapQuestAssignerPerNodeList.AdventureConfig LoadedAdventureConfig {
            get {
                var config = LoadedAssignerConfig;
                var adventureId = CurrentAdventure;

                if (string.IsNullOrEmpty(adventureId)) {
                    var adventure = config.adventures.Where((MapQuestAssignerPerNodeList.AdventureConfig advConfig) => advConfig.level == 1).Random();
                    adventureId = adventure.id;
                    CurrentAdventure = adventureId;
                    return adventure;
                } else {
                    return config.adventures.FirstOrDefault((MapQuestAssignerPerNodeList.AdventureConfig config1) => config1.id == adventureId);
                }

            }
        }

        public void Init() {
        }

        //
        // SAVING / LOADING
        //
        public string StoreContentDef { get; set; }
        public string RecruitDef { get; set; }
        
        /// <summary>
        /// Serializable snapshot of the manager's string state. Clone copies field by field, and
        /// since the fields are strings and an int, the copy shares nothing mutable.
        /// </summary>
        [Serializable]
        public class GameSave {
            public string assigner;
            /// <summary>
            /// Clone carries adventureLevel, but Save and Load here neither set nor read it.
            /// </summary>
            public int adventureLevel;
            public string currentAdventure;
            public string storeContentDef;
            public string recruitDef;
            public GameSave Clone() {
                return new GameSave() {
                    assigner = this.assigner,
                    adventureLevel = this.adventureLevel,
                    currentAdventure = this.currentAdventure,
                    storeContentDef = this.storeContentDef,
                    recruitDef = this.recruitDef,
                };
            }
        }

        /// <summary>
        /// Sets only the names and leaves questAssigner as it is. A cached assigner from before is
        /// still served until Unload clears it.
        /// </summary>
        public void Load(GameSave savegameGameData) {
            Assigner = savegameGameData.assigner;
            CurrentAdventure = savegameGameData.currentAdventure;
            StoreContentDef = savegameGameData.storeContentDef;
            RecruitDef = savegameGameData.recruitDef;
        }

        public GameSave Save() {
            return new GameSave() {
                assigner = Assigner,
                currentAdventure = CurrentAdventure,
                storeContentDef = StoreContentDef,
                recruitDef = RecruitDef,
            };
        }

        /// <summary>
        /// Also drops the cached assigner, so the next LoadedQuestAssigner access rebuilds it from
        /// whatever Assigner is then.
        /// </summary>
        public void Unload() {
            Assigner = null;
            CurrentAdventure = null;
            StoreContentDef = null;
            RecruitDef = null;
            questAssigner = null;
        }
    }
}
