/*
 * Holds the quest state of the current map: definitions loaded in Init, quest statuses keyed by
 * instance id, the ids of assigned quests for repeat counting, a queue of ephemeral quests,
 * darkness progression, and the last node and fight visited. ConfigContainer flattens a MoonSharp
 * table into dotted keys for typed lookup. Init must run before Load or AddQuestStatus, because
 * both resolve definitions by quest name. Save copies everything into a MapSave, Load restores
 * from one, and Unload nulls the collections so most queries fail until the next Load.
 * DispatchEvent runs quest logic handlers in priority order, passing each quest's status and
 * definition through the shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Map.Logic;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Utils;
using static Elrizo.Legends.Utils.CollectionExtensions;

using Elrizo.Legends.View.Map;
using UnityEngine;



namespace Elrizo.Legends.Model.Metagame.Map.Quests
{

    /// <summary>
    /// Flattens nested tables into one dictionary; a table {a = {b = 1}} yields the key "a.b"
    /// mapped to 1, and only non-table values are stored.
    /// </summary>
    public class ConfigContainer 
    {
        private readonly Dictionary<string, MoonSharp.Interpreter.DynValue> configs;

        public ConfigContainer(MoonSharp.Interpreter.Table table)
        {
            configs = new Dictionary<string, MoonSharp.Interpreter.DynValue>();
            Parse("", table, configs);
        }

        private void Parse(string root, MoonSharp.Interpreter.Table table, Dictionary<string, MoonSharp.Interpreter.DynValue> configs)
        {
            var prefix = string.IsNullOrEmpty(root) ? "" : root + ".";
            foreach (var pair in table.Pairs)
            {
                var key = prefix + pair.Key.String;
                
                if (pair.Value.Type == MoonSharp.Interpreter.DataType.Table)
                {
                    Parse(key, pair.Value.Table, configs);
                    continue;
                }
                // Dictionary.Add throws ArgumentException when two paths flatten to the same key,
                // such as a nested a.b and a literal "a.b" key.
                configs.Add(key, pair.Value);
            }
        }

        /// <summary>
        /// A missing key logs an error and returns default(T), such as 0 or null, instead of
        /// throwing; a present key goes through DynValue.ToObject&lt;T&gt;.
        /// </summary>
        public T GetConfig<T>(string key)
        {
            
            var config = configs.GetValueOrDefault(key);
            if (config == null)
            {
                Debug.LogErrorFormat("CONFIG: Could not find config with key: {0}", key);
                return default(T);
            }

            return config.ToObject<T>();
        }
    }
}

namespace Elrizo.Legends.Model.Metagame.Map
{
    
    public class MapManager : IMapManager
    {
        public IMapQuestDefinitionLoader questDefinitionLoaderCustomParser;
        public ISaveGameManager saveGameManager;

        private Dictionary<string, MapQuestDefinition> questDefinitions;
        private Dictionary<string, MapQuestStatus> questStatuses;
        /// <summary>
        /// Cleared by ClearQuestStatuses, while questsInGame is not, so the two lists give separate
        /// repeat counts for the adventure and for the whole game.
        /// </summary>
        private List<string> questsInAdventure = new List<string>();
        private List<string> questsInGame = new List<string>();
        /// <summary>
        /// FIFO of ephemeral quest instance ids; the head becomes active in ActivateEphermeral and
        /// leaves the queue in DisableEphemeral.
        /// </summary>
        private List<string> ephemeralQuests = new List<string>();

        private FightResult? lastQuestResult;
        private string mapPrefabName;

        private int darknessCounter = 0;
        private int darknessLevel = 0;
        // Darkness levels and counter defines how many quests are required until the darkness progresses to next level 
        private int[] darknessLevels = new int[]{ 40, 30, 30, 30, 30, 0};
        private string activeEphemeralQuest;

        public bool ReachPending { get; set; }
        private Elrizo.Legends.Model.Metagame.Map.Quests.ConfigContainer config;

        public EmergentEventManager.EmergentResult EmergentInterruptResult { get; set; }

        public void Init()
        {
            questDefinitions = questDefinitionLoaderCustomParser.LoadData();
            // Keeps any statuses already held, so calling Init again reloads definitions without
            // dropping quest progress.
            questStatuses = questStatuses ?? new Dictionary<string, MapQuestStatus>();
        }

        public List<string> GetAllQuestDefinitionIds()
        {
            return questDefinitions.Select(pair => pair.Key).ToList();
        }

        public IEnumerable<MapQuestDefinition> GetAllQuestDefinitions()
        {
            return questDefinitions.Values;
        }

        public MapQuestDefinition GetMapQuestDefinition(string id)
        {
            return questDefinitions.GetValueOrDefault(id);
        }

        public List<MapQuestStatus> GetAllQuestStatuses()
        {
            return questStatuses.Values.ToList();
        }

        public void ClearQuestStatuses()
        {
            questStatuses.Clear();
            questsInAdventure.Clear();
        }

        public void RegisterFightResult(FightResult result)
        {
            lastQuestResult = result;
        }

        public void RegisterMapPrefabName(string mapPrefabName)
        {
            this.mapPrefabName = mapPrefabName;
        }

        public string MapPrefabName => mapPrefabName;

        public void ClearFightResult()
        {
            lastQuestResult = null;
        }

        public FightResult? LastFightResult => lastQuestResult;

        public MapQuestStatus GetQuestStatus(string questId, bool createIfNull = false)
        {
            throw new Exception("Not implemented");
        }

        public bool ShouldShowQuest(string questId)
        {
            throw new Exception("Not done");
        }

        public string LastQuestVisited { get; set; }
        public string LastNodeVisited { get; set; }
        public string PreviousNormalNode { get; set; }
        /// <summary>
        /// An active ephemeral quest takes precedence and must have a status, or this throws;
        /// otherwise the first status whose nodeId equals LastNodeVisited is returned, or null if
        /// none matches.
        /// </summary>
        public MapQuestStatus LastQuestStatus
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(activeEphemeralQuest))
                {
                    var ephStatus = questStatuses.GetValueOrDefault(activeEphemeralQuest);
                    if (ephStatus == null)
                    {
                        throw new Exception("Could not find ephemeral quest with id: " + activeEphemeralQuest);
                    }
                    // If there is an active ephemeral quest, always return its quest
                    return ephStatus;
                }
                
                return GetAllQuestStatuses().FirstOrDefault(status => status.nodeId == LastNodeVisited);
            }
        }

        public bool IsEphemeralQuest => !string.IsNullOrWhiteSpace(activeEphemeralQuest);
        public string GoToNode { get; set; }

        public int DarknessCounter
        {
            get => darknessCounter;
            // Clamps to the range 0 to the current level's width, so on level 0 setting 55 stores
            // 40.
            set => darknessCounter = Math.Min(DarknessLevelWidth, Math.Max(0, value));
        }

        public int DarknessLevel
        {
            get => darknessLevel;
            // Clamps to a valid index of darknessLevels, 0 to 5 with six entries.
            set => darknessLevel = Math.Min(darknessLevels.Length - 1, Math.Max(0, value));
        }

        /// <summary>
        /// Negative or zero delta only lowers the counter, floored at 0, and never drops the level.
        /// Positive delta carries overflow into later levels: at level 0 with counter 35, delta 50
        /// gives 85, so level 1 with 45 carried; 45 exceeds 30, so level 2 with 15 carried; 15 is
        /// below 30, so the result is level 2, counter 15. On the last level the loop does not run
        /// and the counter is left as it is; reaching the last level stops the loop with counter 0
        /// and drops any remaining delta.
        /// </summary>
        public void ChangeDarkness(int delta)
        {
            if (delta <= 0)
            {
                darknessCounter += delta;
                if (darknessCounter < 0)
                {
                    darknessCounter = 0;
                }
                return;
            }
            
            while (darknessLevel < darknessLevels.Length - 1 && delta > 0)
            {
                darknessCounter += delta;
                var width = DarknessLevelWidth;
                if (darknessCounter >= width)
                {
                    darknessLevel++;
                    delta = darknessCounter - width;
                    darknessCounter = 0;
                    continue;
                }
                
                delta = 0;
            }
        }

        public int[] DarknessLevels => darknessLevels;

        /// <summary>
        /// Quests needed to leave the current level; the last level has width 0.
        /// </summary>
        public int DarknessLevelWidth => darknessLevels[darknessLevel];

        // Used when loading the standard map: there is no existing one
        public void AddQuestStatus(MapQuestStatus mapQuestStatus)
        {
            try
            {
                // A duplicate questInstanceId makes Add throw; the error is logged with the quest
                // name and rethrown. An unknown questName leaves quest null.
                questStatuses.Add(mapQuestStatus.questInstanceId, mapQuestStatus);
                mapQuestStatus.quest = GetMapQuestDefinition(mapQuestStatus.questName);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Quest: Problem adding questStatus for quest {0}", mapQuestStatus.questName);
                throw e;
            }
        }
        
        public int CountQuestsInGame(string questId)
        {
            return questsInGame.Count(s => s == questId);
        }
        
        public int CountQuestsInAdventure(string questId)
        {
            return questsInAdventure.Count(s => s == questId);
        }

        /// <summary>
        /// Runs in two passes, so every status is counted in both lists before any definition's
        /// added callback runs and callbacks see the full counts. Each status must have its quest
        /// set, or this throws.
        /// </summary>
        public void QuestsAssigned()
        {
            questStatuses.Values.ForEach(status => QuestAssigned(status.quest));
            questStatuses.Values.ForEach(status =>
            {
                if (status.quest.added != null)
                {
                    status.quest.added(status);
                }
            });
        }

        public void QuestAssigned(MapQuestDefinition quest)
        {
            questsInAdventure.Add(quest.id);
            questsInGame.Add(quest.id);
        }
        
        private struct HandleInstanceData
        {
            public MapQuestStatus status;
            public MapEventHandler handler;
        }

        /// <summary>
        /// A lazy iterator: nothing runs until it is enumerated. All matching handlers are gathered
        /// from a snapshot of the statuses before any executes, so handlers may change
        /// questStatuses without breaking the loop.
        /// </summary>
        public IEnumerable<AbilityContext> DispatchEvent(string eventId, AbilityContext context)
        {
            var requestedHandlerMetadatas = new List<HandleInstanceData>();
            foreach (var status in questStatuses.Values.ToArray())
            {
                var handler = status.quest.logicEvents.GetValueOrDefault(eventId);
                if (handler == null)
                {
                    continue;
                }
                requestedHandlerMetadatas.Add(new HandleInstanceData {status = status, handler = handler});
            }
            
            // sort by priority, lowest priority values first
            requestedHandlerMetadatas.Sort((h1, h2) => h1.handler.priority.CompareTo(h2.handler.priority));
            
            // execute one by one, yielding in between
            foreach (var h in requestedHandlerMetadatas)
            {
                // The same context object is reused for every handler, so "QS" and "QD" are
                // overwritten before each call and the yielded value is that shared context.
                context.SetObject("QS", h.status);
                context.SetObject("QD", h.status.quest);
                h.handler.Execute(context);
                yield return context;
            }
        }

        /// <summary>
        /// Dispatches through the MapManager held by MetagameManager rather than this instance, and
        /// drains the iterator so every handler runs at once.
        /// </summary>
        public void DispatchEventToAllHandlers(string eventId, AbilityContext context)
        {
            foreach (var c in MetagameManager.instance.MapManager.DispatchEvent(eventId, context))
            {
            }
        }

        public ConfigContainer Config
        {
            get => config;
            set => config = value;
        }

        public void EnqueueEphemeralQuest(MapQuestStatus mapQuestStatus)
        {
            ephemeralQuests.Add(mapQuestStatus.questInstanceId);
        }

        /// <summary>
        /// Activates the queue head without removing it, so calling again before DisableEphemeral
        /// returns true with the same quest.
        /// </summary>
        public bool ActivateEphermeral()
        {
            if (ephemeralQuests.Count > 0)
            {
                activeEphemeralQuest = ephemeralQuests[0];
                
                return true;
            }

            return false;
        }

        public void DisableEphemeral()
        {
            //if ephemeral is active
            if (!string.IsNullOrWhiteSpace(activeEphemeralQuest))
            {
                // Removes the first matching id, which is the head that ActivateEphermeral
                // activated.
                ephemeralQuests.Remove(activeEphemeralQuest);
                activeEphemeralQuest = null;
            }
        }

        public bool HasPendingEphemeral => ephemeralQuests.Count > 0;

        [Serializable]
        public class MapSave
        {
            public List<MapQuestStatus> questStatuses;
            public string lastQuestVisited;
            public string lastNodeVisited;
            public string previousNormalNode;
            public string goToNode;
            public string mapPrefab;
            public bool reachPending;
            public int darknessCounter;
            public int darknessLevel;
            public List<string> questsInAdventure;
            public List<string> questsInGame;
            public List<string> ephemeralQuests;
            public string activeEphemeralQuest;
        }
        
        /// <summary>
        /// Statuses are cloned and lists copied, so later changes to the manager leave the returned
        /// save unchanged.
        /// </summary>
        public MapSave Save()
        {
            return new MapSave
            {
                questStatuses = this.questStatuses.Select(pair => pair.Value.Clone()).ToList(),
                lastQuestVisited = LastQuestVisited,
                lastNodeVisited = LastNodeVisited,
                previousNormalNode = PreviousNormalNode,
                goToNode = GoToNode,
                mapPrefab = mapPrefabName,
                reachPending = ReachPending,
                darknessCounter = darknessCounter,
                darknessLevel = darknessLevel,
                questsInAdventure = questsInAdventure.ToList(),
                questsInGame = questsInGame.ToList(),
                ephemeralQuests = ephemeralQuests.ToList(),
                activeEphemeralQuest = activeEphemeralQuest
            };
        }

        public void Load(MapSave save)
        {
            // Cloned again so the manager never shares statuses with the save; a duplicate
            // questInstanceId in the save makes ToDictionary throw.
            questStatuses = save.questStatuses.Select(status => status.Clone()).ToDictionary(status => status.questInstanceId, status => status);
            questStatuses.Values.ForEach(status =>
            {
                // Definitions are not serialized, so each status gets its definition back by
                // questName; this needs questDefinitions from Init.
                status.quest = GetMapQuestDefinition(status.questName);
            });
            LastQuestVisited = save.lastQuestVisited;
            LastNodeVisited = save.lastNodeVisited;
            PreviousNormalNode = save.previousNormalNode;
            mapPrefabName = save.mapPrefab;
            ReachPending = save.reachPending;
            GoToNode = save.goToNode;
            darknessCounter = save.darknessCounter;
            darknessLevel = save.darknessLevel;
            questsInAdventure = save.questsInAdventure.ToList();
            questsInGame = save.questsInGame.ToList();
            ephemeralQuests = save.ephemeralQuests.ToList();
            activeEphemeralQuest = save.activeEphemeralQuest;
        }

        /// <summary>
        /// Collections are set to null, not emptied, so counting, assigning, saving or dispatching
        /// throws until Load runs; Init only recreates questStatuses. Definitions and config are
        /// kept.
        /// </summary>
        public void Unload()
        {
            questStatuses = null;
            LastQuestVisited = null;
            LastNodeVisited = null;
            PreviousNormalNode = null;
            mapPrefabName = null;
            ReachPending = false;
            GoToNode = null;
            darknessCounter = 0;
            darknessLevel = 0;
            questsInAdventure = null;
            questsInGame = null;
            ephemeralQuests = null;
            activeEphemeralQuest = null;
            lastQuestResult = null;
        }

        public void ForceEnableAllQuests()
        {
            throw new Exception("Not implemented");
        }

        public bool InCheatMode { get; private set; }
    }
}
