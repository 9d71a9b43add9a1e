/*
 * Registers a "BOSS" debug tab for the Silveroak fight, whose boss is made of aspect units marked
 * with the "SBF_ASPECT" state. There are three aspects, "summoner", "magic" and "physical", and
 * each finds its unit through a state such as "SBF_ASPECT_MAGIC". The buttons set living aspects
 * to 1 health, kill the other units on both sides, and teleport, kill or play the final death of
 * one aspect. Two more buttons toggle a visual modifier on all living aspects through
 * ToggleAspectsModifier. Stat changes are followed by a UnitStatsChangedEvent, and kills go
 * through Stage.DoHit with a cheat hit.
 */
using System.Linq;
using UnityEngine;
using Elrizo.Legends.View.Game;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Game.Units;
using UnitGroup = Elrizo.Legends.Model.Game.Units.UnitGroup;

namespace Elrizo.Legends.View.Game
{
    public class SilveroakBossDebugPanel : MonoBehaviour
    {
        private void Start()
        {
            DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
            if (debugPanel == null)
            {
                return;
            }

            DebugPanelTab tab = debugPanel.AddTab("BOSS");

            tab.genericPanel.AddButton("1HP", (button) =>
            {
                // Only living aspects are changed, and each one raises its own stats-changed
                // event.
                foreach (Unit unit in Stage.instance.units.Where(unit => unit.states.IsOn("SBF_ASPECT") && !unit.states.IsOn("DEAD")))
                {
                    unit.stats.SetStatValue("health", 1);
                    Events.instance.Raise(new UnitStatsChangedEvent(unit));
                }
            });

            tab.genericPanel.AddButton("Kill\nOthers", (button) =>
            {
                // Loops over a copy, so changes DoHit makes to the unit list don't disturb the
                // loop.
                foreach (Unit unit in Stage.instance.units.ToList())
                {
                    if (unit.unitGroup == UnitGroup.BadSide || unit.unitGroup == UnitGroup.OwnSide)
                    {
                        // Non-targetable units and the aspects themselves are spared; every other
                        // BadSide or OwnSide unit takes 10000 true damage credited to the active
                        // unit.
                        if (!unit.states.IsOn("NON_TARGETABLE") && !unit.states.IsOn("SBF_ASPECT"))
                        {
                            Stage.instance.DoHit(UnitsDebugKillDestroy.CheatHitExecution(unit, Stage.instance.initiative.ActiveUnit, 10000, DamageType.DAMAGE_TRUE, null));
                        }
                    }
                }
            });

            string[] aspectIds = new string[] { "summoner", "magic", "physical" };
            // Each iteration captures its own aspectId. For "magic" the button reads
            // "TELEPORT\nMAGIC", finds the living "SBF_ASPECT_MAGIC" unit and uses
            // "sbf_aspect_magic_select_teleport".
            foreach (var aspectId in aspectIds)
            {
                tab.genericPanel.AddButton("TELEPORT\n" + aspectId.ToUpper(), (button) =>
                {
                    Unit unit = Stage.instance.units.FirstOrDefault(unit => unit.states.IsOn("SBF_ASPECT_" + aspectId.ToUpper()) && !unit.states.IsOn("DEAD"));

                    if (unit != null)
                    {
                        // The influence map is regenerated for this aspect before it picks a
                        // teleport destination.
                        InfluenceMapManager.Instance.Regenerate(unit);
                        unit.UseSkill("sbf_aspect_" + aspectId + "_select_teleport", new ActivityOptionsAttack { units = new System.Collections.Generic.List<Unit>() { unit } });

                        // This lookup runs after the select skill, so it sees whichever living
                        // unit is in the "SBF_TELEPORT_TARGET" state at that moment.
                        Unit targetUnit = Stage.instance.units.FirstOrDefault(unit => unit.states.IsOn("SBF_TELEPORT_TARGET") && !unit.states.IsOn("DEAD"));
                        unit.UseSkill("sbf_aspect_teleport_with_target", new ActivityOptionsAttack { units = new System.Collections.Generic.List<Unit>() { targetUnit } });
                    }
                });
            }

            tab.genericPanel.AddButton("Shield", (button) =>
            {
                ToggleAspectsModifier("sbf_aspect_shield_trait_visual_modifier");
            });
            tab.genericPanel.AddButton("EtherealActive", (button) =>
            {
                ToggleAspectsModifier("sbf_aspect_shield_trait_visual_over_min_modifier");
            });

            foreach (var aspectId in aspectIds)
            {
                tab.genericPanel.AddButton("Kill\n" + aspectId.ToUpper(), (button) =>
                {
                    Unit unit = Stage.instance.units.FirstOrDefault(unit => unit.states.IsOn("SBF_ASPECT_" + aspectId.ToUpper()) && !unit.states.IsOn("DEAD"));

                    if (unit != null)
                    {
                        // Every living aspect, including the chosen one, is dropped to 1 health
                        // before the chosen one takes the 10000 true damage hit.
                        foreach (Unit u in Stage.instance.units.Where(unit => unit.states.IsOn("SBF_ASPECT") && !unit.states.IsOn("DEAD")))
                        {
                            u.stats.SetStatValue("health", 1);
                            Events.instance.Raise(new UnitStatsChangedEvent(u));
                        }
                        Stage.instance.DoHit(UnitsDebugKillDestroy.CheatHitExecution(unit, Stage.instance.initiative.ActiveUnit, 10000, DamageType.DAMAGE_TRUE, null));
                    }
                });
            }

            foreach (var aspectId in aspectIds)
            {
                tab.genericPanel.AddButton("Play\nFinalDeath\n" + aspectId.ToUpper(), (button) =>
                {
                    Unit unit = Stage.instance.units.FirstOrDefault(unit => unit.states.IsOn("SBF_ASPECT_" + aspectId.ToUpper()) && !unit.states.IsOn("DEAD"));

                    if (unit != null)
                    {
                        // Plays only the animation and the sound; the unit's states and stats are
                        // not touched.
                        unit.PlaySimpleAnimationActivity("FinalDeath");
                        unit.PlaySound("finalDeath");
                    }
                });
            }
        }

        /// <summary>
        /// Toggles as a group: the first living aspect sets the direction for all. If it lacks the
        /// modifier, every living aspect gets a new instance of it; if it has it, the modifier is
        /// removed from every living aspect. For example, when the first aspect has the shield and
        /// a second does not, both go through RemoveModifier.
        /// </summary>
        internal static void ToggleAspectsModifier(string modifierId)
        {
            var units = Stage.instance.units.Where(unit => unit.states.IsOn("SBF_ASPECT") && !unit.states.IsOn("DEAD")).ToList();
            var addModifier = !units[0].HasModifier(modifierId);
            foreach (Unit unit in units)
            {
                if (addModifier)
                {
                    // The definition is looked up by id in AbilitiesDefinitions, and each unit
                    // gets its own ModifierInstance, tagged "Cheat".
                    Modifier modifierDefinition = AbilitiesDefinitions.instance.ability_modifiers.GetValueOrDefault(modifierId);
                    unit.AddModifier(new ModifierInstance(modifierDefinition, new AbilityContext()), null, 0, "Cheat");
                }
                else
                {
                    unit.RemoveModifier(modifierId);
                }
            }
        }
    }
}
