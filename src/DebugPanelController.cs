using System.Collections.Generic;
using Elrizo.Legends.SRDebuggerOptions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The developer panel: a button that opens it and, inside, one tab per debug script, each with
/// a grid of buttons and custom views. There is one panel for the whole run, made on first use
/// and kept across scenes; scripts add their tabs when their scene starts, and when a scene goes
/// its tabs go with it and MAIN starts again without its buttons. The panel also hosts coroutines
/// that must outlive a scene. Its button shows only in builds with the debug panel enabled; the
/// panel starts closed.
/// </summary>
public class DebugPanelController : MonoBehaviour
{
    private static DebugPanelController panel;

    /// <summary>
    /// The first tab, "MAIN", always there.
    /// </summary>
    public DebugPanelTab defaultTab;

    private readonly List<DebugPanelTab> tabs = new List<DebugPanelTab>();
    private GameObject content;
    private Button openButton;

    public static DebugPanelController GetDebugPanel()
    {
        if (panel == null)
        {
            var go = new GameObject("DebugPanel");
            DontDestroyOnLoad(go);
            panel = go.AddComponent<DebugPanelController>();
            panel.Build();
        }
        return panel;
    }

    private void Build()
    {
        openButton = DebugPanelHelper.Child<Button>(transform, "OpenButton");
        openButton.onClick.AddListener(ToggleVisibility);
        openButton.gameObject.SetActive(CheatDebugController.DEBUG_PANEL_ENABLED);

        content = new GameObject("Content");
        content.transform.SetParent(transform, false);
        content.SetActive(false);

        defaultTab = AddTab("MAIN");
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        // The debugger's build and game rows (read by the user reports) and the default option
        // container's options.
        SRDebuggerInfoAdder.Setup();
        if (!SROptions.Current.DefaultContainer.registeredInSROptions)
        {
            SRDebug.Instance.AddOptionContainer(SROptions.Current.DefaultContainer);
            SROptions.Current.DefaultContainer.registeredInSROptions = true;
        }
    }

    private void OnSceneUnloaded(Scene scene)
    {
        foreach (DebugPanelTab tab in tabs)
        {
            Destroy(tab.gameObject);
        }
        tabs.Clear();
        defaultTab = AddTab("MAIN");
    }

    /// <summary>
    /// The tab of that name; it is made when there is none yet. An open tab shows its content
    /// when the panel opens, a closed one only its title until it is selected.
    /// </summary>
    public DebugPanelTab AddTab(string name, bool open = true)
    {
        DebugPanelTab tab = tabs.Find(t => t.name == name);
        if (tab == null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(content.transform, false);
            tab = go.AddComponent<DebugPanelTab>();
            tab.Init(this, name, open);
            tabs.Add(tab);
        }
        return tab;
    }

    public void RemoveTab(string name)
    {
        DebugPanelTab tab = tabs.Find(t => t.name == name);
        if (tab != null && tab != defaultTab)
        {
            tabs.Remove(tab);
            Destroy(tab.gameObject);
        }
    }

    public void EnableTab(DebugPanelTab tab)
    {
        tab.gameObject.SetActive(true);
    }

    public void DisableTab(DebugPanelTab tab)
    {
        tab.gameObject.SetActive(false);
    }

    public void ToggleVisibility()
    {
        content.SetActive(!content.activeSelf);
    }

    public void Hide()
    {
        content.SetActive(false);
    }

    /// <summary>
    /// Hides the button that opens the panel, for clean screenshots; it comes back with the
    /// next panel of the run.
    /// </summary>
    public void MakeButtonInvisible()
    {
        openButton.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (panel == this)
        {
            panel = null;
        }
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }
}
