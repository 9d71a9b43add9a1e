/*
 * Drives an orthographic camera singleton with DOTween. KeepTargetsOnCamera and ZoomOnAction tween
 * the transform toward points, SetOrthographicSize and the zoom methods tween the ortho size, and
 * AdjustDraggingCamera applies dampened touch drags. Placements are passed through
 * ClampTargetCameraPosition, which keeps the view inside cameraLimits, so limits should be set
 * before movement starts. Shared flags coordinate these paths: shaking blocks follow moves while a
 * shake owns the transform, unitZoomed marks an action zoom until its restore tween completes, and
 * a FightEnded event can switch off clamping and the helper cameras' adjustment.
 */
using UnityEngine;
using System;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Lean.Touch;
using System.Collections.Generic;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Utils;

/// <summary>
/// The clamp delegates inside tweens reach the component through
/// MonoSingleton&lt;CameraBase&gt;.Instance rather than through this.
/// </summary>
public class CameraBase : MonoSingleton<CameraBase> {
    /// <summary>
    /// Follow tween from KeepTargetsOnCamera, kept so that a running move is retargeted with
    /// ChangeEndValue instead of starting a second DOMove.
    /// </summary>
    [HideInInspector]
    public Tweener reusableTween = null;

    /// <summary>
    /// Ortho size tween from SetOrthographicSize(Rect), retargeted the same way while it plays.
    /// </summary>
    [HideInInspector]
    public Tweener reusableOrthoSizeTweener = null;

    [HideInInspector]
    Tweener reusableShakeTween = null;

    public GameObject ground;

    public Boolean unitZoomed = false;

    /// <summary>
    /// Captured only on the first ZoomOnAction of a zoom, so repeated zooms keep the size that
    /// CancelZoomOnActiveUnit returns to.
    /// </summary>
    float preZoomOrthoSize;

    /// <summary>
    /// Sizes are authored for a 16:9 screen; Awake rescales the zoom, min and cinematic sizes
    /// through AdjustedOrtoSize, but not the max size.
    /// </summary>
    public float inGameMinOrthoSize;
    public float cinematicOrthoSize;
    public float inGameZoomOrthoSize;
    public float inGameMaxOrthoSize;

    /// <summary>
    /// These are tween durations in seconds, so a smaller value moves faster.
    /// </summary>
    public float SLOW_SPEED = 0.8f;
    public float FAST_SPEED = 0.6f;
    public float VERY_FAST_SPEED = 0.3f;
    [SerializeField]
    public List<Vector3> targets;

    public bool checkEncounterLimits = true;
    public bool IsInterruptible {
        get {
            return !unitZoomed && !shaking;
        }
    }

    public void SetCameraWindow(CameraWindow cameraWindow) {
        this.cameraWindow = cameraWindow;
    }

    public bool shaking = false;
    Camera camera = null;

    public GameplayCamera gameplayCamera;
    public CinematicCamera cinematicCamera;

    CinematicManagerComponent cinematicManager;


    // Objetos de delimitação para o posicionamento de câmera
    public Bounds cameraLimits;

    /// <summary>
    /// Viewport-space rectangle; with every bound at 0.5 it collapses to the screen center, so any
    /// point off center counts as outside.
    /// </summary>
    public CameraWindow cameraWindow = new CameraWindow(0.5f, 0.5f, 0.5f, 0.5f);


    public Vector3 confirmButtonPosition;

    Camera mainCamera;
    Rect cameraLimitsRect;
    Rect thisRect;
    /// <summary>
    /// When true, ClampTargetCameraPosition drops the horizontal margin and lets the camera center
    /// reach the limit edges.
    /// </summary>
    public bool extendEncounterLimitsWidth;
    [HideInInspector]
    public float orthoSizeMax;
    [HideInInspector]
    public float orthoSizeMin;

    public bool loseControlToDragging = false;
    public bool isDragging = false;
    public bool draggingAllowed = false;

    /// <summary>
    /// Reused list returned by NeedToCenterCamera(List); its contents are replaced on every call,
    /// so callers must not keep it.
    /// </summary>
    private List<Vector3> pointsMustView = new List<Vector3>();

    public DG.Tweening.Ease cameraEase = Ease.OutCubic;

    public Bounds GetCameraLimits() {
        return cameraLimits;
    }

    /// <summary>
    /// Only widens the bounds; extendEncounterLimitsWidth is not recomputed here.
    /// </summary>
    public void GrowCameraLimits(Bounds encounterLimits) {
        cameraLimits.Encapsulate(encounterLimits);
    }

    /// <summary>
    /// Compares half the view width with half the limits width. Example: ortho size 5 at aspect
    /// 16/9 gives 8.89, which exceeds extents.x 8, so the flag is set.
    /// </summary>
    public void SetCameraLimits(Bounds limits) {
        float widthInWorldUnits = mainCamera.orthographicSize * mainCamera.aspect;
        cameraLimits = limits;

        if (widthInWorldUnits > limits.extents.x) {
            extendEncounterLimitsWidth = true;
        } else {
            extendEncounterLimitsWidth = false;
        }
    }

    /// <summary>
    /// mainCamera has to be assigned before the AdjustedOrtoSize calls, because they read its
    /// aspect; the camera then starts at the cinematic size.
    /// </summary>
    new void Awake() {
        camera = GetComponent<Camera>();

        mainCamera = Camera.main;
        inGameZoomOrthoSize = AdjustedOrtoSize(inGameZoomOrthoSize);
        inGameMinOrthoSize = AdjustedOrtoSize(inGameMinOrthoSize);
        cinematicOrthoSize = AdjustedOrtoSize(cinematicOrthoSize);

        camera.orthographicSize = cinematicOrthoSize;
    }
    /// <summary>
    /// Scales by the ratio of 16:9 to the current aspect, keeping the horizontal extent. Example: 5
    /// at 4:3 (aspect 1.333) gives 5 / 0.75 = 6.67, while at 16:9 it stays 5.
    /// </summary>
    public float AdjustedOrtoSize(float referenceOrthoSize) {
        float referenceAspect = 1.777777777777778f;
        float adjustedOrthSize = referenceOrthoSize / ((mainCamera.aspect) / referenceAspect);
        return adjustedOrthSize;
    }
    new void Start() {
        cinematicManager = MonoSingleton<CinematicManagerComponent>.Instance;
        gameplayCamera = GetComponent<GameplayCamera>();
        cinematicCamera = GetComponent<CinematicCamera>();


        // The cinematic camera adjusts only when a cinematic manager exists and the level runs
        // cinematics; otherwise the gameplay camera does.
        if (cinematicManager != null && LevelManager.Instance.runCinematics) {
            gameplayCamera.CameraAdjust = false;
            cinematicCamera.CameraAdjust = true;
        } else {
            gameplayCamera.CameraAdjust = true;
            if (cinematicCamera != null) {
                cinematicCamera.CameraAdjust = false;
            }
        }
    }

    void OnEnable() {

        Elrizo.Legends.Events.instance.AddListener<FightEnded>(FightEndedHandler);

        // Paired with the removals in OnDisable, so a disabled camera receives neither fight nor
        // finger events.
        LeanTouch.OnFingerUp += OnFingerUp;
    }

    void OnDisable() {
        Elrizo.Legends.Events.instance.RemoveListener<FightEnded>(FightEndedHandler);
        LeanTouch.OnFingerUp -= OnFingerUp;
    }

    /// <summary>
    /// Clears isDragging on any finger lift; loseControlToDragging stays set.
    /// </summary>
    public void OnFingerUp(LeanFinger finger) {
        isDragging = false;
    }
    public bool IsShaking {
        get {
            return shaking;
        }
    }
    /// <summary>
    /// Pauses every tween on the transform, shakes for 0.3 s, and on completion clears the flag and
    /// resumes the paused tweens; a call made during a shake is ignored.
    /// </summary>
    public void ShakeCamera() {
        if (shaking) return;

        transform.DOPause();
        shaking = true;
        if (reusableShakeTween == null || !reusableShakeTween.IsPlaying()) {
            reusableShakeTween = transform.DOShakePosition(.3f, new Vector3(1, .2f, 0), 35, 90f).OnComplete(delegate {
                shaking = false;
                transform.DOPlay();
            });
        }
    }

    void OnDrawGizmos() {
    }

    /// <summary>
    /// Draws a line to each target and, for an active follow tween, its start (blue) and end
    /// (green) points.
    /// </summary>
    void OnDrawGizmosSelected() {
        var saved = Gizmos.color;
        Gizmos.color = Color.red;

        foreach (var target in targets) {
            Gizmos.DrawLine(transform.position.WithZ(0), target);
            Gizmos.DrawSphere(target, 0.3f);
        }

        if ((reusableTween != null) && reusableTween.IsActive()) {
            var _tween = reusableTween as TweenerCore<Vector3, Vector3, VectorOptions>;

            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(_tween.startValue.WithZ(0), _tween.endValue.WithZ(0));

            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(_tween.startValue.WithZ(0), 0.3f);
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(_tween.endValue.WithZ(0), 0.3f);
        }
        Gizmos.color = saved;
    }

    /// <summary>
    /// One target gives a zero-size rect at that point. Example: (1,2) and (4,-1) give min (1,-1),
    /// max (4,2) and center (2.5,0.5). An empty list leaves the infinities in place.
    /// </summary>
    public Rect CalculateTargetsBoundingBox(List<Vector3> targets) {
        if (targets.Count == 1) {
            var _target = targets[0];

            return Rect.MinMaxRect(_target.x, _target.y, _target.x, _target.y);
        }

        float min_x = float.PositiveInfinity;
        float max_x = float.NegativeInfinity;
        float min_y = float.PositiveInfinity;
        float max_y = float.NegativeInfinity;

        foreach (var target in targets) {
            min_x = Mathf.Min(min_x, target.x);
            min_y = Mathf.Min(min_y, target.y);

            max_x = Mathf.Max(max_x, target.x);
            max_y = Mathf.Max(max_y, target.y);
        }

        return Rect.MinMaxRect(min_x, min_y, max_x, max_y);
    }


    public void SetOrthographicSize(float size) {
        camera.orthographicSize = size;
    }

    /// <summary>
    /// Projects the box's bottom-right corner to the viewport and fits by width when its x is at
    /// least its y, or else by height. Example: width 20 at aspect 2 gives 5. The result is clamped
    /// to the in-game min and max sizes.
    /// </summary>
    public void SetOrthographicSize(Rect boundingBox) {

        var newOrthographicSize = camera.orthographicSize;

        var bc_x = new Vector3(boundingBox.x + boundingBox.width, boundingBox.y, 0);

        var _test_point = camera.WorldToViewportPoint(bc_x);
        if (_test_point.x >= _test_point.y) {
            newOrthographicSize = Mathf.Abs(boundingBox.width) / camera.aspect / 2;
        } else {
            newOrthographicSize = Mathf.Abs(boundingBox.height) / 2;
        }

        var _min = Mathf.Clamp(newOrthographicSize, inGameMinOrthoSize, inGameMaxOrthoSize);

        // The clamp reruns on every update because its margins depend on the ortho size, which
        // changes as the tween plays.
        if (reusableOrthoSizeTweener == null || !reusableOrthoSizeTweener.IsPlaying()) {
            reusableOrthoSizeTweener = camera.DOOrthoSize(_min, SLOW_SPEED).SetDelay(0.0f).OnUpdate(
                delegate {
                    camera.transform.position = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(camera.transform.position);
                }
            );
        } else {
            reusableOrthoSizeTweener.ChangeEndValue(_min, true).OnUpdate(delegate {
                camera.transform.position = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(camera.transform.position);
            });
        }
    }

    /// <summary>
    /// Outside means beyond any edge of the window in viewport coordinates; the Vector2 is taken at
    /// z 0.
    /// </summary>
    public bool NeedToCenterCamera(Vector2 pos, CameraWindow cameraWindow) {
        var _testPosition = mainCamera.WorldToViewportPoint(pos);
        if (_testPosition.x < cameraWindow.minX
            || _testPosition.x > cameraWindow.maxX
            || _testPosition.y < cameraWindow.minY
            || _testPosition.y > cameraWindow.maxY
        ) {
            return true;
        }
        return false;
    }

    public List<Vector3> NeedToCenterCamera(List<Vector3> pointsToView, CameraWindow cameraWindow) {
        pointsMustView.Clear();
        for (int i = 0; i < pointsToView.Count; i++) {
            if (NeedToCenterCamera(pointsToView[i], cameraWindow)) {
                pointsMustView.Add(pointsToView[i]);
            }
        }
        return pointsMustView;
    }

    /// <summary>
    /// For each target, measures how far its viewport point lies beyond the window and finds the
    /// camera center that would bring it just back to the edge, then averages these centers.
    /// Targets inside the window contribute the current center, which slows the move.
    /// </summary>
    public void KeepTargetsOnCamera(List<Vector3> positions, CameraWindow window, float speed, float delay = 0.3f) {
        if (shaking) {
            Debug.Log("BUG: KeepTargetsOnCamera but was shaking");
            return;
        }

        var _persuit_targets = new List<Vector3>();

        foreach (var _target in positions) {

            var _viewport_point = mainCamera.WorldToViewportPoint(new Vector3(_target.x, _target.y, -10f));

            float center_x = 0f, center_y = 0f;
            // Example: window maxX 0.7 and target at 0.9 give 0.2, so centering on viewport x 0.7
            // shifts the target onto 0.7.
            if (_viewport_point.x > window.maxX) {
                center_x = _viewport_point.x - window.maxX;
            } else if (_viewport_point.x < window.minX) {
                center_x = _viewport_point.x - window.minX;
            } else {
                center_x = 0.0f;
            }

            if (_viewport_point.y > window.maxY) {
                center_y = _viewport_point.y - window.maxY;
            } else if (_viewport_point.y < window.minY) {
                center_y = _viewport_point.y - window.minY;
            } else {
                center_y = 0.0f;
            }

            _persuit_targets.Add(mainCamera.ViewportToWorldPoint(new Vector3(0.5f + center_x, 0.5f + center_y, 0)));
        }

        var center_position = Vector3.zero;
        foreach (var _pt in _persuit_targets) {
            center_position += _pt;
        }
        center_position = center_position / _persuit_targets.Count;


        // Clamping also forces z to -10; without it, the averaged z from ViewportToWorldPoint is
        // kept.
        if (checkEncounterLimits) {
            center_position = ClampTargetCameraPosition(new Vector3(center_position.x, center_position.y, -10f));
        }

        if (reusableTween == null || !reusableTween.IsPlaying()) {
            reusableTween = transform.DOMove(center_position, speed).SetEase(cameraEase);
        } else if ((transform.position - center_position).sqrMagnitude > 0.01f) {
            reusableTween.ChangeEndValue(center_position, true).SetEase(cameraEase);
        }
    }

    void TickCameraMovement() {
        Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo() {
            infoOnly = false,
            isMicroPause = true,
            position = Vector3.zero,
            referenceGameobject = null,
            type = TurnActionController.TickInfoType.FX
        });
    }

    /// <summary>
    /// Keeps half the view height and half the view width between the camera center and the limits,
    /// and forces z to -10. Example: x limits -10..10, ortho size 3 and aspect 2 give a margin of
    /// 6, so x stays in -4..4.
    /// </summary>
    public Vector3 ClampTargetCameraPosition(Vector3 pos) {

        float height = mainCamera.orthographicSize;
        float width = mainCamera.orthographicSize * mainCamera.aspect;

        if (extendEncounterLimitsWidth) {
            width = 0;
        }

        float minY = cameraLimits.min.y;
        float maxY = cameraLimits.max.y;
        float minX = cameraLimits.min.x;
        float maxX = cameraLimits.max.x;

        return new Vector3(
            Mathf.Clamp(pos.x, minX + (width), maxX - (width)),
            Mathf.Clamp(pos.y, minY + (height), maxY - (height)),
            -10f
        );
    }

    /// <summary>
    /// The max is the size whose view width equals the limits width, and the min is two thirds of
    /// it. Example: extents.x 12 at aspect 2 gives 6 and 4.
    /// </summary>
    public void SetMinMaxCameraSize() {
        var _camera_limit = cameraLimits;

        var _aspect = mainCamera.aspect;

        orthoSizeMax = _camera_limit.extents.x / _aspect;
        orthoSizeMin = orthoSizeMax / 1.5f;
    }

    public void ZoomOnAction() {
        if (!unitZoomed) {
            preZoomOrthoSize = camera.orthographicSize;
        }
        unitZoomed = true;
        FadeColorBackground(new Color(0.7f, 0.7f, 0.7f));


        targets.Clear();

        List<Vector3> _targets = new List<Vector3>();
        // The target set is the active unit plus the selected point and selected unit when they
        // exist.
        _targets.Add(Stage.instance.initiative.ActiveUnit.position);
        if (_targets.Count <= 1) {
            if (InterfaceDataRepository.instance.hasPointSelected) {
                _targets.Add(InterfaceDataRepository.instance.PointSelected);
            }

            if (InterfaceDataRepository.instance.selectedUnit != null) {
                _targets.Add(InterfaceDataRepository.instance.selectedUnit.position);
            }
        }

        targets.AddRange(_targets);

        var _bouding_zoom = CalculateTargetsBoundingBox(targets);

        // Killing the transform's tweens also removes a shake before its OnComplete runs, so the
        // flag is cleared by hand.
        DOTween.Kill(transform);
        shaking = false;
        transform.DOMove(ClampTargetCameraPosition(_bouding_zoom.center), VERY_FAST_SPEED).OnUpdate(delegate {
            camera.transform.position = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(camera.transform.position);
        });
        // Kills any ortho tween, such as one from SetOrthographicSize, so that it doesn't compete
        // with the zoom.
        DOTween.Kill(camera);
        camera.DOOrthoSize(inGameZoomOrthoSize, VERY_FAST_SPEED);
    }

    /// <summary>
    /// Restores only the ortho size, not the position. unitZoomed stays true through the delay and
    /// the tween, so IsInterruptible stays false until the restore finishes.
    /// </summary>
    public void CancelZoomOnActiveUnit(float delayTime) {
        if (unitZoomed) {
            FadeColorBackground(Color.white);
            camera.DOOrthoSize(preZoomOrthoSize, VERY_FAST_SPEED * 0.7f).SetDelay(delayTime).OnComplete(
                delegate {
                    unitZoomed = false;
                }
            );
        }
    }

    public void FadeColorBackground(Color color) {
        Elrizo.Legends.Events.instance.Raise(new Elrizo.Legends.View.Game.ZoomOnActionEvent(color, 0.5f));
    }

    /// <summary>
    /// Any group other than BadSide disables the clamping in KeepTargetsOnCamera and the adjustment
    /// on both helper cameras.
    /// </summary>
    public void FightEndedHandler(FightEnded theEvent) {
        if (theEvent.group != Elrizo.Legends.Model.Game.Units.UnitGroup.BadSide) {
            checkEncounterLimits = false;
            if (cinematicCamera != null) {
                cinematicCamera.CameraAdjust = false;
            }
            gameplayCamera.CameraAdjust = false;
        }
    }

    /// <summary>
    /// A RectTransform moves by the delta in anchored space; any other transform is moved through
    /// screen space. A zero delta changes nothing.
    /// </summary>
    public void MoveObject(Transform transform, Vector2 deltaPosition, Camera camera = null) {
        if (transform != null) {
            if (deltaPosition.x != 0.0f || deltaPosition.y != 0.0f) {
                var _rect_transform = transform as RectTransform;
                if (_rect_transform != null) {
                    _rect_transform.anchoredPosition += deltaPosition;
                } else {
                    transform.position = MoveObject(transform.position, deltaPosition, camera);
                }
            }
        }
    }

    /// <summary>
    /// The screen-space z keeps the point's depth, so adding a pixel delta moves the point within
    /// its own plane. Without any camera, the input comes back unchanged.
    /// </summary>
    public Vector3 MoveObject(Vector3 worldPosition, Vector2 deltaPosition, Camera camera = null) {
        if (camera == null) {
            camera = Camera.main;
        }
        if (camera != null) {
            var _screenPosition = camera.WorldToScreenPoint(worldPosition);

            _screenPosition += (Vector3)deltaPosition;

            worldPosition = camera.ScreenToWorldPoint(_screenPosition);
        }
        return worldPosition;
    }

    /// <summary>
    /// Drag movement not yet applied, carried from frame to frame so that drags glide out.
    /// </summary>
    private Vector3 remainingDelta;


    /// <summary>
    /// Kills tweens so the drag owns the transform. The full finger delta is added to
    /// remainingDelta, and only the part that the dampen lerp releases is applied. Example: with 1
    /// unit pending and factor 0.3, this frame moves 0.3 and leaves 0.7. Returns true while motion
    /// remains.
    /// </summary>
    public bool AdjustDraggingCamera() {
        var oldPosition = transform.localPosition;

        if (DOTween.IsTweening(transform)) {
            transform.DOKill();
            shaking = false;
        }

        var _realDelta = LeanGesture.GetWorldDelta(LeanTouch.GetFingers(true, true, 1), 100f, camera);

        if (_realDelta != Vector3.zero) {
            isDragging = true;
            loseControlToDragging = true;
        }

        transform.position -= _realDelta * 1;

        remainingDelta += transform.localPosition - oldPosition;

        var factor = LeanTouch.GetDampenFactor(10.0f, Time.deltaTime);
        var newRemainingDelta = Vector3.Lerp(remainingDelta, Vector3.zero, factor);

        transform.localPosition = oldPosition + remainingDelta - newRemainingDelta;
        transform.position = ClampTargetCameraPosition(transform.position);

        remainingDelta = newRemainingDelta;

        return remainingDelta != Vector3.zero;
    }

    /// <summary>
    /// Unlike the isDragging field, this reads the live screen delta from LeanGesture.
    /// </summary>
    public bool IsDragging() {
        return LeanGesture.GetScreenDelta().sqrMagnitude > 0;
    }

    /// <summary>
    /// Counts only playing tweens, so tweens paused during a shake don't count.
    /// </summary>
    public bool IsMoving() {
        return DOTween.IsTweening(transform, true);
    }
}
