    /*
     * Declares fight results, the map manager and two small providers. The map manager tracks
     * quest definitions and statuses, the last visited quest and node, the last fight result, map
     * events, darkness and ephemeral quests. IMapQuestDefinitionLoader returns quest definitions
     * keyed by id. IStoreContentProvider gives store content, with re-roll and done calls.
     */
    using System.Collections.Generic;
    using Elrizo.Battlechest.Client;
    using Elrizo.Legends.Model.Game.Units.Abilities;
    using Elrizo.Legends.Model.Metagame.Encounters;
    using Elrizo.Legends.Model.Metagame.Heroes;
    using Elrizo.Legends.Model.Metagame.Map.Loot;
    using Elrizo.Legends.Model.Metagame.Map.Quests;
    using Elrizo.Legends.Model.Metagame.Scripts;
    using Elrizo.Legends.View.Map;
    using Elrizo.Legends.View.Screens;
    using Elrizo.Legends.View.Utils;
    using Elrizo.Legends.View.Utils.Random;
    using UnityEngine;
    using Elrizo.Legends.Model.Metagame.Cheats;
    using Elrizo.Legends.Model.Metagame.Adventures;
    using Elrizo.Battlechest.Client.Utils;
    using Elrizo.Legends.View.Hud.VictoryWindow;
    using Elrizo.Legends.Services;
    using Elrizo.Legends.Services.Platform;
    using Elrizo.Legends.Model.Metagame.Arena;
    using Elrizo.Legends.Model.Metagame.Achievements;

    namespace Elrizo.Legends.Model.Metagame.Map
    {
        public enum FightResult {
            WIN,
            LOSE,
            LEAVE
        }

        public interface IMapManager
        {
            List<string> GetAllQuestDefinitionIds();
            bool ShouldShowQuest(string questId);

            string LastQuestVisited { get; set; }
            /// <summary>
            /// createIfNull defaults to false, so a plain call does not ask for a status to be
            /// created.
            /// </summary>
            MapQuestStatus GetQuestStatus(string questId, bool createIfNull = false);
            MapQuestDefinition GetMapQuestDefinition(string id);

            void RegisterFightResult(FightResult result);
            void ClearFightResult();

            void ForceEnableAllQuests();
            bool InCheatMode { get; }

            void AddQuestStatus(MapQuestStatus mapQuestStatus);
            List<MapQuestStatus> GetAllQuestStatuses();

            string LastNodeVisited { get; set; }
            string PreviousNormalNode { get; set; }
            MapQuestStatus LastQuestStatus { get; }
            /// <summary>
            /// Nullable, so the last fight result can be absent as well as WIN, LOSE or LEAVE;
            /// RegisterFightResult and ClearFightResult are the two writes declared here.
            /// </summary>
            FightResult? LastFightResult { get; }
            string GoToNode { get; set; }

            /// <summary>
            /// DispatchEvent returns an enumerable of contexts, while DispatchEventToAllHandlers
            /// returns nothing; both take an event id and a context.
            /// </summary>
            IEnumerable<AbilityContext> DispatchEvent(string eventId, AbilityContext context);
            void DispatchEventToAllHandlers(string eventId, AbilityContext context);

            void RegisterMapPrefabName(string mapPrefabName);
            string MapPrefabName { get; }

            int DarknessCounter { get; set; }
            int DarknessLevel { get; set; }
            int DarknessLevelWidth { get; }
            /// <summary>
            /// Darkness has a counter, a level, a level width and an int array of levels;
            /// ChangeDarkness takes an int delta that may be negative.
            /// </summary>
            int[] DarknessLevels { get; }

            EmergentEventManager.EmergentResult EmergentInterruptResult { get; set; }

            void ChangeDarkness(int delta);

            void ClearQuestStatuses();

            IEnumerable<MapQuestDefinition> GetAllQuestDefinitions();
            int CountQuestsInGame(string questId);
            int CountQuestsInAdventure(string questId);
            void QuestsAssigned();
            void QuestAssigned(MapQuestDefinition quest);

            bool ReachPending { get; set; }

            ConfigContainer Config { get; set; }

            bool IsEphemeralQuest { get; }
            bool HasPendingEphemeral { get; }
            void EnqueueEphemeralQuest(MapQuestStatus mapQuestStatus);
            /// <summary>
            /// Ephemeral quests are enqueued as MapQuestStatus values; HasPendingEphemeral,
            /// ActivateEphermeral and DisableEphemeral are the other calls on them.
            /// </summary>
            bool ActivateEphermeral();
            void DisableEphemeral();
        }

        public interface IMapQuestDefinitionLoader
        {
            Dictionary<string, MapQuestDefinition> LoadData();
        }

        public interface IStoreContentProvider
        {
            StoreContent GetContent();

            void ReRoll();

            void Done();
        }
    }
