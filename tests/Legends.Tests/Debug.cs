using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Legends.Services.UserReports;
using Elrizo.Legends.View.Map.DebugStuff;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Legends.Tests
{
    // The debug panel is kept across scenes, and the scenes and the metagame are process-wide.
    [Collection("Engine resources")]
    public class DebugPanels
    {
        // A scene whose guild debug script adds the GUILD tab when it starts, loaded twice, as a scene
        // change back to it does. The tab then holds the ITEMS button of the scene that runs, once,
        // and its item picker adds the first item without one being picked.
        [Fact]
        public void DebugTabButtonDoesItsActionOnceAfterASceneChange()
        {
            const string scene = "DebugGuildScene";
            UnityEngine.Engine.Scenes.Add(new KeyValuePair<string, Action>(scene, () => new GameObject("Guild").AddComponent<GuildDebugPanel>()));
            Metagame.Run(metagame =>
            {
                try
                {
                    SceneManager.LoadScene(scene);
                    UnityEngine.Engine.RunFrames(2);
                    SceneManager.LoadScene(scene);
                    UnityEngine.Engine.RunFrames(2);

                    var panel = DebugPanelController.GetDebugPanel();
                    panel.ToggleVisibility();
                    var tab = panel.AddTab("GUILD");
                    var items = Assert.Single(tab.genericPanel.GetComponentsInChildren<DebugPanelButton>(), button => button.Text.text == "ITEMS");
                    items.Button.onClick.Invoke();
                    tab.GetComponentsInChildren<DebugPanelDataItemButton>().Single(button => button.buttonText.text == "+").button.onClick.Invoke();

                    var held = Assert.Single(metagame.InventoryManager.Inventory);
                    Assert.Equal("potion", held.itemDefinition.id);
                    Assert.Equal(1, held.quantity);
                }
                finally
                {
                    UnityEngine.Object.DestroyImmediate(GameObject.Find("Guild"));
                    UnityEngine.Object.DestroyImmediate(DebugPanelController.GetDebugPanel().gameObject);
                    UnityEngine.Engine.Scenes.RemoveAll(entry => entry.Key == scene);
                }
            });
        }

        // The report that a player sends from the debugger's options (ReportIssueNative) during a
        // forest run: the report the game writes holds the shipped version and the run's adventure.
        [Fact]
        public void UserReportHoldsTheVersionAndTheCurrentAdventure()
        {
            var reports = Path.Combine(Application.temporaryCachePath, "Reports");
            var before = Directory.Exists(reports) ? Directory.GetFileSystemEntries(reports) : new string[0];
            Metagame.Run(metagame =>
            {
                try
                {
                    metagame.Player.AdventureManager.CreateNewAdventure("forest");
                    SROptions.Current.ReportIssueNative();
                    UnityEngine.Engine.RunFrames(3);

                    var report = JsonUtility.FromJson<UserReportGenerator.UserReport>(
                        File.ReadAllText(Path.Combine(Directory.GetDirectories(reports).Except(before).Single(), "report.json")));
                    Assert.Equal("1.0.0 (1)", report.mainData.version);
                    Assert.Equal("forest", report.gameData.adventure);
                }
                finally
                {
                    foreach (var entry in Directory.GetFileSystemEntries(reports).Except(before))
                    {
                        if (Directory.Exists(entry))
                            Directory.Delete(entry, true);
                        else
                            File.Delete(entry);
                    }
                    UnityEngine.Object.DestroyImmediate(DebugPanelController.GetDebugPanel().gameObject);
                }
            });
        }
    }
}
