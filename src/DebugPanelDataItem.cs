using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// An item of a DebugPanelItemContainer: a title and the item's own control.
/// </summary>
public class DebugPanelDataItem : MonoBehaviour
{
    public Text title;
    public LayoutElement layoutElement;
}

public class DebugPanelDataItemButton : DebugPanelDataItem
{
    public Button button;
    public Text buttonText;

    public void SetEnabled(bool value)
    {
        button.interactable = value;
    }
}

public class DebugPanelDataItemDropdown : DebugPanelDataItem
{
    public DebugPanelDropdown dropdown;
}

public class DebugPanelDataItemLabel : DebugPanelDataItem
{
    public Text text;
}

public class DebugPanelDataItemLabelTMP : DebugPanelDataItem
{
    public TextMeshProUGUI text;
}

/// <summary>
/// A label for long texts, shown in a scroll view.
/// </summary>
public class DebugPanelDataItemScrollableLabelTMP : DebugPanelDataItem
{
    public TextMeshProUGUI text;
}

public class DebugPanelDataItemSlider : DebugPanelDataItem
{
    public Slider slider;
}

/// <summary>
/// A text field.
/// </summary>
public class DebugPanelDataItemString : DebugPanelDataItem
{
    public InputField text;
}
