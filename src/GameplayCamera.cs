/*
 * Moves the battle camera so the acting unit, its targets, affected units and projectiles stay in
 * view. While targeting is drawn, target candidates are framed as well. Positions come from the
 * turn controller's tick infos each LateUpdate. A PriorityCenter entry switches to encounter
 * framing, with its own window and instant moves. Activity-start, end-of-turn and targeting events
 * clear loseControlToDragging so automatic framing resumes. Setting TakenOver turns adjustment off
 * and clears the camera's targets.
 */
using DG.Tweening;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.View.Hud;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CameraBase))]
public class GameplayCamera : MonoBehaviour
{
    public CameraBase cameraBase;
    private bool cameraAdjust;
    private bool takenOver;
    MousePan mousePan;
    private UnitController unitController;
    private bool stillMoving = false;
    TargetInteractionViewHex targetInteractionHex;

    public bool TakenOver
    {
        get
        {
            return takenOver;
        }
        set
        {
            // Taking over switches adjustment off, and releasing switches it back on.
            takenOver = value;
            CameraAdjust = !value;
        }
    }

    public bool CameraAdjust
    {
        get
        {
            return cameraAdjust;
        }
        set
        {
            cameraAdjust = value;
            // Turning adjustment off kills both position and ortho-size tweens and clears targets,
            // so nothing keeps steering the camera afterward.
            if (!cameraAdjust)
            {
                cameraBase.reusableTween.Kill();
                cameraBase.reusableOrthoSizeTweener.Kill();
                cameraBase.targets.Clear();
            }
        }
    }

    void OnEnable()
    {
        Elrizo.Legends.Events.instance.AddListener<UnitStartedActivity>(UnitStartedSkillHandler);
        Elrizo.Legends.Events.instance.AddListener<UnitEndedActivity>(UnitEndedSkillHandler);
        Elrizo.Legends.Events.instance.AddListener<FightEndTurn>(FightEndTurnHandler);
        Elrizo.Legends.Events.instance.AddListener<UnitTargettingChanged>(StuffChanged);
    }

    void OnDisable()
    {
        Elrizo.Legends.Events.instance.RemoveListener<UnitStartedActivity>(UnitStartedSkillHandler);
        Elrizo.Legends.Events.instance.RemoveListener<UnitEndedActivity>(UnitEndedSkillHandler);
        Elrizo.Legends.Events.instance.RemoveListener<FightEndTurn>(FightEndTurnHandler);
        Elrizo.Legends.Events.instance.RemoveListener<UnitTargettingChanged>(StuffChanged);
    }

    public void UnitStartedSkillHandler(UnitStartedActivity theEvent)
    {
        cameraBase.loseControlToDragging = false;
    }

    void UnitEndedSkillHandler(UnitEndedActivity theEvent)
    {

    }

    void FightEndTurnHandler(FightEndTurn theEvent)
    {
        cameraBase.loseControlToDragging = false;
    }

    void Start()
    {
        cameraBase = GetComponent<CameraBase>();
        mousePan = GetComponent<MousePan>();
        targetInteractionHex = FindObjectOfType<TargetInteractionViewHex>();
    }

    public void LateUpdate()
    {
        if (cameraAdjust)
        {
            // Manual drag adjustment applies only to a dragging human player who is not holding a
            // draggable button. It also continues after release while the camera is still
            // settling. In both cases it runs only while targeting is being rendered.
            if((cameraBase.IsDragging() && Stage.instance.initiative.ActiveUnit.isAI == false && !InterfaceDataRepository.instance.isButtonPressedDraggable) || (!cameraBase.IsDragging() && stillMoving))
            {
                if (targetInteractionHex.rendering)
                {
                    stillMoving = cameraBase.AdjustDraggingCamera();
                }
            }
            // Automatic framing is skipped once a drag has taken control, and while the active
            // unit is flagged as not in the initiative bar.
            if (!cameraBase.loseControlToDragging && !Stage.instance.initiative.ActiveUnit.states.IsOn("NOT_IN_INITIATIVE_BAR"))
            {
                AdjustCamera();
            }
        }
    }

    private void AdjustCamera()
    {
        // Zoom, shake, drag and mouse panning all own the camera, so framing waits until none is
        // active.
        if (!cameraBase.unitZoomed && !cameraBase.shaking && !cameraBase.isDragging && !IsScrolling())
        {
            cameraBase.targets.Clear();

            var tickInfos = ExtractTickInfos(targetInteractionHex.rendering);
            var positions = tickInfos.Item1;
            var isEncounter = tickInfos.Item2;

            if (positions.Count == 0)
            {
                return;
            }

            // In focus-mode navigation the selected point is framed along with the units.
            if (AppleTVFocusModeUtils.useFocusModeNavigation && InterfaceDataRepository.instance.hasPointSelected)
            {
                positions.Add(InterfaceDataRepository.instance.PointSelected);
            }

            cameraBase.targets.AddRange(positions);

            // Encounter framing uses a different camera window than normal framing.
            CameraWindow window = isEncounter ? new CameraWindow(0.5f, 0.5f, 0.5f, 0.5f) : new CameraWindow(0.1f, 0.1f, 0.9f, 0.65f);

            // A non-zero confirm button position means a confirm button is shown. Its position,
            // nudged up by 0.1, replaces the unit targets, or is added to them in focus-mode
            // navigation.
            if (cameraBase.confirmButtonPosition != Vector3.zero)
            {
                if (!AppleTVFocusModeUtils.useFocusModeNavigation)
                {
                    cameraBase.targets.Clear();
                }

                cameraBase.targets.Add(cameraBase.confirmButtonPosition + Vector3.up * 0.1f);
            }

            Rect rect = cameraBase.CalculateTargetsBoundingBox(cameraBase.targets);

            float duration = 0.3f;
            float speed = cameraBase.SLOW_SPEED;
            // Projectile follow, confirm button and encounter framing snap at fast speed with zero
            // duration and kill running tweens. Other cases ease over 0.3 seconds at slow speed.
            if ((InterfaceDataRepository.instance.projectileToFollow != null || cameraBase.confirmButtonPosition != Vector3.zero) || isEncounter)
            {
                duration = 0f;
                speed = cameraBase.FAST_SPEED;
                cameraBase.transform.DOKill();
            }

            var bounds = new List<Vector3>();
            // Only the two corners of the bounding box are tested against the window; an empty
            // result means the camera is left where it is.
            bounds.Add(rect.min); bounds.Add(rect.max);
            var posToAdjust = cameraBase.NeedToCenterCamera(bounds, window);

            if(posToAdjust.Count > 0)
            {
                cameraBase.KeepTargetsOnCamera(posToAdjust, window, speed, duration);
            }
        }
    }

    /// <summary>
    /// Collects positions in tick order. For example, tick infos [ActiveUnit A, Target B,
    /// PriorityCenter C, Target D, PriorityCenter E] give A and B, then clear at C and switch to
    /// encounter mode. D is then ignored and E is added, so the result is ([C, E], true).
    /// Candidates count only when showingTargeting is true and no PriorityCenter has been seen.
    /// </summary>
    private (List<Vector3>, bool) ExtractTickInfos(bool showingTargeting)
    {
        List<TurnActionController.TickInfo> infos = Stage.instance.turnActionController.TickInfos;

        List<Vector3> positions = new List<Vector3>();
        bool isEncounter = false;
        for (int i = 0; i < infos.Count; i++)
        {
            TurnActionController.TickInfo info = infos[i];
            switch (info.type)
            {
                case TurnActionController.TickInfoType.ActiveUnit:
                case TurnActionController.TickInfoType.Target:
                case TurnActionController.TickInfoType.Affected:
                case TurnActionController.TickInfoType.Projectile:
                    if (!isEncounter)
                    {
                        positions.Add(info.position);
                    }
                    break;
                case TurnActionController.TickInfoType.Candidate:

                    if (!isEncounter && showingTargeting)
                    {
                        positions.Add(info.position);
                    }
                    break;
                case TurnActionController.TickInfoType.PriorityCenter:
                    if (!isEncounter)
                    {
                        positions.Clear();
                        isEncounter = true;
                    }
                    positions.Add(info.position);
                    break;
            }
        }
        if (positions.Count == 0)
        {
            return (positions, false);
        }
        return (positions, isEncounter);
    }

    public void StuffChanged(UnitTargettingChanged theEvent)
    {
        // While rendering is disabled a targeting change does not hand control back to automatic
        // framing.
        if (InterfaceDataRepository.instance.disableRender)
        {
            return;
        }

        cameraBase.loseControlToDragging = false;
    }

    private bool IsScrolling()
    {
        // MousePan is optional, so without it the camera is never treated as scrolling.
        return mousePan != null && mousePan.IsPanning;
    }
}
