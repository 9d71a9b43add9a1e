/*
 * Spawns and stops a chosen effect for testing, either at this object's position or on an attach
 * point container found under a given object. Awake resolves the container once, and Spawn uses it
 * to request the full effect and an optional simple effect from the FX manager. Only the full
 * effect's controller is kept, so Stop acts on that one alone. The filter methods list candidate
 * prefabs from one asset folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.Utils;
using Scenes.TestScenes.FXTester;
using UnityEngine;

public class FXTestbedFXMega : MonoBehaviour {
  [NonSerialized] public FXMegaController controller;
  public GameObject attachPointContainerGO;
  public FXMegaController fxMega;
  public FXMegaComponent fxMegaSimple;
  private AttachPointContainer attachPointContainer;

  public FXMegaController DebugFxMega {
    get { return fxMega; }
    set { fxMega = value; }
  }

  private IList<FXMegaController> FXMegaFilter() {
    return FXTestbedUtils.GetAssetsWithComponent<FXMegaController>("Assets/ResourcesBundle/Prefabs/Scenario/FXMega");
  }

  public FXMegaComponent DebugFxMegaSimple {
    get { return fxMegaSimple; }
    set { fxMegaSimple = value; }
  }

  private IList<FXMegaComponent> FXMegaSimpleFilter() {
    // Prefabs that also carry a full controller are excluded, so no prefab appears in both lists.
    return FXTestbedUtils.GetAssetsWithComponent<FXMegaComponent>("Assets/ResourcesBundle/Prefabs/Scenario/FXMega")
      .Where(component => component.GetComponent<FXMegaController>() == null).ToList();
  }

  private void Awake() {
    if (attachPointContainerGO != null) {
      attachPointContainer = attachPointContainerGO.GetComponentInChildren<AttachPointContainer>();
      if (attachPointContainer == null) {
        // The container stays null after the error is logged, so Spawn takes the position path for
        // the full effect.
        Debug.LogErrorFormat("The GO supplied did not have an attachpointcontainer: {0}", attachPointContainerGO.name);
      }
    }
  }

  public bool IsAttachPointContainer(GameObject go) {
    // A null object counts as acceptable, which allows the field to be left empty.
    return go == null || go.GetComponentInChildren<AttachPointContainer>() != null;
  }

  /// <summary>
  /// With no attach point container, the full effect is placed at this object's position. The
  /// simple effect only goes to the container and hooks into the animator events under
  /// attachPointContainerGO; without that object it is not spawned.
  /// </summary>
  public void Spawn() {
    if (fxMega != null) {
      if (attachPointContainer == null) {
        // Only the prefab's name is passed to the manager, not the prefab itself.
        controller = FXManager.Instance.AddFXMegaIndependentToPosition(fxMega.name, transform.position, false);
      }
      else {
        controller = FXManager.Instance.AddFXMegaToAttachPointContainer(fxMega.name, attachPointContainer);
      }
    }
    
    // The simple effect's controller is kept only inside the handler below and is driven by
    // animator events.
    if (fxMegaSimple != null && attachPointContainerGO != null) {
      var simpleController = FXManager.Instance.AddDependingFXMegaToAttachPointContainer(fxMegaSimple.name, attachPointContainer);
      // Each Spawn call adds another subscriber, which forwards every event id to that call's
      // simple controller.
      attachPointContainerGO.GetComponentInChildren<ExoSkeletonAnimator>().animationEvent += id => {
        simpleController.HandleEvent(id);
      };
    }
  }

  public void Stop() {
    // Clearing the reference turns a second Stop call into a no-op.
    if (controller != null) {
      controller.StopFX();
      controller = null;
    }
  }
}
