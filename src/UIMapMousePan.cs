/*
 * Pans the map with the mouse through the MousePan base class, applying each drag delta as a local
 * position offset. A frame is skipped while dragging is disallowed, the hero is moving to a quest,
 * the camera is tweening, or the pointer is over UI.
 */
using DG.Tweening;
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(LeanConstrainToBox2D))]
public class UIMapMousePan : MousePan
{
    private BoxCollider2D mapCollider;
    private NewMapCamera newMapCamera;

    void Start()
    {
        mapCollider = GetComponent<LeanConstrainToBox2D>().mapCollider2d;
        newMapCamera = FindObjectOfType<NewMapCamera>();
    }

    private void Update()
    {
        if (newMapCamera == null || !newMapCamera.draggingAllowed || newMapCamera.heroMovingToQuest ||
            DOTween.IsTweening(newMapCamera.transform, true) || EventSystem.current.IsPointerOverGameObject())
            return;
        UpdatePan();
    }

    protected override void UpdatePosition(Vector3 delta)
    {
        transform.localPosition += delta;
    }
}
