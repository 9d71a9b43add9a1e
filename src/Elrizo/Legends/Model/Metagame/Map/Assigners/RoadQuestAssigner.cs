/*
 * Picks a quest for every map node from an adventure config and records each choice through the
 * data tool and the logger. Assign loads every quest definition as QuestData, whose limits list
 * starts as the quest's tags, checks the config, resets the per-run limit counters, then visits
 * the nodes in random order. A node gets its forced quest, a random allowed candidate from its
 * group and extra quests, or the default quest. Non-forced picks are marked used and raise the
 * counter of each limit after the first list entry, which GetFilteredQuest compares against the
 * configured maximums.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using UnityEngine;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using Elrizo.Localization;

namespace Elrizo.Legends.Model.Metagame.Map.Assigners
{
    public class RoadQuestAssigner
    {
        public class QuestData
        {
            public string questId;
            public MapQuestDefinition questDefinition;
            public List<string> limits;

            /// <summary>
            /// Returns a copy whose limits keep the original entries in order and append the new
            /// ones, so index 0 stays the first tag; e.g. [COMBAT, BOSS] with [FOREST, BOSS] gives
            /// [COMBAT, BOSS, FOREST].
            /// </summary>
            public QuestData WithExtraLimits(IEnumerable<string> extraLimits)
            {
                return new QuestData()
                {
                    questId = this.questId,
                    questDefinition = this.questDefinition,
                    limits = (this.limits.Union(extraLimits)).Distinct().ToList()
                };
            }
        }

        public RoadAssignerHelperDataTool dataTool;
        public RoadAssignerLogger logger;
        public MapContentData map;

        public static string[] categories = new string[]
        {
            "COMBAT",
            "NARRATIVE",
            "STORE",
            "TREASURE",
            "RECRUIT",
        };

        /// <summary>
        /// Maps short node type codes to category tags; a code not listed yields null in
        /// GetFilteredQuest, which then skips type matching.
        /// </summary>
        public static Dictionary<string, string> typeMapping = new Dictionary<string, string>()
        {
            { "C", "COMBAT"},
            { "N", "NARRATIVE"},
            { "SS", "STORE"},
            { "ST", "TREASURE"},
            { "SR", "RECRUIT"},
        };

        /// <summary>
        /// Scans the tags in their own order, so a quest tagged NARRATIVE then COMBAT counts as
        /// NARRATIVE; returns null when no category tag is present.
        /// </summary>
        public string FindTypeTag(IEnumerable<string> tags)
        {
            foreach (var tag in tags)
            {
                if (categories.Contains(tag))
                {
                    return tag;
                }
            }

            return null;
        }
        
        public QuestData GetFilteredQuest(string type, IEnumerable<QuestData> candidates, 
            List<QuestData> candidatesRepeating,
            Dictionary<string, int> currentLimitValues, 
            Dictionary<string, int> limits)
        {
            var typeTag = type != null ? typeMapping.GetValueOrDefault(type, null) : null;
            
            var ret = candidates.Where(questData =>
            {
                // Index 0 is never checked. A candidate is rejected once any later entry has
                // reached its max; e.g. BOSS max 2 with a current count of 2 rejects [COMBAT,
                // BOSS], while ids without a configured max use int.MaxValue and never reject.
                for (int i = 1; i < questData.limits.Count; ++i)
                {
                    var limitId = questData.limits[i];
                    var max = limits.GetValueOrDefault(limitId,int.MaxValue);

                    if (currentLimitValues.GetValueOrDefault(limitId, 0) >= max)
                    {
                        return false;
                    }
                }

                // With no type tag every candidate within limits qualifies; otherwise the quest's
                // first category tag must equal the mapped one, e.g. type SS needs STORE.
                if (typeTag == null)
                {
                    return true;
                }
                
                var tags = questData.questDefinition.tags;
                var questTypeTag = FindTypeTag(tags);

                return typeTag == questTypeTag;
            }).Random();

            if (ret != null)
            {
                return ret;
            }
            
            return null;
        }

        public void ValidateConfig(MapQuestAssignerPerNodeList.AdventureConfig config,
            Dictionary<string, QuestData> questsData)
        {
            // Missing ids are only logged, so a broken config still goes on to assignment.
            foreach (var questGroup in config.questGroups)
            {
                foreach (var questId in questGroup.quests)
                {
                    if (!questsData.ContainsKey(questId))
                    {
                        Debug.LogError("QUESTASSIGNER: Group: "+questGroup.name+" - cant load quest: "+questId);
                    }
                }
            }

            if (!questsData.ContainsKey(config.defaultQuest))
            {
                Debug.LogError("QUESTASSIGNER: DefaultQuest: "+config.defaultQuest+" cant be loaded");
            }
        }
        
        public void Assign(MapQuestAssignerPerNodeList.AdventureConfig config)
        {
            var questsData = LoadBaseQuestLimitData();
            
            ValidateConfig(config, questsData);
            
            dataTool.limits = config.limits.ToDictionary(limit => limit.limitId, limit => limit.max);

            // Counters start empty on each run, so earlier Assign calls do not count against the
            // limits.
            dataTool.currentLimitValues = new Dictionary<string, int>();

            var defaultQuest = config.defaultQuest;
            // Ids of quests already given out; candidates matching them are skipped for later
            // nodes, though the default fallback does not check this set.
            var usedQuests = new HashSet<string>();

            // The random order decides which nodes get scarce quests first when limits or reuse
            // run out.
            foreach (var node in map.nodes.Randomize())
            {
                var nodeConfig = config.nodes.FirstOrDefault(node1 => node1.name == node.nodeId);

                QuestData assignedQuest = null;
                bool validateLimits = true;
                
                if (nodeConfig != null)
                {
                    if (!string.IsNullOrEmpty(nodeConfig.forcedQuest))
                    {
                        assignedQuest = questsData.GetValueOrDefault(nodeConfig.forcedQuest, null);

                        if (assignedQuest == null)
                        {
                            Debug.LogError("QUESTASSIGNER: trying to assign " + nodeConfig.forcedQuest + " to node: " +
                                           node.nodeId + " but could not find it");
                        }

                        // Forced quests bypass limits: they are neither marked used nor counted.
                        validateLimits = false;
                    }
                    else
                    {
                        // nodeConfig is non-null in this branch, so the default group applies only
                        // when the node names no group.
                        var questGroup = nodeConfig?.questGroup ?? config.defaultQuestGroup;

                        var group =
                            config.questGroups.FirstOrDefault(configGroup => configGroup.name == questGroup);

                        if (group == null)
                        {
                            // An unknown group throws and stops assignment for all remaining
                            // nodes.
                            throw new System.Exception(LocalizationManager.instance.Format(
                                "Could not find definition for quest group {0} in node {1}",
                                questGroup, node.nodeId));
                        }

                        var choices = group.quests.AsEnumerable();
                        
                        if (nodeConfig != null)
                        {
                            choices = choices.Union(nodeConfig.quests.Select(quest => quest.name));
                        }

                        var nodeInfo = dataTool.nodesAssigned.GetValueOrDefault(node.nodeId, null);
                        // A type recorded for this node in nodesAssigned restricts candidates to
                        // one category.
                        var typeName = nodeInfo?.type;

                        var candidatesData = choices.Select((s) =>
                        {
                            // A choice may carry extra limits after the id, e.g.
                            // ambush|FOREST|NIGHT gives quest ambush with FOREST and NIGHT added
                            // to its limits.
                            var info = s.Split('|');
                            var questId = info[0];
                            var quest = questsData.GetValueOrDefault(questId, null);

                            if (quest == null)
                            {
                                Debug.LogError("QuestAssigner: Could not find quest with Id: " + questId + " in node: " +
                                               node.name);
                            }

                            // An unknown id yields null, which the next filter drops.
                            if (quest == null || info.Length == 1)
                            {
                                return quest;
                            }

                            return quest.WithExtraLimits(info.SubArray(1, info.Length - 1));
                        })
                        .Where(data => data != null && !usedQuests.Contains(data.questId));

                        assignedQuest = GetFilteredQuest(typeName, candidatesData, null,
                            dataTool.currentLimitValues, dataTool.limits);

                        // When limits, reuse or type leave no candidate, the default quest is used
                        // without checking limits.
                        if (assignedQuest == null)
                        {
                            assignedQuest = questsData.GetValueOrDefault(defaultQuest, null);
                        }
                    }
                }
                else
                {
                    assignedQuest = questsData.GetValueOrDefault(config.defaultQuest, null);
                }

                if (validateLimits && assignedQuest != null)
                {
                    // Default quests reaching this point are also marked used and counted. Each
                    // limit after index 0 gains one; e.g. [COMBAT, BOSS] raises BOSS from 0 to 1,
                    // while COMBAT is not counted.
                    usedQuests.Add(assignedQuest.questId);
                    
                    for (int i = 1; i < assignedQuest.limits.Count; ++i)
                    {
                        var limitId = assignedQuest.limits[i];
                        var max = dataTool.currentLimitValues.GetValueOrDefault(limitId,0);
                        dataTool.currentLimitValues[limitId] = max + 1;
                    }
                }

                if (node == null || assignedQuest == null)
                {
                    Debug.LogError("Error trying to assign quest: "+assignedQuest?.questId+" to node: "+node?.nodeId);
                    continue;
                }
                
                // Both calls dereference node and assignedQuest; a null one skips the node after
                // the error above is logged.
                logger.AssignQuest(node.nodeId, assignedQuest.questId);

                dataTool.SetQuest(node.nodeId, assignedQuest.questId);
            }
        }

        private Dictionary<string, QuestData> LoadBaseQuestLimitData()
        {
            // ToDictionary throws if two definitions share an id.
            return MetagameManager.instance.MapManager.GetAllQuestDefinitions().ToDictionary(definition => definition.id, definition => new QuestData()
            {
                questId = definition.id,
                questDefinition = definition,
                limits = definition.tags.ToList()
            });
        }
    }
}
