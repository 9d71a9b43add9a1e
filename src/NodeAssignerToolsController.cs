/*
 * Debug tool that rolls quest assignment on one adventure map a chosen number of times and shows
 * the spread of results per node. Start builds the map and an empty result list for every node.
 * InnerRollQuests repeats the assignment from a cleared save, records each node's quest, category
 * and difficulty as NodeDebugInfoData, and hands the lists to one panel per non-intermediate node
 * and to a summary. Clicking a panel opens a single-result or multi-result window through
 * NodeSelected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrizo.AssetBundles;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.Utils;
using UnityEngine;

[ExecuteInEditMode]
public class NodeAssignerToolsController:MonoBehaviour
{
	/// <summary>
	/// One entry per roll in which the node received a quest status.
	/// </summary>
	public Dictionary<MapNodeDataComponent, List<NodeDebugInfoData>> nodeDataMapping = new Dictionary<MapNodeDataComponent, List<NodeDebugInfoData>>();
	private MapNodesHelper mapNodesHelper;
	public MapContentData map;
	public AssignerNodeDebugPanel panelPrefab;
	public NodeDetailWindow nodeDetailWindow;
	public NodeDetailMultipleWindow nodeDetailMultipleWindow;
	public NodeDetailMultipleWindow nodeSummary;
	public Dictionary<MapNodeDataComponent, AssignerNodeDebugPanel> debugPanelMapping = new Dictionary<MapNodeDataComponent, AssignerNodeDebugPanel>();
	private MapQuestAssigner mapQuestAssigner;
	public string adventureId;

	/// <summary>
	/// One roll's outcome for a node: its quest, plus the category and difficulty read from the
	/// quest's tags.
	/// </summary>
	public class NodeDebugInfoData
	{
		public string category;
		public string difficulty;
		public string questName;
		public MapQuestDefinition quest;
		
		public static string[] categories = new []{"COMBAT", "STORE", "TREASURE", "RECRUIT"};
		public static string defaultCategorie = "DEFAULT";
		public static string[] difficulties = new []{"UNDEFINEDDIFFICULTY", "EASY", "NORMAL", "HARD"};
		/// <summary>
		/// These colors line up by index with difficulties.
		/// </summary>
		public static Color[] difficultiesColor = new Color[]{Color.grey, Color.green, Color.yellow, Color.red};
		public static string defaultDifficulty = "UNDEFINEDDIFFICULTY";

		public void SetNode(MapNodeDataComponent node)
		{
			var nodeStatus = MetagameManager.instance.MapManager.GetAllQuestStatuses().FirstOrDefault(status => status.nodeId == node.nodeId);
			
			// The status is read from the current MetagameManager, so this records whichever roll
			// was just made.
			quest = nodeStatus.quest;
			questName = quest.id;
			category = FindMatching(quest.tags, categories, defaultCategorie);
			difficulty = FindMatching(quest.tags, difficulties, defaultDifficulty);
		}

		/// <summary>
		/// The first tag in the quest's own tag order that is a candidate wins. Tags STORE then
		/// COMBAT give STORE; no match gives defaultValue.
		/// </summary>
		public string FindMatching(IEnumerable<string> tags, IEnumerable<string> candidates, string defaultValue)
		{
			string returnValue = defaultValue;
			foreach (var tag in tags)
			{
				if(candidates.Contains(tag))
				{
					returnValue = tag;
					break;
				}
			}
			return returnValue;
		}
	}

	private void Start()
	{
		nodeDetailWindow.gameObject.SetActive(false);
		nodeDetailMultipleWindow.gameObject.SetActive(false);
		var mapQuestAssignerProvider = new MapQuestAssignerProvider();
		this.mapQuestAssigner = mapQuestAssignerProvider.Create(SROptions.Current.DefaultContainer.QuestAssignmentStrategy);
		var questAssignerConfig = (MapQuestAssignerPerNodeList.Config)this.mapQuestAssigner.LoadedConfig;
		if(string.IsNullOrEmpty(adventureId))
		{
			// When no adventure is chosen, the first adventure at level 1 is used.
			adventureId = questAssignerConfig.adventures.FirstOrDefault(ac => ac.level == 1).id;
		}
		var adventureConfig = questAssignerConfig.adventures.FirstOrDefault(config1 => config1.id == adventureId);

		var mapGameObject = (GameObject)Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", adventureConfig.mapPrefab));
		mapGameObject.transform.ResetLocal();
		map = mapGameObject.GetComponent<MapContentData>();
		mapNodesHelper = new MapNodesHelper();
		mapNodesHelper.PrepareNodes(map);
		foreach (var nodeComponent in map.nodes)
		{
			// Intermediate nodes get a list too, so later lookups by node always find one.
			nodeDataMapping[nodeComponent] = new List<NodeDebugInfoData>();
		}
		
		InnerRollQuests(1);
	}
	
	public void InnerRollQuests(int quantity)
	{
		// Destroys panels from the previous call but keeps the prefab itself as the template.
		FindObjectsOfType<AssignerNodeDebugPanel>().Where(panel => panel != panelPrefab).ForEach(panel => Destroy(panel.gameObject));
		foreach (var pair in nodeDataMapping)
		{
			pair.Value.Clear();
		}
		debugPanelMapping.Clear();
		foreach (var nodeComponent in map.nodes)
		{
			if(!nodeComponent.isIntermediate)
			{
				var assignerPanel = Instantiate(panelPrefab, nodeComponent.gameObject.transform);
				assignerPanel.gameObject.SetActive(true);
				assignerPanel.SetNode(nodeComponent);
				assignerPanel.clickAction = NodeSelected;
				debugPanelMapping[nodeComponent] = assignerPanel;
			}
		}
		
		for (int i = 0; i < quantity; i++)
		{
			// Each roll starts from a cleared save with the manager instance reset, so the rolls
			// are assigned independently.
			SaveGameManager.ClearSave();
			MetagameManager.instance = null;
			mapQuestAssigner.AssignQuests(map, adventureId);
			var statuses = MetagameManager.instance.MapManager.GetAllQuestStatuses();
			foreach (var node in map.nodes)
			{
				// A node without a status gets no entry for this roll, so its list can be shorter
				// than quantity.
				var status = statuses.FirstOrDefault(status1 => status1.nodeId == node.nodeId);
				if(status != null)
				{
					var debugInfoData = new NodeDebugInfoData();
					debugInfoData.SetNode(node);
					nodeDataMapping[node].Add(debugInfoData);
				}
			}
		}
		
		foreach (var node in map.nodes)
		{
			if(!node.isIntermediate)
			{
				debugPanelMapping[node].SetNodeInfo(nodeDataMapping[node]);
			}
		}

		// The summary has no node and leaves out rlDefault results.
		nodeSummary.SetNode(null, nodeDataMapping.SelectMany(pair => pair.Value).Where(data => data.questName != "rlDefault").ToList());
	}

	public void NodeSelected(MapNodeDataComponent node)
	{
		var list = nodeDataMapping[node];
		// Exactly one result opens the single view; zero or several results open the multiple
		// view.
		if(list.Count == 1)
		{
			nodeDetailWindow.SetNode(node, list[0]);
			nodeDetailWindow.gameObject.SetActive(true);
			nodeDetailMultipleWindow.gameObject.SetActive(false);
		}
		else
		{
			nodeDetailMultipleWindow.SetNode(node, list);
			nodeDetailWindow.gameObject.SetActive(false);
			nodeDetailMultipleWindow.gameObject.SetActive(true);
		}
	}
}
