/*
 * Chooses which quest, if any, interrupts the player when they reach a map node. Interrupt
 * resolves the node's quest group through GetEmergentGroup, then runs SelectInterrupt twice at
 * most: first on the quests' fixed priority providers, then on their chance providers, and the
 * second pass only runs if a random roll passes the loaded adventure's emergentInterruptChance.
 * SelectInterrupt drops quests that have hit their instance limits or that return no usable
 * priority data. It then picks among the highest-priority survivors. Every call leaves its
 * candidate details on the map manager's EmergentInterruptResult, whether or not a quest is
 * chosen.
 */
using System;
using Elrizo.Legends.Model.Metagame;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using System.Linq;
using System.Text;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class EmergentEventManager
    {
        /// <summary>
        /// Returned by a quest's interrupt provider. Both values must be above zero, or
        /// SelectInterrupt discards the quest.
        /// </summary>
        public class PriorityAndSlots
        {
            public int priority;
            public int slots;
        }

        /// <summary>
        /// Records one quest's evaluation in SelectInterrupt: its current counts and limits, the
        /// provider data, and which test removed it. It is kept for logging and for the stored
        /// interrupt result.
        /// </summary>
        public class Result
        {
            public MapQuestDefinition quest;
            public PriorityAndSlots data;
            public int countInAdventure;
            public int countInGame;
            public int maxInAdventure;
            public int maxInGame;
            public bool discardedByInstances;
            public bool discardedByData;
        }
        /// <summary>
        /// Holds the outcome of one Interrupt call. chanceResults stays null when the chance roll
        /// fails or the group is missing, and definition stays null when no quest is chosen.
        /// </summary>
        public class EmergentResult
        {
            public List<Result> fixedResults;
            public List<Result> chanceResults;
            public MapQuestDefinition definition;
            public MapNodeDataComponent node;
        }

        /// <summary>
        /// Returns the quest that interrupts at this node, or null. It always assigns
        /// EmergentInterruptResult before returning, so callers can inspect why a quest was or
        /// wasn't chosen.
        /// </summary>
        public static MapQuestDefinition Interrupt(MapNodeDataComponent node)
        {
            var result = new EmergentResult();
            result.node = node;
            var mapManager = MetagameManager.instance.MapManager;
            
            var league = MetagameManager.instance.GameManager.LoadedAdventureConfig;
            // This is null when the node has no group id or the id matches no quest group; both
            // cases were already logged.
            var emergentGroup = GetEmergentGroup(node);
            if(emergentGroup == null)
            {
                mapManager.EmergentInterruptResult = result;
                return null;
            }
            var emergentGroupQuestsDefinitions = emergentGroup.Select(s => mapManager.GetMapQuestDefinition(s)).ToList();

            Debug.LogFormat("Emergent: Checking Fixed");
            // Fixed interrupts are checked before any random roll, so a valid fixed quest wins
            // even when emergentInterruptChance is zero.
            var q = SelectInterrupt(emergentGroupQuestsDefinitions.Where(definition => definition.interruptFixed != null).ToList(), definition => definition.interruptFixed(), out result.fixedResults);
            if(q != null)
            {
                result.definition = q;
                mapManager.EmergentInterruptResult = result;
                return q;
            }

            var emergentInterruptChance = league.emergentInterruptChance;
            // The chance pass is reached only when no fixed quest was chosen; with
            // emergentInterruptChance 0.25, a roll of 0.3 skips it and Interrupt returns null.
            if (UnityEngine.Random.Range(0f, 1f) < emergentInterruptChance)
            {
                Debug.LogFormat("Emergent: Checking Chance");
                q = SelectInterrupt(emergentGroupQuestsDefinitions.Where(definition => definition.interruptByChance != null), definition => definition.interruptByChance(), out result.chanceResults);
                if (q != null)
                {
                    result.definition = q;
                    mapManager.EmergentInterruptResult = result;
                    return q;
                }
            }

            mapManager.EmergentInterruptResult = result;

            return null;
        }

        /// <summary>
        /// Get all the quests that can interrupt the flow on the specified node
        /// </summary>
        /// <param name="node"></param>
        public static List<string> GetEmergentGroup(MapNodeDataComponent node)
        {
            var mapManager = MetagameManager.instance.MapManager;

            var adventure = MetagameManager.instance.GameManager.LoadedAdventureConfig;
            var configNode = adventure.nodes.FirstOrDefault(nodeEntry => nodeEntry.name == node.name);
            // A node's own emergentQuestGroup overrides the adventure default; a node whose name
            // is absent from the adventure config also falls back to the default.
            string emergentGroupId = configNode?.emergentQuestGroup ?? adventure.defaultEmergentQuestGroup;
            if(emergentGroupId == null)
            {
                Debug.LogError("Emergent: emergentgroup not defined for node: " + node.nodeId);
                return null;
            }
            var emergentGroup = adventure.questGroups.FirstOrDefault(@group => @group.name == emergentGroupId);
            if (emergentGroup == null)
            {
                Debug.LogError("Emergent: emergentgroup: " + emergentGroupId + " could not be found for node: " + node.nodeId);
                return null;
            }

            return emergentGroup.quests;
        }


        /// <summary>
        /// Evaluates each quest, logs every evaluation, and returns one quest from the highest
        /// remaining priority, or null. debugResults receives the same sorted Result objects,
        /// including the discarded ones.
        /// </summary>
        private static MapQuestDefinition SelectInterrupt(IEnumerable<MapQuestDefinition> quests, Func<MapQuestDefinition, PriorityAndSlots> priorityProvider, out List<Result> debugResults)
        {
            var mapManager = MetagameManager.instance.MapManager;
            // The sort puts quests kept by the instance test first, then those kept by the data
            // test, then higher priority first; missing data sorts as priority -1. As a result,
            // the first valid entry always has the top valid priority.
            var s = quests.Select(definition =>
            {
                var result = new Result
                {
                    quest = definition,
                    countInAdventure = mapManager.CountQuestsInAdventure(definition.id),
                    countInGame = mapManager.CountQuestsInGame(definition.id),
                    maxInAdventure = definition.maxInstancesInAdventure,
                    maxInGame = definition.maxInstancesInGame,
                    discardedByInstances = false
                };

                // A limit of -1 means unlimited. Otherwise, reaching the limit discards the quest:
                // with maxInstancesInAdventure 2 and a count of 2, it is removed.
                if (definition.maxInstancesInAdventure != -1 && definition.maxInstancesInAdventure <= result.countInAdventure)
                {
                    result.discardedByInstances = true;
                }

                if (definition.maxInstancesInGame != -1 && definition.maxInstancesInGame <= result.countInGame)
                {
                    result.discardedByInstances = true;
                }

                // The provider is skipped for quests already at a limit, so data stays null for
                // them.
                if (!result.discardedByInstances)
                {
                    result.data = priorityProvider(definition);
                }

                result.discardedByData = false;

                // A discarded-by-instances quest keeps discardedByData false, because its data was
                // never requested.
                if (result.data != null)
                {
                    if (result.data.priority <= 0 || result.data.slots <= 0)
                    {
                        result.discardedByData = true;
                    }
                }
                else if (!result.discardedByInstances)
                {
                    result.discardedByData = true;
                }

                return result;
            }).OrderBy(result => result.discardedByInstances).ThenBy(result => result.discardedByData).ThenByDescending(result => result.data != null ? result.data.priority : -1);

            // Materialising once means each quest's counts and provider are evaluated a single
            // time, even though the list is read again below.
            var results = s.ToList();
            debugResults = results;
            var debugOutput = new StringBuilder();
            foreach (Result result in results)
            {
                debugOutput.AppendFormat("Priority: {0} - Slots:{1} - Quest: {2} - countAdventure: {3} - maxAdventure: {4} - countGame: {5} - maxGame:{6} - discardedInstances:{7} - discardedData:{8}\n",
                    result.data != null ? result.data.priority.ToString() : "NONE",
                    result.data != null ? result.data.slots.ToString() : "NONE",
                    result.quest.id, result.countInAdventure, result.maxInAdventure, result.countInGame,
                    result.maxInGame, result.discardedByInstances, result.discardedByData);
            }

            Debug.LogFormat("EMERGENT: \n{0}", debugOutput);

            // Valid results always have data, because quests without data are discarded, so the
            // priority access below is valid.
            var validQuests = results.Where(
                result => !result.discardedByData && !result.discardedByInstances
            );

            // Because of the sort order, this is the first valid entry and therefore holds the
            // highest valid priority.
            var highestPriority = validQuests.FirstOrDefault();

            if (highestPriority == null)
            {
                return null;
            }

            // For example, take A (priority 3, slots 2), B (priority 3, slots 1) and C (priority
            // 5, slots 0). C is discarded for zero slots, so GetRandomItem picks between A and B,
            // given each one's slots.
            return validQuests
                .Where(arg => arg.data.priority == highestPriority.data.priority)
                .GetRandomItem(arg => arg.data.slots)
                .quest;
        }
    }
}
