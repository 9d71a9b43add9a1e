/*
 * Holds the node type data shared by all roads during generation, keyed by node id, plus a table
 * of quests per node. RoadAssignerHelper reads it through GetExisting and GetData and writes
 * through UpdateNodeData. Reset clears both tables, while ResetOnlyQuests keeps node types.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Map.Assigners {
    public class RoadAssignerHelperDataTool {
        public class NodeData {
            public string nodeId;
            public string type;
        }
        
        public Dictionary<string, NodeData> nodesAssigned = new Dictionary<string, NodeData>();
        public Dictionary<string, int> limits;
        public Dictionary<string, int> currentLimitValues;

        public Dictionary<string, string> questAssigned = new Dictionary<string, string>();

        public void Reset() {
            nodesAssigned.Clear();
            questAssigned.Clear();
        }
        
        public void ResetOnlyQuests() {
            questAssigned.Clear();
        }
        
        /// <summary>
        /// Stops at the first road node with no stored data: for nodes [n1,n2,n3] with only n1 and
        /// n3 stored, it returns just n1's data.
        /// </summary>
        public List<NodeData> GetExisting(MapQuestAssignerPerNodeList.NewMapGeneration.Road road) {
            var assignedNodesInRoad = new List<NodeData>();
            for (int i = 0; i < road.nodes.Count; i++) {
                var nodeData = nodesAssigned.GetValueOrDefault(road.nodes[i]);
                if (nodeData == null) {
                    break;
                }
                
                assignedNodesInRoad.Add(nodeData);
            }

            return assignedNodesInRoad;
        }

        public NodeData GetData(string nodeId) {
            return nodesAssigned.GetValueOrDefault(nodeId);
        }
        
        
        /// <summary>
        /// Replaces any data already stored under the same node id.
        /// </summary>
        public void UpdateNodeData(NodeData nodeData) {
            nodesAssigned[nodeData.nodeId] = nodeData;
        }

        /// <summary>
        /// Overwrites any quest already set for the node.
        /// </summary>
        public void SetQuest(string nodeId, string quest) {
            questAssigned[nodeId] = quest;
        }
    }
}
