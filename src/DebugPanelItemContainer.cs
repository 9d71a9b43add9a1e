using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A titled row of data items (labels, dropdowns, buttons, ...), used as a custom view of a
/// debug panel tab. updateAction, when set, runs every frame to refresh the items.
/// </summary>
public class DebugPanelItemContainer : MonoBehaviour
{
    public Text title;
    public Action<DebugPanelItemContainer> updateAction;

    private readonly List<DebugPanelDataItem> items = new List<DebugPanelDataItem>();

    public void AddItem(DebugPanelDataItem item)
    {
        item.transform.SetParent(transform, false);
        items.Add(item);
    }

    private void Update()
    {
        updateAction?.Invoke(this);
    }
}
