using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The debug panel's list picker: a list of texts and the index of the chosen one, the first
/// until another is chosen and -1 while there are no options, so callers can read
/// options[value]. New options keep the choice, moved onto the last entry when the list is
/// shorter. Choosing an entry calls onSelectItem with its index.
/// </summary>
public class DebugPanelDropdown : MonoBehaviour
{
    private List<string> optionList = new List<string>();

    public int value = -1;
    public Action<int> onSelectItem;

    public List<string> options
    {
        get { return optionList; }
        set
        {
            optionList = value ?? new List<string>();
            this.value = Math.Min(Math.Max(this.value, 0), optionList.Count - 1);
        }
    }

    /// <summary>
    /// Chooses the entry at index; an index outside the options is ignored.
    /// </summary>
    public void SelectItem(int index)
    {
        if (index < 0 || index >= optionList.Count)
        {
            return;
        }
        value = index;
        onSelectItem?.Invoke(index);
    }
}
