/*
 * Keeps a cinematic camera framed on a chosen set of units plus extra fixed points. Unit views are
 * added per unit group, and each one is dropped again when an entity-removed event names its unit.
 * Each LateUpdate, while CameraAdjust is on, it first lets CameraBase finish any drag adjustment.
 * Only after that does it re-center on the followed positions. Turning CameraAdjust off kills
 * tweens on the camera transform and stops shaking.
 */
using DG.Tweening;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(CameraBase))]
public class CinematicCamera : MonoBehaviour
{

    /// <summary>
    /// Unit views being framed; entries may be destroyed objects, so readers filter out nulls.
    /// </summary>
    private List<UnitViewComponent> cinematicUnits = new List<UnitViewComponent>();
    public CameraBase cameraBase;
    private bool cameraAdjust = false;
    /// <summary>
    /// Extra world points that are framed together with the followed units on every adjustment.
    /// </summary>
    public List<Vector3> otherPointsToFrame;
    /// <summary>
    /// Holds the last result of AdjustDraggingCamera, so drag adjustment keeps running after the
    /// drag ends until it reports it has stopped.
    /// </summary>
    private bool stillMoving = false;

    public bool CameraAdjust
    {
        get
        {
            return cameraAdjust;
        }
        set
        {
            cameraAdjust = value;
            if (!cameraAdjust)
            {
                cameraBase.transform.DOKill();
                cameraBase.shaking = false;
            }
        }
    }

    void Awake()
    {
        
    }

    void Start()
    {
        cameraBase = GetComponent<CameraBase>();
    }

    public void OnEnable() {
        Events.instance.AddListener<EntityRemovedEvent>(EntityRemovedHandler);

    }

    

    public void OnDisable() {
        Events.instance.RemoveListener<EntityRemovedEvent>(EntityRemovedHandler);
    }


    public void EntityRemovedHandler(EntityRemovedEvent theEvent)
    {
        if(theEvent.entity is Unit)
        {
            cinematicUnits.Remove(((Unit)(theEvent.entity)).unitView);
        }
    }

    public void AddUnitGroupToFollow(UnitGroup group)
    {
        // Only living units of the group that have a view without an FXMegaComponent are followed;
        // calling this again for the same group adds the same views a second time.
        List<UnitViewComponent> unitsToAdd = Stage.instance.units.Where((g)=>g.unitGroup == group && !g.states.IsOn("DEAD") && g.unitView != null && g.unitView.GetComponent<FXMegaComponent>() == null).Select((g)=>g.unitView).ToList();
        if (unitsToAdd != null)
        {
            cinematicUnits.AddRange(unitsToAdd);
        }
    }

    public void ClearUnitGroupsToFollow()
    {
        cinematicUnits.Clear();
    }

    private void LateUpdate()
    {
        if (cameraAdjust)
        {
            // Drag adjustment runs while dragging is allowed, or after a drag has ended and the
            // camera has not yet settled.
            if (cameraBase.draggingAllowed || (!cameraBase.IsDragging() && stillMoving))
            {
                stillMoving = cameraBase.AdjustDraggingCamera();
            }
            // Automatic framing waits until dragging is disallowed and drag movement has settled,
            // so it never fights the drag adjustment.
            if (!cameraBase.draggingAllowed && !stillMoving)
            {
                // Unity's null check also catches destroyed views, so a unit removed without an
                // event is skipped rather than read.
                List<Vector3> positions = cinematicUnits.Where((component)=>component != null).Select((g) => g.transform.position).ToList();
                positions.AddRange(otherPointsToFrame);
                CenterCameraOnPoints(positions);
            }
        }
    }

    public void CenterCameraOnPoints(List<Vector3> positions)
    {
        // An empty list leaves the camera untouched, and the camera moves only when the bounding
        // box center falls outside the camera window.
        if (positions.Count > 0)
        {
            Rect rect = cameraBase.CalculateTargetsBoundingBox(positions);

            if (cameraBase.NeedToCenterCamera(rect.center, cameraBase.cameraWindow))
            {
                cameraBase.KeepTargetsOnCamera(positions, cameraBase.cameraWindow, MonoSingleton<CameraBase>.Instance.FAST_SPEED);
            }
        }
    }

    public Tweener CenterCameraOnPointsDefiningTween(List<Vector3> positions, float time, CameraWindow window)
    {
        if (positions.Count > 0)
        {
            // Running tweens and shaking are stopped first so the new move starts from the current
            // position; the tween CameraBase keeps is returned so callers can chain on it, or null
            // when there are no positions.
            cameraBase.transform.DOKill();
            cameraBase.shaking = false;
            cameraBase.KeepTargetsOnCamera(positions, window, time);
            return cameraBase.reusableTween;
        }

        return null;
    }

    public void CenterCameraPosition(Vector3 position)
    {
        // The camera's z is kept, and the result is clamped to encounter limits only when
        // CameraBase has that check enabled.
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        if (cameraBase.checkEncounterLimits)
        {
            transform.position = cameraBase.ClampTargetCameraPosition(transform.position);
        }
    }
}
