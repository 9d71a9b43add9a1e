using System.Collections.Generic;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Map.Assigners {
    /// <summary>
    /// Records assignment steps per road and in overall order for inspection.
    /// </summary>
    public class RoadAssignerLogger {
        public class RoadAssignerLog {
            public MapQuestAssignerPerNodeList.NewMapGeneration.Road road;
            public string node;
            public string type;
            public MapQuestAssignerPerNodeList.NewMapGeneration.Rule rule;
        }

        public class RoadAssignerLogTransformation {
            public string node;
            public string oldType;
            public string newType;
        }

        public class RoadQuestAssignedLog {
            public string nodeId;
            public string questId;
        }

        public List<MapQuestAssignerPerNodeList.NewMapGeneration.Road> roads = new List<MapQuestAssignerPerNodeList.NewMapGeneration.Road>();
        public Dictionary<MapQuestAssignerPerNodeList.NewMapGeneration.Road, List<RoadAssignerLog>>
            dataPerRoad = new Dictionary<MapQuestAssignerPerNodeList.NewMapGeneration.Road, List<RoadAssignerLog>>();
        public List<RoadAssignerLog> plainData = new List<RoadAssignerLog>();
        public List<RoadAssignerLogTransformation> transformationData = new List<RoadAssignerLogTransformation>();
        public List<RoadQuestAssignedLog> questAssignedData = new List<RoadQuestAssignedLog>();

        public void NewRoad(MapQuestAssignerPerNodeList.NewMapGeneration.Road road) {
            roads.Add(road);
            // Adding the same road object twice throws, since it is a dictionary key.
            dataPerRoad.Add(road, new List<RoadAssignerLog>());
        }

        /// <summary>
        /// Attaches to the most recently started road, so NewRoad must be called first.
        /// </summary>
        public void NewData(string node, string type, MapQuestAssignerPerNodeList.NewMapGeneration.Rule rule) {
            var road = roads.Last();
            var roadAssignerLogs = dataPerRoad.GetValueOrDefault(road);
            var log = new RoadAssignerLog {road = road, node = node, type = type, rule = rule};
            roadAssignerLogs.Add(log);
            plainData.Add(log);
        }

        public void TransformData(string node, string oldType, string newType) {
            transformationData.Add(new RoadAssignerLogTransformation {node = node, oldType = oldType, newType = newType});
        }

        public void AssignQuest(string nodeId, string questId) {
            questAssignedData.Add(new RoadQuestAssignedLog {nodeId= nodeId, questId = questId});
        }

        public void ResetQuestAssignment() {
            questAssignedData.Clear();
        }
    }
}
