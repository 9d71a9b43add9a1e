/*
 * Adds a debug tab to the shared debug panel. Its buttons force boss phases, trigger the skills of
 * the bosses and their summons, spawn summons at the selected hex and kill groups of units. Bosses
 * are found through the cinematic-ids manager by id, and each skill is fired through UseSkill with
 * attack options listing the caster itself. Summons and clones are picked from the stage's unit
 * list by state flags, skipping units already flagged DEAD. Nothing is registered when no debug
 * panel exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Localization;

namespace Elrizo.Legends.View.Game
{
    public class WastelandBossDebugPanel : MonoBehaviour
    {
        void Start()
        {
            var debugPanelController = DebugPanelController.GetDebugPanel();
            // Returns early when GetDebugPanel yields null, leaving no tab or buttons registered.
            if (debugPanelController == null)
            {
                return;
            }
            
            var tab = debugPanelController.AddTab("WBF");
            // Each phase button adds a phase modifier to both bosses through the AddModifier local
            // function declared further down; a local function is in scope for the whole method
            // body, so the lambdas can call it.
            tab.genericPanel.AddButton("PHASE2", button => {
                AddModifier("Iriza", "wbf_iriza_phase2_modidfier");
                AddModifier("Overseer", "wbf_overseer_phase2_modidfier");
            });

            tab.genericPanel.AddButton("PHASE3", button => {
                AddModifier("Iriza", "wbf_iriza_phase3_modidfier");
                AddModifier("Overseer", "wbf_overseer_phase3_modidfier");
            });

            tab.genericPanel.AddButton("PHASE2\nAttack", button => {
                // Influence maps are rebuilt before this skill is used; the tentacle and eye
                // attack buttons skip this step.
                MonoSingleton<InfluenceMapManager>.Instance.Regenerate();
                // This needs an object registered under this id that carries a UnitViewComponent,
                // because the lookup result is used without a check.
                var unit = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find("Iriza").GetComponent<UnitViewComponent>();
                unit.GetUnit().UseSkill("wbf_iriza_phase2_attack",
                    new ActivityOptionsAttack
                    {
                        units = new List<Unit>
                        {
                            unit.GetUnit()
                        }
                    }
                );
            });

            tab.genericPanel.AddButton("PHASE3\nAttack", button => {
                MonoSingleton<InfluenceMapManager>.Instance.Regenerate();
                var unit = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find("Iriza").GetComponent<UnitViewComponent>();
                unit.GetUnit().UseSkill("wbf_iriza_phase3_attack",
                    new ActivityOptionsAttack
                    {
                        units = new List<Unit>
                        {
                            unit.GetUnit()
                        }
                    }
                );
            });

            tab.genericPanel.AddButton("Tentacle\nSkill", button => {
                MonoSingleton<InfluenceMapManager>.Instance.Regenerate();
                var unit = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find("Overseer").GetComponent<UnitViewComponent>();
                unit.GetUnit().UseSkill("wbf_overseer_summon_massive_tentacle",
                    new ActivityOptionsAttack
                    {
                        units = new List<Unit>
                        {
                            unit.GetUnit()
                        }
                    }
                );
            });

            tab.genericPanel.AddButton("Tentacle\nAttack", button => {
                // Every live massive tentacle fires its own attack and lists only itself in the
                // options; with no such units on the stage the button does nothing.
                foreach(var unit in Model.Game.Stage.instance.units.Where(unit => unit.states.IsOn("MASSIVE_TENTACLE") && !unit.states.IsOn("DEAD")))
                {
                    unit.UseSkill("wbf_massive_tentacle_attack",
                        new ActivityOptionsAttack
                        {
                            units = new List<Unit>
                            {
                                unit
                            }
                        }
                    );
                }
            });

            tab.genericPanel.AddButton("Eyes\nSkill", button => {
                MonoSingleton<InfluenceMapManager>.Instance.Regenerate();
                var unit = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find("Overseer").GetComponent<UnitViewComponent>();
                unit.GetUnit().UseSkill("wbf_overseer_summon_eyes",
                    new ActivityOptionsAttack
                    {
                        units = new List<Unit>
                        {
                            unit.GetUnit()
                        }
                    }
                );
            });

            tab.genericPanel.AddButton("Eyes\nAttack", button => {
                // Same pattern for beam eyes: each unit in the BEAM_EYE state that is not dead
                // fires its attack.
                foreach(var unit in Model.Game.Stage.instance.units.Where(unit => unit.states.IsOn("BEAM_EYE") && !unit.states.IsOn("DEAD")))
                {
                    unit.UseSkill("wbf_beameye_attack",
                        new ActivityOptionsAttack
                        {
                            units = new List<Unit>
                            {
                                unit
                            }
                        }
                    );
                }
            });

            tab.genericPanel.AddButton("Iriza\nTelegraph", button => {
                // Live teleport-target units are killed first, clearing any left on the stage
                // before Iriza's telegraph skill runs.
                foreach(var unit in Model.Game.Stage.instance.units.Where(unit => unit.states.IsOn("IrizaTeleportTarget") && !unit.states.IsOn("DEAD")))
                {
                    // The unit is passed to SetDeadState as its own first argument, tagged CHEAT,
                    // as the other kill buttons do.
                    unit.SetDeadState(unit, "CHEAT");
                }
                MonoSingleton<InfluenceMapManager>.Instance.Regenerate();
                var unitIriza = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find("Iriza").GetComponent<UnitViewComponent>();
                unitIriza.GetUnit().UseSkill("wbf_iriza_phase2_telegraph",
                    new ActivityOptionsAttack
                    {
                        units = new List<Unit>
                        {
                            unitIriza.GetUnit()
                        }
                    }
                );
            });

            void AddModifier(string unitId, string modifierId)
            {
                var unit = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find(unitId).GetComponent<UnitViewComponent>();
                // The definition is read by indexing ability_modifiers with the id, so an id
                // missing there fails at this line.
                var modifierDefinition = AbilitiesDefinitions.instance.ability_modifiers[modifierId];
                // Wraps the definition in a new ModifierInstance with an empty AbilityContext and
                // adds it to the unit, tagged CHEAT.
                unit.GetUnit().AddModifier(new ModifierInstance(modifierDefinition, new AbilityContext()), null, -1, "CHEAT");
            }

            // The lambda builds the view's content and returns its root object; the unit
            // definition is looked up once per build and captured by both spawn buttons.
            tab.AddToggableCustomView("Tentacle", () => {
                UnitDefinition definition = UnityDefinitionsParser.instance.Definitions["WBFMassiveTentacle"];
                var container = DebugPanelHelper.Container();
                var leftButton = DebugPanelHelper.Button();
                leftButton.title.text = "LEFT";
                container.AddItem(leftButton);
                leftButton.button.onClick.AddListener(() => {
                    // LEFT spawns the unit with isFlipped true, RIGHT with false.
                    SpawnUnit(true);
                });
                var rightButton = DebugPanelHelper.Button();
                rightButton.title.text = "RIGHT";
                container.AddItem(rightButton);
                rightButton.button.onClick.AddListener(() => {
                    SpawnUnit(false);
                });

                void SpawnUnit(bool flipped)
                {
                    // Spawns at the point last selected in the interface; a point that maps to no
                    // hex only logs and spawns nothing.
                    Vector2 point = InterfaceDataRepository.instance.PointSelected;
                    var hex = Model.Game.Stage.instance.board.PointToHexItem(point);
                    if(hex == null)
                    {
                        Debug.LogFormat("Hex is null");
                        return;
                    }
                    // The new unit is an AI-controlled BadSide unit, marked SUMMONED, placed on
                    // the chosen hex and given an addToInitiativeOrder stat of 1 before the stage
                    // adds it.
                    Unit unit = new Unit(hex.data.position, false, "", UnitClass.Generic, UnitGroup.BadSide, definition);
                    unit.isAI = true;
                    unit.states.Enable("SUMMONED");
                    unit.isFlipped = flipped;
                    // Both the constructor position and HexGridItem come from the same hex, so the
                    // unit's position and its grid cell agree.
                    unit.HexGridItem = hex;
                    unit.stats.SetStatValue("addToInitiativeOrder", 1);
                    Model.Game.Stage.instance.AddUnit(unit);
                }
                return container.gameObject;
            });

            // Works like the Tentacle view but spawns WBFBeamEye units.
            tab.AddToggableCustomView("Eye", () => {
                UnitDefinition definition = UnityDefinitionsParser.instance.Definitions["WBFBeamEye"];
                var container = DebugPanelHelper.Container();
                var leftButton = DebugPanelHelper.Button();
                leftButton.title.text = "LEFT";
                container.AddItem(leftButton);
                leftButton.button.onClick.AddListener(() => {
                    SpawnUnit(true);
                });
                var rightButton = DebugPanelHelper.Button();
                rightButton.title.text = "RIGHT";
                container.AddItem(rightButton);
                rightButton.button.onClick.AddListener(() => {
                    SpawnUnit(false);
                });

                void SpawnUnit(bool flipped)
                {
                    Vector2 point = InterfaceDataRepository.instance.PointSelected;
                    var hex = Model.Game.Stage.instance.board.PointToHexItem(point);
                    if(hex == null)
                    {
                        Debug.LogFormat("Hex is null");
                        return;
                    }
                    Unit unit = new Unit(hex.data.position, false, "", UnitClass.Generic, UnitGroup.BadSide, definition);
                    unit.isAI = true;
                    unit.states.Enable("SUMMONED");
                    unit.isFlipped = flipped;
                    unit.HexGridItem = hex;
                    unit.stats.SetStatValue("addToInitiativeOrder", 1);
                    Model.Game.Stage.instance.AddUnit(unit);
                }
                return container.gameObject;
            });

            tab.genericPanel.AddButton("Iriza\nMin\nHealth", button => {
                var unit = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find("Iriza").GetComponent<UnitViewComponent>();
                // Sets Iriza's health stat directly to 1.
                unit.GetUnit().stats.SetStatValue("health", 1);
            });

            tab.genericPanel.AddButton("Kill\nEyes\nTentacles", button => {
                // Kills every live unit in the DIES_WITH_IRIZA state; the button title names eyes
                // and tentacles.
                foreach(var unit in Model.Game.Stage.instance.units.Where(unit => unit.states.IsOn("DIES_WITH_IRIZA") && !unit.states.IsOn("DEAD")))
                {
                    unit.SetDeadState(unit, "CHEAT");
                }
            });

            tab.genericPanel.AddButton("Kill\nClones", button => {
                // Kills every live unit in the IRIZA_CLONE state in the same way.
                foreach(var unit in Model.Game.Stage.instance.units.Where(unit => unit.states.IsOn("IRIZA_CLONE") && !unit.states.IsOn("DEAD")))
                {
                    unit.SetDeadState(unit, "CHEAT");
                }
            });
        }
    }
}
