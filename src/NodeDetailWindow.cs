/*
 * Shows one node's id and the quest name from its debug info in two text fields.
 */
using Elrizo.Legends.View.Map;
using TMPro;
using UnityEngine;

public class NodeDetailWindow : MonoBehaviour
{
	public TextMeshProUGUI nodeName;
	public TextMeshProUGUI nodeQuest;
	
	public void SetNode(MapNodeDataComponent node, NodeAssignerToolsController.NodeDebugInfoData nodeInfo)
	{
		nodeName.text = node.nodeId;
		nodeQuest.text = nodeInfo.questName;
	}
}
