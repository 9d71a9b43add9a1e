/*
 * Edit-mode tool that loads an adventure's map, runs road-based node type assignment and then
 * quest assignment, logs both results and puts a visual on every node. Regenerate sets the
 * assigner and the adventure on the shared GameManager and builds a fresh map. AssignType creates
 * the dataTool and logger that AssignQuests and UpdateVisuals later read, so quests need a type
 * pass first; ReRunQuests runs one when dataTool is still null. Hovering a visual shows a tooltip
 * with the node's quest and tags.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.AssetBundles;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Map.Assigners;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.Utils;
using UnityEngine;

[ExecuteInEditMode]
public class NewNodeAssignerToolsController:MonoBehaviour
{
	private MapNodesHelper mapNodesHelper;
	public MapContentData map;
	private MapQuestAssigner mapQuestAssigner;
	private MapQuestAssignerPerNodeList.Config questAssignerConfig;
	private MapQuestAssignerPerNodeList.AdventureConfig adventureConfig;
	public string assigner;
	public string adventureId;
	private RoadAssignerHelperDataTool dataTool;
	private RoadAssignerLogger logger;
	public NodeAssignerVisual visualPrefab;
	public Scenes.TestScenes.NewNodeAssignerTools.NodeTooltip nodeTooltip;
	/// <summary>
	/// Keyed by node id and rebuilt whole on each UpdateVisuals.
	/// </summary>
	public Dictionary<string, NodeAssignerVisual> visuals = new Dictionary<string, NodeAssignerVisual>();

	private void Start()
	{
		nodeTooltip.Hide();
		this.Regenerate();
	}

	private void Regenerate()
	{
		if(map != null)
		{
			// Drops the previous map instance so that a rerun starts from a fresh one.
			Destroy(map.gameObject);
		}
		var assignerType = assigner;
		if(!string.IsNullOrEmpty(assignerType))
		{
			// An empty assigner name keeps whatever assigner the GameManager already has.
			MetagameManager.instance.GameManager.Assigner = assignerType;
		}
		mapQuestAssigner = MetagameManager.instance.GameManager.LoadedQuestAssigner;
		questAssignerConfig = MetagameManager.instance.GameManager.LoadedAssignerConfig;
		MetagameManager.instance.GameManager.CurrentAdventure = adventureId;
		// The adventure is set before LoadedAdventureConfig is read. Its mapPrefab names the map
		// that is loaded from the scenario bundle.
		adventureConfig = MetagameManager.instance.GameManager.LoadedAdventureConfig;
		var mapGameObject = (GameObject)Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", adventureConfig.mapPrefab));
		mapGameObject.transform.ResetLocal();
		map = mapGameObject.GetComponent<MapContentData>();
		mapNodesHelper = new MapNodesHelper();
		mapNodesHelper.PrepareNodes(map);
	}

	public void AssignType()
	{
		dataTool = new RoadAssignerHelperDataTool();
		logger = new RoadAssignerLogger();
		var assignQuestHelper = new RoadAssignerHelper();
		assignQuestHelper.dataTool = dataTool;
		assignQuestHelper.logger = logger;
		// A new dataTool and logger are made on each run, so no types or log entries carry over
		// from earlier runs.
		assignQuestHelper.Assign(adventureConfig.newMapGenerationConfig);
		var stringBuilder = new System.Text.StringBuilder();
		foreach (var datum in logger.plainData)
		{
			stringBuilder.AppendFormat(
				"Road: {0} - node: {1} - type: {2} - rule: {3}\n",
				datum.road.roadId,
				datum.node,
				datum.type,
				datum.rule != null ? datum.rule.key.ToStringArray("|") : "EXISTING");
		}
		stringBuilder.AppendLine();
		stringBuilder.AppendFormat("SUMMARY");
		// Counts the assigned nodes per type. For example, three COMBAT nodes give a "COMBAT - 3"
		// entry.
		dataTool.nodesAssigned.Values.GroupBy(data => data.type).ForEach(datas => {
			stringBuilder.AppendFormat("\t{0} - {1}", datas.Key, datas.Count());
		});
		Debug.LogFormat("GENERATION\n{0}", stringBuilder.ToString());
		UpdateVisuals();
	}

	public void AssignQuests()
	{
		// Only quest assignments are cleared. The node types from AssignType stay, so quests can
		// be rerolled on the same layout.
		dataTool.ResetOnlyQuests();
		logger.ResetQuestAssignment();
		var assignQuestHelper = new RoadQuestAssigner();
		assignQuestHelper.dataTool = dataTool;
		assignQuestHelper.logger = logger;
		assignQuestHelper.map = map;
		assignQuestHelper.Assign(adventureConfig);

		var stringBuilder = new System.Text.StringBuilder();
		foreach (var datum in logger.questAssignedData)
		{
			stringBuilder.AppendFormat("Node: {0} - Quest: {1}\n", datum.nodeId, datum.questId);
		}
		stringBuilder.AppendLine();
		Debug.LogFormat("QUESTS\n{0}", stringBuilder.ToString());
		UpdateVisuals();

		var builder = new System.Text.StringBuilder();
		builder.AppendLine("LIMITS");
		// The first listing pairs each limit with its current value, or 0 when unused. The second
		// pairs each current value with its limit, or 999 when the key has no limit.
		PrintLimitsInfo(builder, dataTool.limits, dataTool.currentLimitValues, 0);
		builder.AppendLine();
		builder.AppendLine("CURRENTS");
		PrintLimitsInfo(builder, dataTool.currentLimitValues, dataTool.limits, 999);
		builder.AppendLine();
		Debug.Log("LIMIT INFO\n" + builder.ToString());
	}

	public void PrintLimitsInfo(System.Text.StringBuilder builder, Dictionary<string, int> dict1,
		Dictionary<string, int> dict2, int defaultValue)
	{
		// Rows are sorted by id. For example, limit X of 3 with a current value of 2 prints "X - 3
		// (2)".
		foreach (var data in dict1.Select(pair => new
		{
			id = pair.Key,
			value = pair.Value,
			other = dict2.GetValueOrDefault(pair.Key, defaultValue)
		}).OrderBy(arg => arg.id))
		{
			builder.AppendLine(string.Format("{0} - {1} ({2})", data.id, data.value, data.other));
		}
	}
	
	public void ReRunType()
	{
		this.Regenerate();
		AssignType();
	}

	public void ReRunQuests()
	{
		if(dataTool == null)
		{
			ReRunType();
		}
		AssignQuests();
	}

	public void UpdateVisuals()
	{
		visuals.Values.ForEach(vis => Destroy(vis.gameObject));
		visuals.Clear();
		foreach (var nodeComponent in this.map.nodes)
		{
			RoadAssignerHelperDataTool.NodeData data = dataTool.GetData(nodeComponent.nodeId);
			if(data == null)
			{
				// Nodes the type pass left without data get a placeholder type: DEFAULT or
				// DEFAULT_NOINT for the two default quests, and CUSTOM otherwise.
				var type = "CUSTOM";
				var questId = dataTool.questAssigned.GetValueOrDefault(nodeComponent.nodeId);
				if(questId != null)
				{
					switch (questId)
					{
						case "rlDefault":
							type = "DEFAULT";
							break;
						case "rlDefaultNoInterrupt":
							type = "DEFAULT_NOINT";
							break;
					}
				}
				data = new RoadAssignerHelperDataTool.NodeData
				{
					nodeId = nodeComponent.nodeId,
					type = type
				};
			}
			// The visual is parented to the node, so it sits on that node.
			var nodeVisual = Instantiate(visualPrefab, nodeComponent.transform);
			nodeVisual.gameObject.SetActive(true);
			nodeVisual.SetNodeData(data);
			nodeVisual.HoverAction = HoverVisualAction; 
			visuals[nodeComponent.nodeId] = nodeVisual;
		}
	}

	private void HoverVisualAction(string nodeId, bool hovering)
	{
		if(!hovering)
		{
			nodeTooltip.Hide();
			return;
		}
		var noQuest = "UNASSIGNED";
		// A node with no quest shows UNASSIGNED as both its quest and its tags.
		var questId = dataTool.questAssigned.GetValueOrDefault(nodeId, noQuest);

		var mapNodeDataComponent = map.nodes.FirstOrDefault(component => component.nodeId == nodeId);
		nodeTooltip.transform.position = mapNodeDataComponent.transform.position;
		nodeTooltip.nodeId.text = nodeId;
		nodeTooltip.questId.text = questId;
		if(questId != noQuest)
		{
			nodeTooltip.tags.text = MetagameManager.instance.MapManager.GetMapQuestDefinition(questId).tags.ToStringArray("|");
		}
		else
		{
			nodeTooltip.tags.text = noQuest;
		}
		nodeTooltip.Show();
	}
}
