using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The button grid of a debug panel tab.
/// </summary>
public class DebugPanelGenericPanel : MonoBehaviour
{
    private readonly List<DebugPanelButton> buttons = new List<DebugPanelButton>();

    /// <summary>
    /// A button with that caption that calls onClick with itself; onUpdate, when given, is
    /// called with it every frame, e.g. to refresh its caption or enable it.
    /// </summary>
    public DebugPanelButton AddButton(string text, Action<DebugPanelButton> onClick, Action<DebugPanelButton> onUpdate = null)
    {
        DebugPanelButton button = DebugPanelHelper.Child<DebugPanelButton>(transform, text);
        button.Init(text, onClick, onUpdate);
        buttons.Add(button);
        return button;
    }
}
