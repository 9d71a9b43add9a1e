using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tab of the debug panel: a grid of buttons (genericPanel) and below it custom views,
/// either always shown or each behind a button that shows and hides it. A toggable view is made
/// the first time it is shown.
/// </summary>
public class DebugPanelTab : MonoBehaviour
{
    public DebugPanelController panel;
    public DebugPanelGenericPanel genericPanel;
    public bool open;

    private Transform views;
    private readonly Dictionary<string, GameObject> customViews = new Dictionary<string, GameObject>();

    public void Init(DebugPanelController owner, string title, bool isOpen)
    {
        panel = owner;
        name = title;
        open = isOpen;
        genericPanel = DebugPanelHelper.Child<DebugPanelGenericPanel>(transform, "Buttons");
        views = new GameObject("Views").transform;
        views.SetParent(transform, false);
    }

    /// <summary>
    /// Adds the view under that id, replacing an earlier one with the same id.
    /// </summary>
    public void AddCustomView(string id, GameObject view)
    {
        GameObject old;
        if (customViews.TryGetValue(id, out old) && old != null && old != view)
        {
            Destroy(old);
        }
        view.transform.SetParent(views, false);
        customViews[id] = view;
    }

    /// <summary>
    /// Adds a button named title that shows and hides the view that viewProvider makes.
    /// </summary>
    public void AddToggableCustomView(string title, Func<GameObject> viewProvider)
    {
        AddToggableCustomView(title, title, viewProvider);
    }

    /// <summary>
    /// As above, with the view kept under id as AddCustomView does.
    /// </summary>
    public void AddToggableCustomView(string title, string id, Func<GameObject> viewProvider)
    {
        GameObject view = null;
        genericPanel.AddButton(title, button =>
        {
            if (view == null)
            {
                view = viewProvider();
                AddCustomView(id, view);
                view.SetActive(true);
            }
            else
            {
                view.SetActive(!view.activeSelf);
            }
        });
    }
}
