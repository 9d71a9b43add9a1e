/*
 * Assigns a type token to each node of each configured road by matching rules against the types
 * already placed just before that node on the same road, then lets refine rules swap single node
 * types. Assign walks the roads in order. It reuses node data the data tool already holds, which
 * is shared between roads that pass through the same node, and stores new data back in the tool.
 * Each step is reported to the logger. MatchingRule and MatchesRoadRule compare a rule's key with
 * the tail of the road's type sequence, and GetResult draws that rule's outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Map.Assigners {
    public class RoadAssignerHelper {
        public RoadAssignerHelperDataTool dataTool;
        public RoadAssignerLogger logger;

        /// <summary>
        /// Sorting by key length, longest first, makes MatchingRule return the most specific rule
        /// that fits: with keys [A] and [B,A] and a road ending in B,A, the two-item key wins.
        /// </summary>
        public void Assign(MapQuestAssignerPerNodeList.NewMapGeneration config) {
            var rulesOrderedDesc = config.rules
                .OrderByDescending(rule => rule.key.Count).ToList();

            foreach (var road in config.roads) {                
                logger.NewRoad(road);
                var nodesInRoad = road.nodes;
                var assignedNodesInRoad = dataTool.GetExisting(road);
                // GetExisting returns only the unbroken run of already-assigned nodes from the
                // road's start, so assignment resumes at the first node without data.
                var startingNewNodeIndex = assignedNodesInRoad.Count;
                for (var index = startingNewNodeIndex; index < nodesInRoad.Count; index++) {
                    var nodeId = nodesInRoad[index];
                    var existing = dataTool.GetData(nodeId);
                    // A node already typed by an earlier road keeps its type and still counts in
                    // the next rule match, but is logged without a rule.
                    if (existing!=null) {
                        assignedNodesInRoad.Add(existing);
                        logger.NewData(existing.nodeId, existing.type, null);
                        continue;
                    }
                    
                    var rule = MatchingRule(rulesOrderedDesc, assignedNodesInRoad);
                    var assignedType = GetResult(rule);
                    var nodeData = new RoadAssignerHelperDataTool.NodeData {nodeId = nodeId, type=assignedType};
                    assignedNodesInRoad.Add(nodeData);
                    logger.NewData(nodeData.nodeId, nodeData.type, rule);
                }

                // Writes back everything from the first gap onward, reused nodes included, so
                // later roads and the refine pass see this road's nodes.
                for (var index = startingNewNodeIndex; index < assignedNodesInRoad.Count; index++) {
                    var nodeData = assignedNodesInRoad[index];
                    dataTool.UpdateNodeData(nodeData);
                }

                // Refine rules are checked against a one-item list, so only keys of length zero or
                // one can match, and the first match in config order wins; this pass covers every
                // node stored so far, earlier roads included, and runs again after each road.
                var dataList = new List<RoadAssignerHelperDataTool.NodeData>(1);
                foreach (var nodeData in dataTool.nodesAssigned.Values) {
                    dataList.Clear();
                    dataList.Add(nodeData);
                    var refinedRule = MatchingRule(config.refineRules, dataList);
                    if (refinedRule!=null) {
                        var oldType = nodeData.type;
                        nodeData.type = GetResult(refinedRule);
                        logger.TransformData(nodeData.nodeId, oldType, nodeData.type);
                    }
                }

                // Types in brackets are the leading nodes that were already assigned before this
                // road was processed.
                Debug.LogFormat("ROAD-ASSIGNER\nRoad ({0}) - {1}\nAssigned: {2}",
                    road.roadId,
                    nodesInRoad.ToStringArray(","),
                    assignedNodesInRoad.Select((data,i) => i<startingNewNodeIndex ? "["+data.type+"]" : data.type).ToStringArray(","));
            }
        }

        public MapQuestAssignerPerNodeList.NewMapGeneration.Rule MatchingRule(List<MapQuestAssignerPerNodeList.NewMapGeneration.Rule> rules,
            List<RoadAssignerHelperDataTool.NodeData> nodes) {
            foreach (var rule in rules) {
                if (MatchesRoadRule(rule, nodes)) {
                    return rule;
                }
            }

            return null;
        }

        /// <summary>
        /// Aligns the key's last item with the last assignment and walks backwards: key [A,B]
        /// matches [C,A,B] but not [A,C,B], and an empty key matches any list.
        /// </summary>
        public bool MatchesRoadRule(MapQuestAssignerPerNodeList.NewMapGeneration.Rule rule, List<RoadAssignerHelperDataTool.NodeData> assignments) {
            var ruleKey = rule.key;
            if (rule.key.Count > assignments.Count) {
                return false;
            }

            for (var i = 0; i < ruleKey.Count; i++) {
                var ruleIndex = ruleKey.Count - 1 - i;
                var assignmentIndex = assignments.Count - 1 - i;
                
                var keyItem = ruleKey[ruleIndex];
                var nodeType = assignments[assignmentIndex].type;
                if (keyItem != nodeType) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Picks one of the rule's results with GetRandomItem, keyed on each result's chance, and
        /// returns its token.
        /// </summary>
        public string GetResult(MapQuestAssignerPerNodeList.NewMapGeneration.Rule rule) {
            return rule.results.GetRandomItem(ruleResult => ruleResult.chance).token;
        }
    }
}
