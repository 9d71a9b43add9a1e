/*
 * Debug badge for one map node: it shows one category icon for each recorded result on that node
 * and sets difficulty bars to each difficulty's share of those results. A click passes the stored
 * node to clickAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssignerNodeDebugPanel:MonoBehaviour
{
	public Image categoryImagePrefab;
	public Elrizo.Legends.View.Utils.SpriteListAsset categoryAsset;
	public Image[] difficultyImages;
	public Elrizo.Legends.View.Map.MapNodeDataComponent node;
	public Action<Elrizo.Legends.View.Map.MapNodeDataComponent> clickAction;
	public void SetNode(Elrizo.Legends.View.Map.MapNodeDataComponent node)
	{
		this.node = node;
	}

	public void SetNodeInfo(List<NodeAssignerToolsController.NodeDebugInfoData> nodeInfos)
	{
		var count = nodeInfos.Count;
		var difficultyCounter = new int[NodeAssignerToolsController.NodeDebugInfoData.difficulties.Length];
		foreach (var info in nodeInfos)
		{
			var sprite = categoryAsset.GetSpriteByName(info.category);
			var image = Elrizo.Legends.Utils.Util.InstantiateInnerPrefab<Image>(this.categoryImagePrefab);
			image.sprite = sprite;
			// A single result is drawn fully opaque, while several results each get alpha 0.2.
			image.color = Color.white.WithA(count == 1 ? 1:0.2f);
			var difficultyIndex = Array.IndexOf(NodeAssignerToolsController.NodeDebugInfoData.difficulties, info.difficulty);
			difficultyCounter[difficultyIndex]++;
		}
		for (int i = 0; i < this.difficultyImages.Length; i++)
		{
			// Bar i shows the fraction of results whose difficulty sits at index i of
			// difficulties. For example, with 4 results of which one is HARD, the HARD bar fills
			// to 0.25.
			this.difficultyImages[i].fillAmount = (float)difficultyCounter[i] / count;
		}
	}

	public void OnClick()
	{
		clickAction.Invoke(node);
	}
	
}
