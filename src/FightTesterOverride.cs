/*
 * Persistent singleton that holds the fight test cases placed under it. It forwards encounter
 * overrides, start customization and restarts to the selected case. That case is the first active
 * child case, or the first case if none is active. Every case loads its data, and all the others
 * are deactivated.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using Scenes.TestScenes.FightTester.Scripts;
using UnityEngine;

public class FightTesterOverride : MonoSingleton<FightTesterOverride>
{
    [System.NonSerialized]
    public FightTesterCase fightCase;
    [System.NonSerialized]
    public List<FightTesterCase> fightCases;
    
    protected override void OnAwake() {
        // Keeps this object, and the selected case, alive across scene loads.
        DontDestroyOnLoad(gameObject);
        LoadData();
    }
    
    public void LoadData() {
        fightCases = GetComponentsInChildren<FightTesterCase>(true).ToList();
        fightCase = fightCases.FirstOrDefault(fc => fc.gameObject.activeInHierarchy);
        if (fightCase == null) {
          // Throws if there are no child cases at all.
          fightCase = fightCases[0];
        }
        
        foreach (var fc in fightCases) {
          fc.LoadData();
          if (fc != fightCase) {
            fc.gameObject.SetActive(false);
          }
        }
    }
    
    public void Override(EncounterDefinition encounterDefinition) {
      // Effects are preloaded before the case applies its override.
      FXManager.Instance.Preload();
      fightCase.Override(encounterDefinition);
    }

    public void ExecuteStartCustomization() {
      fightCase.ExecuteStartCustomization();
    }

    public void RestartCase() {
      fightCase.OverrideSavegame();
      LevelManager.Instance.RestartEncounter();
    }
}
