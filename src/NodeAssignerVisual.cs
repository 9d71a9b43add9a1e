/*
 * Node marker that takes its sprite and color from the config entry for the node's type. It
 * forwards hover changes, with its node id, to HoverAction.
 */
using System;
using Elrizo.Legends.Model.Metagame.Map.Assigners;
using UnityEngine;
using UnityEngine.UI;

public class NodeAssignerVisual:MonoBehaviour
{
	public Image typeImage;
	public NodeVisualDescriptionAsset config;
	public string nodeId;
	public Action<string, bool> HoverAction;

	public void SetNodeData(RoadAssignerHelperDataTool.NodeData nodeData)
	{
		this.nodeId = nodeData.nodeId;
		// A type with no config entry makes Get return null.
		var data = this.config.Get(nodeData.type);
		this.typeImage.sprite = data.image;
		this.typeImage.color = data.color;
	}

	public void Hover(bool hovering)
	{
		Debug.LogFormat("Hover: {0} - {1}", this.nodeId, hovering);
		HoverAction(this.nodeId, hovering);
	}
}
