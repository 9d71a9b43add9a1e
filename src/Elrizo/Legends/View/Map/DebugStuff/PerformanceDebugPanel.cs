/*
 * Adds a "PERF" tab whose "Frame Skips" view lists the PerformanceWatcher singleton's profiles in
 * a dropdown. Its button tells the watcher to monitor the selected profile.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Map.DebugStuff
{
    public class PerformanceDebugPanel : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            var panel = DebugPanelController.GetDebugPanel();
            // With no debug panel present, no tab is added.
            if (panel == null) return;
            var freezeDebugTab = panel.AddTab("PERF", false);
            freezeDebugTab.AddToggableCustomView("Frame\nSkips", () => {
                var container = DebugPanelHelper.Container();
                var dropDown = DebugPanelHelper.Dropdown();
                container.AddItem(dropDown);
                var profiles = Legends.Utils.MonoSingleton<Performance.PerformanceWatcher>.Instance.Profiles;
                dropDown.dropdown.options = profiles;
                var reloadButton = DebugPanelHelper.Button(null);
                reloadButton.title.text = "";
                container.AddItem(reloadButton);
                reloadButton.button.onClick.AddListener(() => {
                    // The button indexes the same profiles list that filled the dropdown, so the
                    // dropdown index maps directly to a profile name.
                    string profile = profiles[dropDown.dropdown.value];
                    Legends.Utils.MonoSingleton<Performance.PerformanceWatcher>.Instance.Monitor(profile);
                });
                return container.gameObject;
            });
        }
    }
}
