    /*
     * Declares the game manager's string ids for the quest assigner, current adventure, store
     * content and recruit definitions, all read-write. It also exposes the loaded quest assigner
     * and its two nested configs, all read-only.
     */
    using UnityEngine;
    using Elrizo.Legends.Model.Metagame.Achievements;
    using Elrizo.Legends.Model.Metagame.Adventures;
    using Elrizo.Legends.Model.Metagame.Encounters;
    using Elrizo.Legends.Model.Metagame.Heroes;
    using Elrizo.Legends.Model.Metagame.Cheats;
    using Elrizo.Legends.Model.Metagame.Map;
    using Elrizo.Legends.Model.Metagame.Map.Loot;
    using Elrizo.Legends.Model.Metagame.Map.Quests;
    using Elrizo.Legends.Model.Metagame.Scripts;
    using Elrizo.Legends.Services;
    using Elrizo.Legends.Services.Platform;
    using Elrizo.Legends.View.Utils.Random;
    using Elrizo.Legends.View.Map;
    using Elrizo.Legends.View.Utils;
    using Elrizo.Legends.Model.Metagame.Arena;

    namespace Elrizo.Legends.Model.Metagame.Game
    {
        public interface
        IGameManager
        {
            string Assigner { get; set; }
            string CurrentAdventure { get; set; }
            string StoreContentDef { get; set; }
            string RecruitDef { get; set; }

            MapQuestAssigner LoadedQuestAssigner { get; }
            /// <summary>
            /// Config and AdventureConfig are types nested in MapQuestAssignerPerNodeList, so these
            /// two properties expose that assigner's settings.
            /// </summary>
            MapQuestAssignerPerNodeList.Config LoadedAssignerConfig { get; }
            MapQuestAssignerPerNodeList.AdventureConfig LoadedAdventureConfig { get; }
        }
    }
