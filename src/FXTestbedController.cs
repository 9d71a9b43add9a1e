/*
 * Builds a clickable menu of effect test cases and spawns the chosen one. In play mode a coroutine
 * finds the case roots under a shared parent and numbers each by its position. It adds one clone
 * per variant, with that variant executed, then hides every entry. DrawMenu has nothing to show
 * until that load finishes and must be called during an IMGUI pass. It groups buttons by case
 * number, and a click replaces earlier spawned clones with a fresh, active clone and invokes its
 * start action. Board builds a hex grid from the scene's background metadata.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game;
using Scenes.TestScenes.FightTester.Scripts;
using Scenes.TestScenes.FXTester;
using Elrizo.Legends.Utils;
using UnityEngine;

[ExecuteInEditMode]
public class FXTestbedController : MonoSingleton<FXTestbedController> {
  public static string[] SceneFolders = { FXTestbedContentBasePath, "Assets/Scenes/TestScenes/FightTester/Content" };
  public const string FXTestbedContentBasePath = "Assets/Scenes/TestScenes/FXTestbed/Content";
  private List<FXTestbedCaseRoot> baseCases;
  
  private void Start() {
    // Cases load only in play mode, because ExecuteInEditMode also runs Start in the editor.
    if (Application.isPlaying) StartCoroutine(LoadCases());
  }
  
  public HexBoard Board() {
    var bkgDef = FindObjectOfType<EncounterBkgDefinition>();
    // The same fixed offset fills both of the first two HexBoard arguments; hex size comes from
    // the background definition.
    var distance = new Vector2(0.55f, -0.33275f);
    return new HexBoard(distance, distance, bkgDef.boardMetadata.hexWidth, bkgDef.boardMetadata.hexHeight);
  }

  public IEnumerator LoadCases() {
    // Unity treats a yielded float as a one-frame wait, not a timed delay, so other scene objects
    // have started before the search.
    yield return 0.1f;
    
    var template = FindObjectOfType<FXTestbedCaseRoot>();
    // Any one root is enough to locate the parent; every root under that parent, active or not,
    // becomes a case.
    if (template == null) yield break;
    var holder = template.transform.parent;
    var cases = holder.GetComponentsInChildren<FXTestbedCaseRoot>(true).ToList();
    baseCases = new List<FXTestbedCaseRoot>();
    
    for (var i = 0; i < cases.Count; i++) {
      var fxTestbedCase = cases[i];
      fxTestbedCase.caseKind = i;
      baseCases.Add(fxTestbedCase);
      
      var variants = fxTestbedCase.GetComponentsInChildren<FXTestbedCaseVariant>(true).ToList();
      for (var j = 0; j < variants.Count; j++) {
        var variant = variants[j];
        // Each copy clones the whole case with all its variants, and only the variant at index j
        // in the copy is executed. For example, a case "Fire" with variants "A" and "B" yields
        // "Fire", "Fire-A" and "Fire-B", all sharing one caseKind.
        var copy = Instantiate(fxTestbedCase, holder);
        copy.name = fxTestbedCase.name + "-" + variant.name;
        // This assumes the copy lists its variants in the same order as the original, so index j
        // finds the matching one.
        var newVariant = copy.GetComponentsInChildren<FXTestbedCaseVariant>(true).ToList()[j];
        newVariant.Execute();
        copy.variantIndex = j;
        copy.caseKind = i;
        baseCases.Add(copy);
      }
    }
    
    // Entries stay hidden as templates; DrawMenu spawns clones of them.
    foreach (var baseCase in baseCases) baseCase.gameObject.SetActive(false);
  }

  public void DrawMenu() {
    if (baseCases == null || baseCases.Count == 0) return;

    FXTestbedCaseRoot selected = null;

    GUILayout.BeginVertical();
    // Copies are added right after their base, so entries of one kind sit together and a kind
    // change starts a new vertical group.
    var currentCaseKind = baseCases[0].caseKind;
    foreach (var variant in baseCases) {
      if (variant.caseKind != currentCaseKind) {
        GUILayout.EndVertical();
        currentCaseKind = variant.caseKind;
        GUILayout.BeginVertical();
      }
      if(GUILayout.Button(variant.name)) {
        selected = variant;
      }
    }

    GUILayout.EndVertical();
    
    if (selected != null) {
      // Only objects flagged as cloned are destroyed, so the hidden templates remain available.
      foreach (var gameObj in FindObjectsOfType<FXTestbedCaseRoot>()) {
        if (gameObj.cloned) Destroy(gameObj.gameObject);
      }
      // The template is inactive, so the clone is activated before its start action runs.
      var newCase = Instantiate(selected, selected.transform.parent);
      newCase.cloned = true;
      newCase.gameObject.SetActive(true);
      newCase.startAction.Invoke();
    }
  }
}
