/*
 * Runs the inherited UpdatePan each LateUpdate, but only while the fight hasn't ended, the active
 * unit isn't AI, no draggable button is pressed, and the pointer isn't over UI. CameraBase must
 * also be neither dragging nor tweening. Each step is clamped to CameraBase's limits and marks
 * that the player took control.
 */
using Elrizo.Legends.Controller.Game.Activities;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CameraBase))]
public class CameraBaseMousePan : MousePan {
    CameraBase cameraBase;
    bool fightEnded;

    void Start() {
        cameraBase = GetComponent<CameraBase>();

        fightEnded = false;

    }

    void OnEnable() {

        // Cleared on each enable, so a reused component pans again in a new fight.
        fightEnded = false;
        Elrizo.Legends.Events.instance.AddListener<Elrizo.Legends.Model.Game.FightEnded>(OnFightEnded);
    }

    void OnDisable() {
        Elrizo.Legends.Events.instance.RemoveListener<Elrizo.Legends.Model.Game.FightEnded>(OnFightEnded);
    }

    void OnFightEnded(Elrizo.Legends.Model.Game.FightEnded e) {
        fightEnded = true;
    }

    void LateUpdate() {

        var _unitActive = Elrizo.Legends.Model.Game.Stage.instance?.initiative?.ActiveUnit;

        if ((!fightEnded && _unitActive != null) &&
            !_unitActive.isAI &&
            !InterfaceDataRepository.instance.isButtonPressedDraggable &&
            cameraBase != null &&
            !cameraBase.isDragging &&
            !cameraBase.IsMoving() &&
            !EventSystem.current.IsPointerOverGameObject()) {
            UpdatePan();
        }
    }

    protected override void UpdatePosition(Vector3 delta) {
        transform.position = cameraBase.ClampTargetCameraPosition(transform.position + delta);
        if (cameraBase != null) {
            cameraBase.loseControlToDragging = true;
        }
    }
}
