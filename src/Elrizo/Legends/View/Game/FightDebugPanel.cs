/*
 * Builds the in-game debug panel for a fight scene: it adds cheat buttons to the controller's
 * default tab, then adds AI, DEV and DEV2 tabs, and adds an ARENA tab only while an arena run is
 * being played. Most custom views are passed as factory lambdas. When a factory runs, it takes
 * snapshots of units, definitions or names for its dropdowns, and its button handlers later index
 * those snapshots with the dropdown's value. No state is kept on the component. Every handler
 * reaches the game through singletons such as Stage.instance, InfluenceMapManager.Instance,
 * MetagameManager.instance and LevelManager.Instance. The static helpers gather units around the
 * selected point, build arena button labels, and let other code add a button that plays a
 * cinematic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Model.Metagame.Encounters;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Game.Projectiles;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Hud;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Model.Game;
using Scenes.TestScenes.FightTester.Scripts;
using Scenes.TestScenes.FXTester;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.View.Game {
  /// <summary>
  /// Component with no fields of its own; all of its work happens once in Start, and every handler
  /// reads game state either when it is clicked or from locals captured when its view was built.
  /// </summary>
  public class FightDebugPanel : MonoBehaviour
  {

    /// <summary>
    /// Each block below adds one tab and fills it. Buttons added with a second delegate use that
    /// delegate to rewrite their own label from current state.
    /// </summary>
    private void Start()
    {
      DebugPanelController controller = DebugPanelController.GetDebugPanel();
      // When no debug panel controller exists, nothing below runs, so no tab or button is created.
      if (controller == null)
        return;

      DebugPanelTab tab = controller.defaultTab;
      tab.genericPanel.AddButton(
        "RESTART",
        _ => SROptions.Current.DefaultContainer.RestartRoom());

      // Each press multiplies the time scale by 1.3, so two presses give 1.69; SLOWER divides by
      // the same factor, so one FASTER followed by one SLOWER returns to the earlier speed apart
      // from float rounding.
      tab.genericPanel.AddButton(
        "FASTER",
        _ => Time.timeScale *= 1.3f);

      tab.genericPanel.AddButton(
        "RESET SPEED",
        _ => Time.timeScale = 1f);

      tab.genericPanel.AddButton(
        "SLOWER",
        _ => Time.timeScale /= 1.3f);

      tab.genericPanel.AddButton(
        "KILL ENEMIES",
        _ => SROptions.Current.DefaultContainer.KillAllEnemies());

      tab.genericPanel.AddButton(
        "HEAL TEAM",
        _ =>
        {
          // Selects living, targetable, non-summoned units on the good side, so summoned allies
          // and units flagged NON_TARGETABLE are left untouched; the same filter is repeated for
          // RESET TEAM COOLDOWNS and both should change together.
          foreach (Unit heroUnit in
                   Stage.instance.units.Where(unit =>
                     !unit.states.IsOn("DEAD") &&
                     !unit.states.IsOn("NON_TARGETABLE") && !unit.states.IsOn("SUMMONED") &&
                     unit.unitGroup == UnitGroup.GoodSide))
          {
            // A heal of 10000 per unit. The stats event is raised explicitly after each heal so
            // that listeners of UnitStatsChangedEvent learn the new values.
            heroUnit.Heal(10000);
            Events.instance.Raise(new UnitStatsChangedEvent(heroUnit));
          }
        }
      );

      tab.genericPanel.AddButton(
        "KILL TEAM",
        _ => SROptions.Current.DefaultContainer.KillAllHeroes()
      );

      tab.genericPanel.AddButton(
        "RESET TEAM COOLDOWNS",
        _ =>
        {
          foreach (Unit heroUnit in Stage.instance.units.Where(unit =>
                                      !unit.states.IsOn("DEAD") &&
                                      !unit.states.IsOn("NON_TARGETABLE") && !unit.states.IsOn("SUMMONED") &&
                                      unit.unitGroup == UnitGroup.GoodSide))
          {
            heroUnit.ResetCooldowns();
            // After the reset, an UnitEndedActivity event with an empty string is raised per unit,
            // so listeners of that event react as if the unit had just finished an activity.
            Events.instance.Raise(new UnitEndedActivity(heroUnit, ""));
          }
        }
      );

      tab.genericPanel.AddButton(
        "TOGGLE FOCUS MODE",
        _ =>
        {
          // Flips the focus-mode flag, stores the new value under the user setting key
          // useFocusModeNavigation, and then sets the runtime flag, so the stored and live values
          // stay equal.
          bool useFocusMode = AppleTVFocusModeUtils.useFocusModeNavigation;
          useFocusMode = !useFocusMode;
          UserSettings.Set("useFocusModeNavigation", useFocusMode);
          AppleTVFocusModeUtils.useFocusModeNavigation = useFocusMode;
          Debug.Log($"CHANGED FOCUS MODE TO {useFocusMode}");
          
        }
      );
      
      



      {
        DebugPanelTab debugPanelTab = controller.AddTab("AI");
        debugPanelTab.genericPanel.AddButton(
          "AI\nLog",
          _ =>
          {
            // Reads the evaluation logs from the aiExperiment of the first UnitController that
            // FindObjectOfType returns; the whole log is built into one string and printed once.
            AIExperiment aIExperiment = UnityEngine.Object.FindObjectOfType<UnitController>().aiExperiment;
            StringBuilder logBuilder = new StringBuilder();
            foreach (AIEvaluationLog log in aIExperiment.evaluationLogs)
            {
              // Each log starts with its turn and unit, then lists every candidate. The candidate
              // whose index equals log.selected gets a leading asterisk; for example, selected 2
              // marks the third candidate.
              logBuilder.AppendLine($"Turn: {log.turn} - {log.unit}");
              for (int i = 0; i < log.candidates.Count; i++)
              {
                var candidate = log.candidates[i];
                if (i == log.selected)
                {
                  logBuilder.Append("*");
                }
                // Candidates carrying debug data are printed through AIExperiment.PrintDSEData;
                // those without it print ERROR: followed by the candidate's own string form.
                if (candidate.debug != null)
                {
                  AIExperiment.PrintDSEData(candidate.debug, logBuilder);
                }
                else
                {
                  logBuilder.Append("ERROR:");
                  candidate.AsString(logBuilder);
                }
              }
              // Four line breaks separate one log entry from the next in the printed text.
              logBuilder.Append("\n\n\n\n");
            }
            
            Debug.Log($"LOGGING AI\n{logBuilder}");
          }
        );

        // The factory captures the living units and the active unit at the moment it runs; the
        // REGEN handler below indexes that captured list, so units that die or spawn later are not
        // reflected until the view is built again.
        debugPanelTab.AddToggableCustomView("Influ\nTest2", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "Influence";
          var units = Stage.instance.units.Where(unit => !unit.states.IsOn("DEAD")).ToList();
          var activeUnit = Stage.instance.initiative.ActiveUnit;
          var unitDropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(unitDropdown);
          unitDropdown.dropdown.options =  units.Select(unit => unit.Name).ToList();
          // IndexOf returns -1 when the active unit is not among the living units, and that value
          // is passed to SelectItem as it is.
          unitDropdown.dropdown.SelectItem(units.IndexOf(activeUnit));
          unitDropdown.title.text = "Unit";
          
          
          var dropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(dropdown);
          // Map names are copied from the influence map dictionary's keys when the view is built.
          dropdown.dropdown.options = InfluenceMapManager.Instance.influenceMaps.Keys.ToList();
          dropdown.title.text = "Map";
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          // Untitled button: it sets the chosen layer before Regenerate and RefreshDraw, so the
          // redraw shows that layer. Regenerate is called here without a unit.
          nextItem.button.onClick.AddListener(() =>
          {
            var name = dropdown.dropdown.options[dropdown.dropdown.value];
            
            InfluenceMapManager.Instance.ShowingLayer = name;
            InfluenceMapManager.Instance.Regenerate();
            InfluenceMapManager.Instance.RefreshDraw();
          });
          var nextItem2 = DebugPanelHelper.Button();
          nextItem2.title.text = "REGEN";
          debugPanelItemContainer.AddItem(nextItem2);
          // REGEN regenerates the maps for the chosen unit and then reloads the map dropdown from
          // the manager's keys, so that maps added by the regeneration become selectable.
          nextItem2.button.onClick.AddListener(() =>
          {
            var name = dropdown.dropdown.options[dropdown.dropdown.value];
            InfluenceMapManager.Instance.ShowingLayer = name;
            var unit = units[unitDropdown.dropdown.value];
            InfluenceMapManager.Instance.Regenerate(unit);
            InfluenceMapManager.Instance.RefreshDraw();
            dropdown.dropdown.options = InfluenceMapManager.Instance.influenceMaps.Keys.ToList();

          });
          var nextItem3 = DebugPanelHelper.Button();
          // The label shows the normalize flag as 1 or 0.
          nextItem3.title.text = $"NORM-${(InfluenceMapManager.Instance.normalize ? 1 : 0)}";
          debugPanelItemContainer.AddItem(nextItem3);
          nextItem3.button.onClick.AddListener(() =>
          {
            InfluenceMapManager.Instance.normalize = !InfluenceMapManager.Instance.normalize;
            nextItem3.title.text = $"NORM-${(InfluenceMapManager.Instance.normalize ? 1 : 0)}";
            // Redraws only when a layer has been chosen; with no layer, a press only flips the
            // flag and the label.
            if (InfluenceMapManager.Instance.ShowingLayer != null)
            {
              InfluenceMapManager.Instance.RefreshDraw();
            }
          });
          return debugPanelItemContainer.gameObject;
        });
        // The dropdown labels come from the log list's desc values at build time, while a click
        // reads influenceMapLogs again at the selected index and draws that entry's map.
        debugPanelTab.AddToggableCustomView("Influ\nLog", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "Influence";
          
          
          var dropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(dropdown);
          var logs = InfluenceMapManager.Instance.influenceMapLogs;
          dropdown.dropdown.options = logs.Select(log => log.desc).ToList();
          dropdown.title.text = "Map";
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            var log = InfluenceMapManager.Instance.influenceMapLogs[dropdown.dropdown.value];
            InfluenceMapManager.Instance.Draw(log.influenceMap);
          });
          return debugPanelItemContainer.gameObject;
        });
      }

      {
        DebugPanelTab debugPanelTab = controller.AddTab("DEV");
        debugPanelTab.genericPanel.AddButton(
          "HUD ON/OFF",
          _ => SROptions.Current.DefaultContainer.HUDOnOff()
        );
        debugPanelTab.genericPanel.AddButton(
          "HEAL ACTIVE",
          _ =>
          {
            Unit activeUnit = Stage.instance.initiative.ActiveUnit;
            // Heals the unit whose turn it is by 10000; this button raises no stats event after
            // the heal.
            activeUnit.Heal(10000f);
          }
        );
        debugPanelTab.genericPanel.AddButton(
          "KILL ACTIVE",
          _ =>
          {
            Unit activeUnit = Stage.instance.initiative.ActiveUnit;
            // The active unit is both target and source of a 10000 cheat hit. Passing the hit
            // through Stage.DoHit lets the stage process it like any other hit.
            Stage.instance.DoHit(UnitsDebugKillDestroy.CheatHitExecution(
              activeUnit,
              activeUnit,
              10000
            ));
          }
        );
        debugPanelTab.genericPanel.AddButton(
          "KILL NEXT ENEMY",
          _ =>
          {
            // Skip(1) drops the first unit of the initiative order that starts from the active
            // unit; the first targetable bad-side unit after it is chosen. Example: [active, ally,
            // enemyA, enemyB] picks enemyA.
            Unit enemyToKill = Stage.instance.initiative.UnitsWithVisibleInitiativeFromActive()
              .Skip(1)
              .FirstOrDefault(unit =>
                !unit.states.IsOn("NON_TARGETABLE") && unit.unitGroup == UnitGroup.BadSide);
            
            // When no such enemy remains, the press does nothing.
            if (enemyToKill == null)
              return;

            Stage.instance.DoHit(UnitsDebugKillDestroy.CheatHitExecution(enemyToKill,
              Stage.instance.initiative.ActiveUnit, 10000));
          }
        );
        debugPanelTab.genericPanel.AddButton(
          "KILL NEXT FRIEND",
          _ =>
          {
            // Same choice as KILL NEXT ENEMY, but the first targetable good-side unit after the
            // first entry is taken.
            Unit friendToKill = Stage.instance.initiative.UnitsWithVisibleInitiativeFromActive()
              .Skip(1)
              .FirstOrDefault(unit =>
                !unit.states.IsOn("NON_TARGETABLE") && unit.unitGroup == UnitGroup.GoodSide);
            
            if (friendToKill == null)
              return;

            Stage.instance.DoHit(UnitsDebugKillDestroy.CheatHitExecution(friendToKill,
              Stage.instance.initiative.ActiveUnit, 10000));
          }
        );
        debugPanelTab.AddToggableCustomView("SPAWN", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "Spawn";
          var dropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(dropdown);
          // The Where clause keeps every definition. Sorting by id keeps the list order and the
          // dropdown order the same, so the dropdown index selects the matching definition.
          var definitions = UnityDefinitionsParser.instance.Definitions.Values
            .Where((UnitDefinition definition) => true).OrderBy(u => u.id)
            .ToList();
          dropdown.dropdown.options = definitions.Select((definition) => definition.id).ToList();
          dropdown.title.text = "Unit";
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            var definition = definitions[dropdown.dropdown.value];
            // The spawn position is the point currently selected in the interface, mapped to a
            // board hex.
            Vector2 pointSelected = InterfaceDataRepository.instance.PointSelected;
            var hex = Stage.instance.board.PointToHexItem(pointSelected);
            // A point outside the board gives no hex; the press only logs and spawns nothing.
            if (hex == null)
            {
              Debug.LogFormat("Hex is null");
              return;
            }

            // The spawned unit joins the bad side, is run by the AI, and gets the SUMMONED state.
            // Its hex is set before AddUnit, so the stage receives a unit that already sits on a
            // hex.
            Unit unit = new Unit(hex.data.position,
              false,
              "",
              UnitClass.Generic,
              UnitGroup.BadSide,
              definition) {isAI = true};
            unit.states.Enable("SUMMONED");
            unit.HexGridItem = hex;
            Stage.instance.AddUnit(unit);
          });
          return debugPanelItemContainer.gameObject;
        });
        debugPanelTab.AddToggableCustomView("RUN CINEMATIC", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "Run Cinematic";
          var dropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(dropdown);
          // The encounter logic and its event names are captured when the view is built; cinematic
          // names come from the keys of encounterLogic.events.
          EncounterLogic encounterLogic = MetagameManager.instance.EncounterManager.EncounterLogic;
          var definitions = encounterLogic.events
            .Keys
            .ToList();
          dropdown.dropdown.options = definitions;
          dropdown.title.text = "Cinematic";
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            var definition = definitions[dropdown.dropdown.value];
            var cinematic = encounterLogic.GetCinematic(definition);
            // The queued cinematic is cleared before the chosen one starts. The coroutine is
            // started on LevelManager, so Unity ties its lifetime to that object and not to this
            // panel.
            encounterLogic.queueCinematic = null;
            if (cinematic != null)
            {
              LevelManager.Instance.StartCoroutine(
                LevelManager.Instance.RunCinematicCoroutine(cinematic, false, false));
            }
          });
          return debugPanelItemContainer.gameObject;
        });
        debugPanelTab.genericPanel.AddButton(
          "STUN OTHERS",
          _ =>
          {
            // STUNNED is enabled on every unit on the stage except the active one, whatever its
            // side or state.
            foreach (var unit in Stage.instance.units)
            {
              if (Stage.instance.initiative.ActiveUnit != unit)
              {
                unit.states.Enable("STUNNED");
              }
            }
          }
        );
        // Adds or removes the cheat_restore_cooldown modifier on the active unit; the second
        // delegate sets the label to YES or NO from whether the unit has that modifier.
        debugPanelTab.genericPanel.AddButton(
          "NO COOLDOWN FOR CURRENT",
          _ =>
          {
            var unit = Stage.instance.initiative.ActiveUnit;
            if (unit.HasModifier("cheat_restore_cooldown"))
            {
              unit.RemoveModifier("cheat_restore_cooldown");
            }
            else
            {
              var cheatModifier = AbilitiesDefinitions.instance.ability_modifiers["cheat_restore_cooldown"];
              // The modifier comes from the ability_modifiers table and gets a new empty
              // AbilityContext; no source, the value -1 and the tag CHEAT are passed as they
              // stand.
              unit.AddModifier(
                new ModifierInstance(
                  cheatModifier,
                  new AbilityContext()
                ),
                null,
                -1,
                "CHEAT"
                
              );
            }
          },new Action<DebugPanelButton>(((button) =>
          {
            var unit = Stage.instance.initiative.ActiveUnit;
            if (unit.HasModifier("cheat_restore_cooldown"))
            {
              button.Text.text = $"NO COOLDOWN FOR CURRENT: YES";
            }
            else
            {
              button.Text.text = $"NO COOLDOWN FOR CURRENT: NO";
            }
          }))
        );
        debugPanelTab.genericPanel.AddButton(
          "RELOAD SKILLS",
          _ =>
          {
            // Reset and then Load rebuild the ability and modifier tables. Every unit's ability
            // instances and modifiers are then rebound by id to the new definitions.
            AbilitiesDefinitions.instance.Reset();
            AbilitiesDefinitions.instance.Load();

            foreach (Unit unit in Stage.instance.units)
            {
              foreach (SkillActivityPointer obj in unit.skills.Values)
              {
                if (obj.abilityInstance != null)
                {
                  string id = obj.abilityInstance.Ability.abilityId;
                  Ability newDef = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(id, null);
                  // An id that is missing from the reloaded table is logged as an error, and that
                  // instance is not reloaded.
                  if (newDef != null)
                  {
                    obj.abilityInstance.Reload(newDef);
                  }
                  else
                  {
                    Debug.LogErrorFormat("RELOAD SKILL: Could not reload ability {0}", id);
                  }
                }
              }
              
              foreach (ModifierInstance obj2 in unit.modifiers)
              {
                string id2 = obj2.ModifierId;
                Modifier newDef2 = AbilitiesDefinitions.instance.ability_modifiers.GetValueOrDefault(id2, null);
                if (newDef2 != null)
                {
                  obj2.Reload(newDef2);
                }
                else
                {
                  Debug.LogErrorFormat("RELOAD SKILL: Could not reload modifier {0}", id2);
                }
              }
            }
        });
        // BUFF view: modifier ids are sorted alphabetically so the dropdown index and
        // buffDefinitions stay aligned. The unit list is the same kind of snapshot of living units
        // as in the influence view.
        debugPanelTab.AddToggableCustomView("BUFF", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "BUFF";
          var units = Stage.instance.units.Where(unit => !unit.states.IsOn("DEAD")).ToList();
          var activeUnit = Stage.instance.initiative.ActiveUnit;
          var unitDropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(unitDropdown);
          unitDropdown.dropdown.options =  units.Select(unit => unit.Name).ToList();
          unitDropdown.dropdown.SelectItem(units.IndexOf(activeUnit));
          unitDropdown.title.text = "Unit";

          var buffDropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(buffDropdown);
          var buffDefinitions =  AbilitiesDefinitions.instance.ability_modifiers.Keys.OrderBy(s => s).ToList();
          buffDropdown.dropdown.options = buffDefinitions;
          buffDropdown.title.text = "Buffs";
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            var selectedMod = buffDefinitions[buffDropdown.dropdown.value];
            var buff = AbilitiesDefinitions.instance.ability_modifiers[selectedMod];
            var unit = units[unitDropdown.dropdown.value];
            var caster = unit;
            var context = new AbilityContext();
            // The chosen unit is also its own source, and it receives a new instance of the
            // modifier with an empty context, the value 0 and the tag DEBUG.
            unit.AddModifier(
              new ModifierInstance(
                buff,
                context
              ),
              source: caster,
              0,
              "DEBUG"
            );
          });
          return debugPanelItemContainer.gameObject;
        });
        // The FIGHT TEST view is added only when the FightTesterOverride singleton is valid at the
        // moment Start runs.
        if (MonoSingleton<FightTesterOverride>.IsInstanceValid)
        {
          debugPanelTab.AddToggableCustomView("FIGHT TEST", () =>
          {
            DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
            debugPanelItemContainer.title.text = "FightTest";
            var dropdown = DebugPanelHelper.Dropdown();
            debugPanelItemContainer.AddItem(dropdown);
            var testCases = MonoSingleton<FightTesterOverride>.Instance.fightCases;
            dropdown.dropdown.options = testCases.Select((FightTesterCase testCase) => testCase.name).ToList();
            dropdown.title.text = "TestCase";
            var nextItem = DebugPanelHelper.Button();
            nextItem.title.text = "";
            debugPanelItemContainer.AddItem(nextItem);
            nextItem.button.onClick.AddListener(() =>
            {
              // The chosen case is stored before RestartCase is called.
              var testCase = testCases[dropdown.dropdown.value];
              MonoSingleton<FightTesterOverride>.Instance.fightCase = testCase;
              MonoSingleton<FightTesterOverride>.Instance.RestartCase();
            });
            return debugPanelItemContainer.gameObject;
          });
        }

        debugPanelTab.AddToggableCustomView("FX\nStandAlone", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "FX";
          var dropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(dropdown);
          // Standalone FX are the prefabs that carry a LayerBehaviour; they are spawned at the
          // selected point, not on a unit.
          var definitions = MonoSingleton<FXManager>.Instance.fxMegaPrefabs
            .Where(pair => pair.Value.GetComponent<LayerBehaviour>() != null)
            .Select(pair => pair.Key).ToList();
          dropdown.dropdown.options = definitions;
          dropdown.title.text = "FX";
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            var definition = definitions[dropdown.dropdown.value];
            Vector2 pointSelected = InterfaceDataRepository.instance.PointSelected;
            MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToPosition(definition, pointSelected);
          });
          return debugPanelItemContainer.gameObject;
        });
        debugPanelTab.AddToggableCustomView("FX\nOn Unit", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "FX";
          
          var units = Stage.instance.units.Where(unit => !unit.states.IsOn("DEAD")).ToList();
          var dropdownUnit = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(dropdownUnit);
          dropdownUnit.dropdown.options =  units.Select(unit => unit.Name).ToList();
          dropdownUnit.title.text = "Unit";
          
          var dropdownFX = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(dropdownFX);
          // Unit FX are the prefabs without a LayerBehaviour but with an FXMegaController, so a
          // prefab never appears in both FX lists.
          var definitions = MonoSingleton<FXManager>.Instance.fxMegaPrefabs
            .Where(pair => pair.Value.GetComponent<LayerBehaviour>() == null && pair.Value.GetComponent<FXMegaController>() != null)
            .Select(pair => pair.Key).ToList();
          dropdownFX.dropdown.options = definitions;
          dropdownFX.title.text = "FX";
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            var definition = definitions[dropdownFX.dropdown.value];
            var unit = units[dropdownUnit.dropdown.value];
            MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToUnit(definition, unit);
          });
          return debugPanelItemContainer.gameObject;
        });
        debugPanelTab.genericPanel.AddButton(
          "Random\nFight",
          _ =>
          {
            // Collects the encounter lists of quest definitions that have exactly one encounter.
            // Distinct on List<string> compares references, so two equal lists from different
            // definitions both stay in the pool.
            MapQuestStatus questStatus = MetagameManager.instance.MapManager.LastQuestStatus;
            var tmp = MetagameManager.instance.MapManager.GetAllQuestDefinitions().Select((MapQuestDefinition definition) => definition.encounters)
              .Where((List<string> list) => list != null && list.Count == 1).Distinct().ToList();
            var random = tmp.Random();
            // The randomly chosen list replaces the encounters of the last quest status. Any
            // FightTesterOverride is destroyed before the room restarts, so the restart uses the
            // new encounter.
            questStatus.encounters = random;
            FightTesterOverride fightTesterOverride = FindObjectOfType<FightTesterOverride>();
            if (fightTesterOverride != null)
            {
              Destroy(fightTesterOverride.gameObject);
            }
            
            SROptions.Current.DefaultContainer.RestartRoom();
          }
        );
        debugPanelTab.genericPanel.AddButton(
          "MoveNoise",
          _ =>
          {
            // Moves the camera along a random path inside the background limits, then hides the
            // selected encounter's object.
            LevelManager instance = LevelManager.Instance;
            BoxCollider2D transform = instance.GetCurrEncounter().selectedEncounterBkg.backgroundLimits;
            Vector2 limitOffset = transform.offset;
            Vector2 limitSize = transform.size;

            var gameplayCamera = FindObjectOfType<GameplayCamera>();
            List<Vector3> paths = new List<Vector3>();
            // Builds ten points around the limit offset. Each point is offset by a random
            // unit-circle vector times a quarter of the limit size's length, and keeps the
            // camera's z; for a 40 by 30 size the length is 50, so points fall within 12.5 of the
            // centre.
            for (int i = 0; i < 10; i++)
            {
              paths.Add(
                new Vector3(limitOffset.x, limitOffset.y, gameplayCamera.cameraBase.transform.position.z) + (Vector3)UnityEngine.Random.insideUnitCircle * limitSize.magnitude/4);
            }

            // The camera base is set to lose control to dragging before DOTween moves it along a
            // CatmullRom path over 20 seconds.
            gameplayCamera.cameraBase.loseControlToDragging = true;
            gameplayCamera.cameraBase.transform.DOPath(paths.ToArray(), 20, PathType.CatmullRom);
            LevelManager.Instance.GetCurrEncounter().selectedEncounterDef.gameObject.SetActive(false);
          });
        debugPanelTab.genericPanel.AddButton(
          "FOREVER TURN",
          _ =>
          {
            // Toggles REPEAT_TURN on the active unit; the second delegate shows YES or NO
            // depending on whether that state is on.
            var unit = Stage.instance.initiative.ActiveUnit;
            if (unit.states.IsOn("REPEAT_TURN"))
            {
              unit.states.Disable("REPEAT_TURN");
            }
            else
            {
              unit.states.Enable("REPEAT_TURN");
            }
          }, 
          new Action<DebugPanelButton>(((button) =>
          {
            var unit = Stage.instance.initiative.ActiveUnit;
            if (unit.states.IsOn("REPEAT_TURN"))
            {
              button.Text.text = $"FOREVER TURN: YES";
            }
            else
            {
              button.Text.text = $"FOREVER TURN: NO";
            }
          }))
        );
        debugPanelTab.genericPanel.AddButton(
          "SROptions",
          _ => SRDebug.Instance.ShowDebugPanel()
        );

        // GOLEMIZE: every part of the chosen unit's exoskeleton except Asst_Shadow is replaced by
        // a copy of one randomly chosen part.
        debugPanelTab.AddToggableCustomView("GOLEMIZE", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "GOLEMIZE";
          var units = Stage.instance.units.Where(unit => !unit.states.IsOn("DEAD")).ToList();
          var activeUnit = Stage.instance.initiative.ActiveUnit;
          var unitDropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(unitDropdown);
          unitDropdown.dropdown.options =  units.Select(unit => unit.Name).ToList();
          unitDropdown.dropdown.SelectItem(units.IndexOf(activeUnit));
          unitDropdown.title.text = "Unit";
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            var unit = units[unitDropdown.dropdown.value];
            var exoSkeleton  = unit.unitView.GetComponentInChildren<ExoSkeletonData>();
            // LoadParts is called before parts is read. UnityEngine Random.Range with ints
            // excludes the maximum, so the index stays below Count.
            exoSkeleton.LoadParts();
            var allParts = exoSkeleton.parts;
            var randomPart = allParts[Random.Range(0, allParts.Count)];
            // Iterates over a copy of the parts list, so changes made to exoSkeleton.parts during
            // replacement do not disturb the loop.
            foreach (var part in exoSkeleton.parts.ToList())
            {
              if (part.name == "Asst_Shadow") continue;
              var copyPart = randomPart.Clone();
              copyPart.name = part.name;
              // Each clone takes the replaced part's name and has the original vertices copied
              // into it from index 0, so its vertex array must be at least as long as the
              // original's.
              part.vertices.CopyTo(copyPart.vertices, 0);
              exoSkeleton.ReplacePart(copyPart);
            }
          });
          return debugPanelItemContainer.gameObject;
        });
        {
          // Each of these three blocks makes a toggle button for one static flag. The title is
          // formatted from the current value; a press flips the flag and rewrites the pressed
          // button's text, which the handler receives as its parameter.
          var titleTemplate = "FIX\nORDER\n{0}";
          debugPanelTab.genericPanel.AddButton(
            string.Format(titleTemplate, ProjectileViewComponent.hardFixSorting),
            _ =>
            {
              ProjectileViewComponent.hardFixSorting = !ProjectileViewComponent.hardFixSorting;
              _.Text.text = string.Format(titleTemplate, ProjectileViewComponent.hardFixSorting);
            }
          );
        }
        {
          var titleTemplate = "TUTORIAL\nNew\nMASK\n{0}";
          debugPanelTab.genericPanel.AddButton(
            string.Format(titleTemplate, CheatDebugController.USE_NEW_TUTORIAL_MASK),
            _ =>
            {
              CheatDebugController.USE_NEW_TUTORIAL_MASK = !CheatDebugController.USE_NEW_TUTORIAL_MASK;
              _.Text.text = string.Format(titleTemplate, CheatDebugController.USE_NEW_TUTORIAL_MASK );
            }
          );
        }
        {
          var titleTemplate = "TakeOverAI\n{0}";
          debugPanelTab.genericPanel.AddButton(
            string.Format(titleTemplate, Stage.TakeOverAICheat),
            _ =>
            {
              Stage.TakeOverAICheat = !Stage.TakeOverAICheat;
              _.Text.text = string.Format(titleTemplate, Stage.TakeOverAICheat );
            }
          );
        }

        // Anim NoLoop: the animation list starts as just NONE. The unit handler is assigned after
        // the initial SelectItem, so the list stays NONE until a unit is picked.
        debugPanelTab.AddToggableCustomView("Anim\nNoLoop", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          
          var units = Stage.instance.units.Where(unit => !unit.states.IsOn("DEAD")).ToList();
          var activeUnit = Stage.instance.initiative.ActiveUnit;
          var unitDropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(unitDropdown);
          unitDropdown.dropdown.options =  units.Select(unit => unit.Name).ToList();
          unitDropdown.dropdown.SelectItem(units.IndexOf(activeUnit));
          unitDropdown.title.text = "Unit";
          
          var animDropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(animDropdown);
          animDropdown.title.text = "Anims";
          animDropdown.dropdown.options =  new List<string> { "NONE" };
          // Picking a unit loads that unit's animation names and resets the animation choice to
          // the first entry.
          unitDropdown.dropdown.onSelectItem = (i) =>
          {
            var animations = units[i].unitView.masterAnimationController.GetAnimationNames();
            animDropdown.dropdown.options = animations;
            animDropdown.dropdown.value = 0;
          };
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            // Plays the animation whose name is selected on the selected unit; the name is passed
            // to PlayAnimation as it is, even when it is NONE.
            var anim = animDropdown.dropdown.options[animDropdown.dropdown.value];
            var unit = units[unitDropdown.dropdown.value];
            unit.unitView.PlayAnimation(anim);
          });
          return debugPanelItemContainer.gameObject;
        });
        {
          // The turn view is built right away and added as a plain custom view, not a toggleable
          // one. The label's title object is destroyed and its width fixed at 240.
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.name = "Turn";
          DebugPanelDataItemLabel turnNumberLabel = DebugPanelHelper.Label();
          Destroy(turnNumberLabel.title.gameObject);
          turnNumberLabel.layoutElement.preferredWidth = 240f;
          turnNumberLabel.text.color = Color.white;
          debugPanelItemContainer.AddItem(turnNumberLabel);
          var format = "Turn:{0}";
          // The turn number is read through null-conditional calls; when the logic or context is
          // null, string.Format receives null and the label shows just Turn:.
          debugPanelItemContainer.updateAction = (DebugPanelItemContainer container) =>
          {
            turnNumberLabel.text.text = string.Format(
              format,
              MetagameManager.instance.EncounterManager.EncounterLogic?.encounterContext?.GetInt("turnNumber")
            );  
          };
          debugPanelTab.AddCustomView("TURN", debugPanelItemContainer.gameObject);
          // The update is run once right after the view is added, so the label holds a value
          // before the panel first refreshes it.
          debugPanelItemContainer.updateAction(debugPanelItemContainer);
        }
        debugPanelTab.AddToggableCustomView("Zoom", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          {
            var zoomItem = DebugPanelHelper.Slider();
            zoomItem.title.text = "ZOOM";
            debugPanelItemContainer.AddItem(zoomItem);
            var cameraBase = FindObjectOfType<CameraBase>();
            // The slider range is the camera base's in-game minimum and maximum orthographic size.
            zoomItem.slider.minValue = cameraBase.inGameMinOrthoSize;
            zoomItem.slider.maxValue = cameraBase.inGameMaxOrthoSize;
            zoomItem.slider.onValueChanged.AddListener(((float value) =>
            {
              cameraBase.SetOrthographicSize(value);
              Debug.Log($"SLIDERTEST: {value}");
            }));
            // The listener is attached before the initial value is set, so that assignment calls
            // SetOrthographicSize when it changes the slider's value.
            zoomItem.slider.value = cameraBase.GetComponent<Camera>().orthographicSize;
          }
          return debugPanelItemContainer.gameObject;
        });
      }
      
      {
        DebugPanelTab debugPanelTab = controller.AddTab("DEV2");
        debugPanelTab.AddToggableCustomView("Popup", () =>
        {
          DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
          debugPanelItemContainer.title.text = "Spawn";
          var dropdown = DebugPanelHelper.Dropdown();
          debugPanelItemContainer.AddItem(dropdown);
          // Popup prefabs are the LabelPopUp assets under a fixed folder, listed by name; the
          // chosen name is passed to RaiseMessage.
          IList<LabelPopUp> definitions =
            FXTestbedUtils.GetAssetsWithComponent<LabelPopUp>(
              "Assets/ResourcesBundle/Prefabs/Scenario/Hud/Popups");
          dropdown.dropdown.options = definitions.Select((up) => up.name).ToList();
          var textItem = DebugPanelHelper.String();
          debugPanelItemContainer.AddItem(textItem);
          var slider = DebugPanelHelper.Slider();
          slider.title.text = "Units";
          debugPanelItemContainer.AddItem(slider);
          // The slider picks how many units near the selected point receive the popup; its float
          // value is rounded, so the count runs from 1 to 10.
          slider.slider.minValue = 1;
          slider.slider.maxValue = 10;
          var nextItem = DebugPanelHelper.Button();
          nextItem.title.text = "Text";
          debugPanelItemContainer.AddItem(nextItem);
          nextItem.button.onClick.AddListener(() =>
          {
            var definition = dropdown.dropdown.options[dropdown.dropdown.value];
            foreach (var unit in GetSelectedUnits(Mathf.RoundToInt(slider.slider.value)))
            {
              unit.unitView.RaiseMessage(textItem.text.text, definition);
            }

          });
          var nextItem2 = DebugPanelHelper.Button();
          nextItem2.title.text = "Icon";
          debugPanelItemContainer.AddItem(nextItem2);
          nextItem2.button.onClick.AddListener(() =>
          {
            var definition = dropdown.dropdown.options[dropdown.dropdown.value];
            foreach (var unit in GetSelectedUnits(Mathf.RoundToInt(slider.slider.value)))
            {
              // The typed text is used as a skill icon id. The icon is loaded again inside the
              // loop for each selected unit.
              var sprite = DataHelper.LoadSkillIcon(textItem.text.text);
              unit.unitView.RaiseIconMessage(sprite);
            }
          });
          return debugPanelItemContainer.gameObject;
        });
        debugPanelTab.genericPanel.AddButton(
          "POPUPEPIC",
          _ =>
          {
            // Takes the first unit that GetSelectedUnits returns for a maximum of one; when the
            // filter finds none, nothing is raised.
            var unit = GetSelectedUnits(1).FirstOrDefault();
            if (unit != null)
            {
              PopupManager.Instance.RaiseEpicPopup(unit);
            }
          }
        );
      }
      {
        // The ARENA tab exists only when an arena run is being played at the moment Start runs.
        if (MetagameManager.instance.Player.AdventureManager.IsPlayingArena)
        {
          var debugPanelTab = controller.AddTab("ARENA");
          debugPanelTab.genericPanel.AddButton(
            "SCORE",
            _ =>
            {
              Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress.AdventureSummaryTotal result = MetagameManager.instance.ArenaManager.CalculateScore();
              Debug.Log($"SCORE: {result.total}");
            }
          );

          // One toggle button per configured diversifier. A press adds or removes the
          // diversifier's id in the active list, assigns the list back through the ArenaManager
          // property, and rebuilds the label.
          foreach (var diversifier in MetagameManager.instance.ArenaManager.ArenaDiversifiersConfig.diversifiers)
          {
            debugPanelTab.genericPanel.AddButton(
              ArenaDiversifierText(diversifier),
              _ =>
              {
                var diversifiers = MetagameManager.instance.ArenaManager.ActiveDiversifiers;
                if (diversifiers.Contains(diversifier.id))
                {
                  diversifiers.Remove(diversifier.id);
                }
                else
                {
                  diversifiers.Add(diversifier.id);
                }

                MetagameManager.instance.ArenaManager.ActiveDiversifiers = diversifiers;
                _.Text.text = ArenaDiversifierText(diversifier);
              }
            );
          }
          debugPanelTab.genericPanel.AddButton(
            "",
            _ =>
            {
              
            }
          );
          
          // These four arrays are read by the same index, so entry i of each belongs to the same
          // diversifier and all four must keep the same length and order.
          string[] diversifierWithTelegraph = new[] { "divine_intervention", "fireworks_rain" }; 
          string[] diversifierWithTelegraphText = new[] { "DIVINE", "FIREWORKS" }; 
          string[] targetStateText = new[] { "DIVINEINTERVENTIONTARGET", "FIREWORKSRAINTARGET" }; 
          string[] controlIdText = new[] { "DIVINEINTERVENTIONCONTROL", "FIREWORKSRAINCONTROL" };
          for (int i = 0; i < diversifierWithTelegraph.Length; ++i)
          {
            var diversifierId = diversifierWithTelegraph[i];
            var text = diversifierWithTelegraphText[i];
            var targetState = targetStateText[i];
            var controlId = controlIdText[i];
            // Buttons are made only for diversifiers that are active when the tab is built.
            if (!MetagameManager.instance.ArenaManager.IsDiversifierActive(diversifierId)) continue;
            
            debugPanelTab.genericPanel.AddButton(
              $"{text}\nTELEGRAPH",
              _ =>
              {
                // Every living unit holding the diversifier's target state is set dead with the
                // tag CHEAT before the influence maps are regenerated.
                var heroUnits = Stage.instance.units.Where(unit => unit.states.IsOn(targetState) && !unit.states.IsOn("DEAD"));
                foreach (var heroUnit in heroUnits)
                {
                  heroUnit.SetDeadState(heroUnit, "CHEAT");
                }

                InfluenceMapManager.Instance.Regenerate();
                // The control unit is found through its cinematic id. The telegraph skill id is
                // built from the diversifier id, for example
                // arenaDiversifier_divine_intervention_telegraph, and the control unit is its own
                // target.
                var component = CinematicIdsManagerComponent.Instance.Find(controlId).GetComponent<UnitViewComponent>();
                var controlUnit = component.GetUnit();
                var activityAttackId = "arenaDiversifier_" + diversifierId + "_telegraph";
                var options =new ActivityOptionsAttack()
                {
                  units = new List<Unit>
                  {
                    component.GetUnit()
                  }
                };
            
                controlUnit.UseSkill(activityAttackId, options);
              }
            );
            debugPanelTab.genericPanel.AddButton(
              $"{text}\nAttack",
              _ =>
              {
                // Attack targets the first living unit with the target state and does nothing if
                // there is none. It uses the skill whose id ends in _hit, with that unit as the
                // target.
                var heroUnit = Stage.instance.units.Where(unit => unit.states.IsOn(targetState) && !unit.states.IsOn("DEAD")).FirstOrDefault();
                if (heroUnit == null) return;
                var controlUnit = CinematicIdsManagerComponent.Instance.Find(controlId).GetComponent<UnitViewComponent>().GetUnit();
                var activityAttackId = "arenaDiversifier_" + diversifierId + "_hit";
                var options2 =new ActivityOptionsAttack()
                {
                  units = new List<Unit>
                  {
                    heroUnit
                  }
                };
                
                controlUnit.UseSkill(activityAttackId, options2);
              }
            );
          }
        }
      }
      


    }

    /// <summary>
    /// Returns the units within a circle of range 10 around the point selected in the interface, on
    /// all teams with the good side as the reference team, and at most max of them.
    /// </summary>
    internal static List<Unit> GetSelectedUnits(int max)
    {
      UnitFilter filter = new UnitFilter()
      {
        Kind = AOEKind.RANGE_CIRCLE,
        Range = 10,
        TeamFilter = TeamFilter.TEAM_ALL,
        ReferenceTeam = UnitGroup.GoodSide,
        Max = max
      };
      Vector2 pointSelected = InterfaceDataRepository.instance.PointSelected;
      filter.SetCenter(pointSelected);
      return filter.Filter(Stage.instance.units);
    }

    /// <summary>
    /// Label for an arena diversifier button: a form of its id, a line break, and True or False for
    /// whether the id is in the active list.
    /// </summary>
    internal static string ArenaDiversifierText(ArenaDiversifier arenaDiversifier)
    {
      return
        $"{arenaDiversifier.id.Split('_').ToStringArray()}\n{MetagameManager.instance.ArenaManager.ActiveDiversifiers.Contains(arenaDiversifier.id)}";
    }
    
    

    
    /// <summary>
    /// Adds to the given tab a button that plays one named cinematic. The encounter logic is read
    /// when the button is pressed, not when it is added.
    /// </summary>
    public static void TriggerCinematicButton(DebugPanelTab tab, string buttonText, string cinematicId)
    {
      tab.genericPanel.AddButton(
        buttonText,
        _ =>
        {
          EncounterLogic encounterLogic = MetagameManager.instance.EncounterManager.EncounterLogic;
          var definition = cinematicId;
          var cinematic = encounterLogic.GetCinematic(definition);
          // The queued cinematic is cleared before the lookup result is checked. The panel's
          // visibility is toggled on every press, even when no cinematic is found.
          encounterLogic.queueCinematic = null;
          if (cinematic != null)
          {
            LevelManager.Instance.StartCoroutine(
              LevelManager.Instance.RunCinematicCoroutine(cinematic, false, false));
          }
          tab.panel.ToggleVisibility();
        });
    }

  }
}
