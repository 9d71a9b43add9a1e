/*
 * Builds the items of debug panel custom views on new, unparented game objects; the caller then
 * parents them with DebugPanelItemContainer.AddItem. Each item factory goes through Item, which
 * adds the item component, a "Title" text child and a LayoutElement. Each factory then adds its
 * control on a named child made by Child.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Makes the items of debug panel custom views, each on a new game object ready to be added to
/// a container.
/// </summary>
public static class DebugPanelHelper
{
    public static DebugPanelItemContainer Container()
    {
        var container = new GameObject("Container").AddComponent<DebugPanelItemContainer>();
        container.title = Child<Text>(container.transform, "Title");
        return container;
    }

    /// <summary>
    /// A button whose caption is text (empty for null).
    /// </summary>
    public static DebugPanelDataItemButton Button(string text = null)
    {
        var item = Item<DebugPanelDataItemButton>("Button");
        item.button = Child<Button>(item.transform, "Button");
        // The caption is a child of the button's object, not of the item's, so it sits on the
        // button.
        item.buttonText = Child<Text>(item.button.transform, "Text");
        // A null caption becomes an empty string, so the Text never holds null.
        item.buttonText.text = text ?? "";
        return item;
    }

    public static DebugPanelDataItemDropdown Dropdown()
    {
        var item = Item<DebugPanelDataItemDropdown>("Dropdown");
        // The new dropdown has no options and value -1 until its options are set.
        item.dropdown = Child<DebugPanelDropdown>(item.transform, "Dropdown");
        return item;
    }

    public static DebugPanelDataItemLabel Label()
    {
        var item = Item<DebugPanelDataItemLabel>("Label");
        item.text = Child<Text>(item.transform, "Text");
        return item;
    }

    public static DebugPanelDataItemLabelTMP LabelTMP()
    {
        var item = Item<DebugPanelDataItemLabelTMP>("LabelTMP");
        item.text = Child<TextMeshProUGUI>(item.transform, "Text");
        return item;
    }

    public static DebugPanelDataItemScrollableLabelTMP ScrollableLabelTMP()
    {
        var item = Item<DebugPanelDataItemScrollableLabelTMP>("ScrollableLabelTMP");
        item.text = Child<TextMeshProUGUI>(item.transform, "Text");
        return item;
    }

    public static DebugPanelDataItemSlider Slider()
    {
        var item = Item<DebugPanelDataItemSlider>("Slider");
        item.slider = Child<Slider>(item.transform, "Slider");
        return item;
    }

    public static DebugPanelDataItemString String()
    {
        var item = Item<DebugPanelDataItemString>("String");
        // The field's child is named "Input", unlike the "Text" children of the labels.
        item.text = Child<InputField>(item.transform, "Input");
        return item;
    }

    private static T Item<T>(string name) where T : DebugPanelDataItem
    {
        var item = new GameObject(name).AddComponent<T>();
        item.title = Child<Text>(item.transform, "Title");
        // The LayoutElement keeps its defaults; callers can set its sizes to size the item.
        item.layoutElement = item.gameObject.AddComponent<LayoutElement>();
        return item;
    }

    /// <summary>
    /// A new child object of parent carrying a new component of type T.
    /// </summary>
    public static T Child<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name);
        // With worldPositionStays false the child keeps its local position, rotation and scale as
        // made, rather than being adjusted to keep its world pose.
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
