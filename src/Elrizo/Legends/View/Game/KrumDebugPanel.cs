/*
 * Registers a "KRUM" tab of cheat controls on the debug panel when one exists, and does nothing
 * otherwise. Most buttons find the object registered under the cinematic id "Krum" at click time,
 * then either change unit stats directly or make Krum's unit run a named skill against chosen
 * targets. The one exception finds Krum once, when the tab is built. Targets are chosen by unit
 * states such as "krumTarget" and "krumTeleport". A toggleable "AUDIENCE" view lets a tester pick
 * and play an audience cinematic.
 */
using System;
using System.Linq;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Content.Extras.KrumAudience;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Game
{
    /// <summary>
    /// Debug-only MonoBehaviour; its Start builds the whole tab.
    /// </summary>
    public class KrumDebugPanel : MonoBehaviour
    {
        private void Start()
        {
            DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
            // Without a debug panel no tab or button is created.
            if (debugPanel == null)
            {
                return;
            }

            DebugPanelTab tab = debugPanel.AddTab("KRUM");

            tab.genericPanel.AddButton("KILL\nTELE", (button) =>
            {
                UnitViewComponent krumView = CinematicIdsManagerComponent.Instance.Find("Krum").GetComponent<UnitViewComponent>();
                // Every unit in the "krumTarget" state is killed, with Krum's unit passed as the
                // one responsible.
                foreach (Model.Game.Units.Unit unit in Stage.instance.units.Where(unit => unit.states.IsOn("krumTarget")))
                {
                    unit.SetDeadState(krumView.GetUnit(), "CHEAT", false, false);
                }
                // Clears Krum's "lightningToTrigger" stat after the kills.
                krumView.GetUnit().stats.SetStatValue("lightningToTrigger", 0);
            });

            tab.genericPanel.AddButton("MARK", (button) =>
            {
                UnitViewComponent krumView = CinematicIdsManagerComponent.Instance.Find("Krum").GetComponent<UnitViewComponent>();
                
                Model.Game.Units.Unit unit = krumView.GetUnit(); ;
                var action = "krum_select_lightning_ability";
                // The skill is aimed at Krum's own unit, not at any marked unit.
                var args = new Model.Game.Units.Activities.ActivityOptionsAttack {units = new System.Collections.Generic.List<Model.Game.Units.Unit>() { krumView.GetUnit() }};

                unit.UseSkill(action, args);
                
            });
            
            tab.genericPanel.AddButton("EXPLODE", (button) =>
            {
                UnitViewComponent krumView = CinematicIdsManagerComponent.Instance.Find("Krum").GetComponent<UnitViewComponent>();
                // Only the first unit in the "krumTarget" state is used, so with several marked
                // units one click affects one of them.
                Model.Game.Units.Unit targetUnit = Stage.instance.units.Where(unit => unit.states.IsOn("krumTarget")).FirstOrDefault();
                // With no marked unit the click does nothing.
                if (targetUnit != null)
                {
                    Model.Game.Units.Unit unit = krumView.GetUnit();;
                    var action = "krum_trigger_lightning_ability";
                    var args = new Model.Game.Units.Activities.ActivityOptionsAttack {units = new System.Collections.Generic.List<Model.Game.Units.Unit>() { targetUnit }};
                    unit.UseSkill(action, args);
                }
            });
            
            tab.genericPanel.AddButton("TELEPORT", (button) =>
            {
                GameObject krum = CinematicIdsManagerComponent.Instance.Find("Krum");
                UnitViewComponent krumView = krum.GetComponent<UnitViewComponent>();
                // Candidates must be in the "krumTeleport" state and stand on a different hex than
                // Krum, so Krum is never sent to his current cell.
                Model.Game.Units.Unit targetUnit = Stage.instance.units
                    .Where(unit => unit.states.IsOn("krumTeleport") && unit.HexGridItem != krumView.GetUnit().HexGridItem)
                    .Random();
                // The skill is used only when a target was found.
                if (targetUnit != null)
                {
                    Model.Game.Units.Unit unit = krumView.GetUnit(); ;
                    var action = "krum_teleport";
                    var args = new Model.Game.Units.Activities.ActivityOptionsAttack {units = new System.Collections.Generic.List<Model.Game.Units.Unit>() { targetUnit }};
                    unit.UseSkill(action, args);
                }
            });

            {
                // The braces keep krum and krumView out of Start's own scope; otherwise they would
                // clash with the krumView locals declared inside the earlier button lambdas.
                // Unlike the other buttons, this Krum lookup happens once, when the tab is built,
                // and the callbacks reuse it.
                GameObject krum = CinematicIdsManagerComponent.Instance.Find("Krum");
                UnitViewComponent krumView = krum.GetComponent<UnitViewComponent>();
                tab.genericPanel.AddButton(
                    "DOWN ITERATION +1",
                    (button) =>
                    {
                        float downIteration = krumView.GetUnit().stats.GetStatValue("downIteration");
                        // Holding Left Shift while clicking turns the increment into a decrement;
                        // for example, with Shift held, 3 becomes 2.
                        krumView.GetUnit().stats.SetStatValue("downIteration", Input.GetKey(KeyCode.LeftShift) ? downIteration - 1 : downIteration + 1);
                    },
                    (button) =>
                    {
                        // This second callback refreshes the label from the stat, so a value of 2
                        // shows as "DOWN ITERATION +1 (2)".
                        float downIteration = krumView.GetUnit().stats.GetStatValue("downIteration");
                        button.Text.text = $"DOWN ITERATION +1 ({downIteration})";
                    });
            }
            // The builder runs when the custom view is needed and returns the root GameObject of a
            // container holding a dropdown and a Play button.
            tab.AddToggableCustomView("AUDIENCE",
                () =>
                {
                    DebugPanelItemContainer container = DebugPanelHelper.Container();
                    container.title.text = "Audience Cinematic";

                    var dropdown = DebugPanelHelper.Dropdown();
                    container.AddItem(dropdown);
                    
                    var audienceControllerComponent = UnityEngine.Object.FindObjectOfType<KrumAudienceController>();
                    // The same list fills the dropdown, so dropdown index i always maps to
                    // options[i], the id of the i-th quick-edit item.
                    var options =
                        audienceControllerComponent.quickEditItems.Select(item => item.id)
                            .ToList();
                    dropdown.dropdown.options = options;
                    dropdown.title.text = "Cinematic";
                    var play = DebugPanelHelper.Button();
                    play.title.text = "Play";
                    container.AddItem(play);
                    play.button.onClick.AddListener(() =>
                    {
                        // Unity's SendMessage invokes a method named "PlayAudience" on the
                        // controller's GameObject, passing the id selected at click time.
                        audienceControllerComponent.SendMessage("PlayAudience", options[dropdown.dropdown.value]);
                    });
                    return container.gameObject;
                });
        }
    }
}
