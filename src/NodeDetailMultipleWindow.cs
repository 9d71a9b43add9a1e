/*
 * Shows a node's id and how many debug-info entries fall in each category, most frequent category
 * first. Awake clones the first child of categoryItems ten times, which gives eleven rows. SetNode
 * then fills one row per category and hides the rest, so any categories beyond the row count are
 * not shown.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Screens.Rewards;
using Elrizo.Legends.View.Utils;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NodeDetailMultipleWindow : MonoBehaviour
{
    public TextMeshProUGUI nodeName;
    public SpriteListAsset categorySprites;
    public Transform categoryItems;

    public void Awake()
    {
        // The first child is the row template, so categoryItems needs at least one child before
        // Awake runs.
        var sample = categoryItems.GetChild(0);
        sample.gameObject.SetActive(false);
        for (var i = 0; i < 10; i++)
        {
            var copy = Instantiate(sample, categoryItems);
            copy.gameObject.SetActive(false);
        }
    }

    public void SetNode(MapNodeDataComponent node, List<NodeAssignerToolsController.NodeDebugInfoData> nodeInfo)
    {
        if (node != null) nodeName.text = node.nodeId;

        // For example, entries in categories A, B, A, C, A give A=3 first, then B=1 and C=1 in
        // whatever order the stable sort keeps them.
        var groups = nodeInfo.GroupBy(x => x.category).Select(x => new
            {
                Category = x.Key,
                Count = x.Count()
            })
            .OrderByDescending(x => x.Count)
            .ToList();
        for (var i = 0; i < categoryItems.childCount; i++)
        {
            var child = categoryItems.GetChild(i);
            // Rows past the group count are hidden so that rows filled by an earlier call do not
            // stay visible.
            if (i >= groups.Count)
            {
                child.gameObject.SetActive(false);
                continue;
            }

            child.gameObject.SetActive(true);
            var category = groups[i];
            child.GetComponentInChildren<Image>().sprite = categorySprites.GetSpriteByName(category.Category);
            child.GetComponentInChildren<TextMeshProUGUI>().text = category.Count.ToString();
        }
    }
}
