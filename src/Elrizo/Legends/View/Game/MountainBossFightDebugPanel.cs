/*
 * Registers an "MBF" debug tab for the mountain boss fight, and does nothing when no debug panel
 * exists. Buttons kill every crystal unit, make the HarbingerBoss unit summon crystals or
 * teleport, or make the UlgukHaiBoss unit launch snow at a random hero who is not adjacent. Boss
 * units are looked up through their cinematic ids each time a button is clicked. Four more buttons
 * each trigger a named cinematic through FightDebugPanel.
 */
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Units;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Game
{
    public class MountainBossFightDebugPanel : MonoBehaviour
    {
        private void Start()
        {
            DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
            if (debugPanel == null)
            {
                return;
            }

            DebugPanelTab tab = debugPanel.AddTab("MBF");

            tab.genericPanel.AddButton("KILL\nCrystals", (button) =>
            {
                // Every unit in the "mbfCrystal" state is killed, with no unit passed as the one
                // responsible.
                foreach (Unit unit in Stage.instance.units.Where(unit => unit.states.IsOn("mbfCrystal")))
                {
                    unit.SetDeadState(null, "CHEAT", false, false);
                }
            });

            tab.genericPanel.AddButton("Spawn\nCrystals", (button) =>
            {
                // Regenerates the influence map before the boss uses its skill.
                InfluenceMapManager.Instance.Regenerate();

                UnitViewComponent view = CinematicIdsManagerComponent.Instance.Find("HarbingerBoss").GetComponent<UnitViewComponent>();

                var unit = view.GetUnit();
                var action = "mbf_harbinger_summon_crystals";
                // The summon skill is aimed at the Harbinger's own unit.
                var args = new ActivityOptionsAttack { units = new System.Collections.Generic.List<Unit>() { view.GetUnit() } };
                unit.UseSkill(action, args);
            });

            tab.genericPanel.AddButton("Teleport", (button) =>
            {
                // The same influence map refresh runs before the teleport skill.
                InfluenceMapManager.Instance.Regenerate();

                UnitViewComponent view = CinematicIdsManagerComponent.Instance.Find("HarbingerBoss").GetComponent<UnitViewComponent>();

                var unit = view.GetUnit();
                var action = "mbf_harbinger_teleport";
                var args = new ActivityOptionsAttack { units = new System.Collections.Generic.List<Unit>() { view.GetUnit() } };
                unit.UseSkill(action, args);
            });

            tab.genericPanel.AddButton("Snow\nLaunch", (button) =>
            {
                GameObject ulgukHai = CinematicIdsManagerComponent.Instance.Find("UlgukHaiBoss");
                UnitViewComponent unitView = ulgukHai.GetComponent<UnitViewComponent>();

                // Only heroes more than one hex from Ulguk-Hai qualify: an adjacent hero at
                // distance 1 is skipped, while one at distance 2 can be picked.
                Unit targetUnit = Stage.instance.GetHeroes()
                    .Where(unit => HexCoord.Distance(unit.HexGridItem.coord, unitView.GetUnit().HexGridItem.coord) > 1)
                    .Random();

                // With no qualifying hero the click does nothing.
                if (targetUnit != null)
                {
                    Unit unit = unitView.GetUnit(); ;
                    var action = "mbf_ulgukhai_snow_launch";
                    var args = new ActivityOptionsAttack { units = new System.Collections.Generic.List<Unit>() { targetUnit } };
                    unit.UseSkill(action, args);
                }
            });

            // Each line passes a button label and a cinematic id to
            // FightDebugPanel.TriggerCinematicButton.
            FightDebugPanel.TriggerCinematicButton(tab, "Tower Fire\nIce", "TowerFireTest");
            FightDebugPanel.TriggerCinematicButton(tab, "Unfreeze", "UlgukUnfreeze");
            FightDebugPanel.TriggerCinematicButton(tab, "Harbinger\nCast", "HarbingerDiedCast");
            FightDebugPanel.TriggerCinematicButton(tab, "Harbinger\nDied", "HarbingerDied");
        }
    }
}
