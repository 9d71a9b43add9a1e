/*
 * Init must run before SetEnabled or the first frame: it adds the Button component and a new
 * "Text" child with the caption, and passes this button to the click and per-frame callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of a debug panel tab's grid, with its caption.
/// </summary>
public class DebugPanelButton : MonoBehaviour
{
    public Button Button;
    public Text Text;

    private Action<DebugPanelButton> onUpdate;

    public void Init(string text, Action<DebugPanelButton> onClick, Action<DebugPanelButton> onUpdateAction)
    {
        Button = gameObject.AddComponent<Button>();
        Text = DebugPanelHelper.Child<Text>(transform, "Text");
        Text.text = text;
        onUpdate = onUpdateAction;
        if (onClick != null)
        {
            // Handing the button itself to onClick lets one handler serve several buttons.
            Button.onClick.AddListener(() => onClick(this));
        }
    }

    public void SetEnabled(bool value)
    {
        Button.interactable = value;
    }

    private void Update()
    {
        onUpdate?.Invoke(this);
    }
}
