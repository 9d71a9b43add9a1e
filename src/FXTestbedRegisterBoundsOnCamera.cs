/*
 * On Awake, hands this collider to the scene's camera component as its visible bounds.
 */
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Utils.Parallax;
using UnityEngine;

public class FXTestbedRegisterBoundsOnCamera : MonoBehaviour {
  public BoxCollider2D bounds;
  
  public void Awake() {
    var camera = FindObjectOfType<CameraBasicComponent>();
    camera.visibleCameraBounds = bounds;
  }
}
