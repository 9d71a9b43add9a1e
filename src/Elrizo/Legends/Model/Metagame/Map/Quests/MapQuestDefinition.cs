/*
 * Describes one kind of map quest: fixed settings plus delegate hooks that receive a
 * MapQuestStatus, and logic handlers keyed by event id. MapManager looks definitions up by
 * questName and attaches them to statuses, calls added from QuestsAssigned, and finds event
 * handlers in logicEvents during DispatchEvent. Clone builds an independent definition for
 * per-quest changes, copying collections into new containers while sharing their elements, the
 * delegates and the config table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Map.Logic;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.View.Map;
using MoonSharp.Interpreter;

namespace Elrizo.Legends.Model.Metagame.Map.Quests
{
    public class MapQuestDefinition
    {
        public Dictionary<string, Cinematic> cinematics = new Dictionary<string, Cinematic>();

        /// <summary>
        /// Dictionary.Add throws if a cinematic with the same name is already registered.
        /// </summary>
        public void AddCinematic(string name, Cinematic cinematic)
        {
            cinematics.Add(name, cinematic);
        }
        
        public int maxInstancesInGame = 1;
        public int maxInstancesInAdventure = 1;
        
        public bool useNewMapLogic = true;
        public bool autoResolve = true;

        /// <summary>
        /// Read by MapManager.DispatchEvent, which runs the handler stored under the dispatched
        /// event id for every status using this definition.
        /// </summary>
        public Dictionary<string, MapEventHandler> logicEvents = new Dictionary<string, MapEventHandler>();
        public List<string> tags = new List<string>();
        public bool canHaveInterrupt = true;

        public float revealDistance = 1;
        public float revealDistanceIntermediate = 0.5f;

        /// <summary>
        /// encounters and tags must be non-null, or ToList throws, while null cinematics and
        /// results are kept as they are in the clone. logicEvents is not copied, so the clone
        /// starts with an empty handler dictionary.
        /// </summary>
        public MapQuestDefinition Clone()
        {
            MapQuestDefinition clone = new MapQuestDefinition();
            clone.id = id;
            clone.type = type;
            clone.encounters = encounters.ToList();
            clone.shouldRun = shouldRun;
            clone.canAbandonCombat = canAbandonCombat;
            clone.autoRevealWhenClose = autoRevealWhenClose;
            clone.consumesDay = consumesDay;
            clone.isBlocked = isBlocked;
            if (cinematics != null)
            {
                clone.cinematics =  cinematics.ToDictionary(entry => entry.Key, entry => entry.Value);                
            }
            if (results != null)
            {
                clone.results = results.ToDictionary(entry => entry.Key, entry => entry.Value);
            }
            clone.useNewMapLogic = useNewMapLogic;
            clone.skipOnResolveSleep = skipOnResolveSleep;
            clone.skipEnterCombatCinematic = skipEnterCombatCinematic;
            clone.startRevealed = startRevealed;
            clone.visual = visual;
            clone.kindFlag = kindFlag;
            clone.manualVisualState = manualVisualState;
            clone.init = init;
            clone.added = added;
            clone.autoResolve = autoResolve;
            clone.tags = tags.ToList();
            clone.interruptByChance = interruptByChance;
            clone.interruptFixed = interruptFixed;
            clone.maxInstancesInGame = maxInstancesInGame;
            clone.maxInstancesInAdventure = maxInstancesInAdventure;
            clone.revealDistance = revealDistance;
            clone.revealDistanceIntermediate = revealDistanceIntermediate;
            clone.canReenter = canReenter;
            clone.config = config;
            clone.localizationIdOverride = localizationIdOverride;
            return clone;
        }

        /// <summary>
        /// Only one handler per event name; a second AddEvent with the same name throws.
        /// </summary>
        public void AddEvent(string name, MapEventHandler handler)
        {
            logicEvents.Add(name, handler);
        }

        public string id;
        public MapQuestType type;
        public List<string> encounters;

        public Func<MapQuestStatus, bool> isBlocked;
        public Func<MapQuestStatus, bool> shouldRun;
        public Func<MapQuestStatus, bool> autoRevealWhenClose;
        public Func<MapQuestStatus, bool> canAbandonCombat;
        public Func<MapQuestStatus, bool> consumesDay;

        public Func<EmergentEventManager.PriorityAndSlots> interruptByChance;
        public Func<EmergentEventManager.PriorityAndSlots> interruptFixed;

        public Dictionary<string, ResultProvider> results;
        public bool skipOnResolveSleep;
        public bool skipEnterCombatCinematic;

        public bool startRevealed;

        public string visual;
        public string kindFlag;
        public bool manualVisualState;
        
        public Action<MapQuestStatus> init;
        /// <summary>
        /// Called by MapManager.QuestsAssigned after every assigned quest has been counted, and
        /// skipped when null.
        /// </summary>
        public Action<MapQuestStatus> added;

        public Func<MapQuestStatus, bool> canReenter;

        public Table config;
        public string localizationIdOverride;
    }
}
