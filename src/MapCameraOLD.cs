/*
 * Drives an orthographic camera over a 2D map whose bounds come from the map image's
 * BoxCollider2D. Init must be called first: it scales the default size for the screen aspect,
 * derives the zoom limits from the map size and places the camera on the hero icon. Each
 * LateUpdate, unless cinematic mode is on, it either handles a one-finger drag with damped inertia
 * plus pinch zoom, or tweens the camera to keep the hero inside a central window while the hero
 * travels to a quest. The camera moves made here are passed through ClampTargetCameraPosition,
 * directly or in tween updates, so the view edges stay inside the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Lean.Touch;
using UnityEngine.EventSystems;

public class MapCameraOLD : MonoBehaviour
{
    public Transform mapImageTransform;
    private BoxCollider2D mapCollider2d;
    [HideInInspector]
    public bool draggingFinger;
    public Transform heroIcon;
    public float cameraZoomValue = 30f;
    public bool changedSortOrder = true;
    public bool dragCameraEnabled=true;
    public float orthoSizeMax;
    public float orthoSizeMin;
    public float orthoSizeDefault;
    public List<Vector3> targets = new List<Vector3>();
    public bool draggingAllowed = true;
    public bool heroMovingToQuest;

    private Camera camera;
    private List<ParallaxLayer> parallaxLayers = new List<ParallaxLayer>();
    private Vector3 remainingDelta;
    private bool zooming;
    private Vector3 centerOfZoom;
    private float distance;
    private bool stillMoving;
    [HideInInspector]
    public bool inCinematicMode;
    private Tweener reusableTween;

    private void OnEnable()
    {
        // Releasing a finger clears draggingFinger; OnDisable removes the handler so a disabled
        // camera gets no finger events.
        LeanTouch.OnFingerUp += OnFingerUp;
    }

    private void OnDisable()
    {
        LeanTouch.OnFingerUp -= OnFingerUp;
        // Completing jumps a pending CenterOnPosition move to its end instead of leaving the
        // camera partway.
        if (reusableTween != null)
        {
            reusableTween.Complete();
        }
    }

    /// <summary>
    /// Must run before the camera is driven, since mapCollider2d, which ClampTargetCameraPosition
    /// reads, is only assigned in StartDelayed.
    /// </summary>
    public void Init()
    {
        AwakeDelayed();
        StartDelayed();
    }

    private void AwakeDelayed()
    {
        camera = GetComponent<Camera>();
        float idealAspect = 16f / 9f;
        // Divides by the actual-to-16:9 aspect ratio, so wider screens get a smaller size: at 2:1
        // the ratio is 1.125 and a default of 9 becomes 8.
        orthoSizeDefault /= (camera.aspect / idealAspect);
        orthoSizeMin /= (camera.aspect / idealAspect);
        orthoSizeMax /= (camera.aspect / idealAspect);
        camera.orthographicSize = orthoSizeDefault;
    }

    private void StartDelayed()
    {
        parallaxLayers.AddRange(FindObjectsOfType<ParallaxLayer>());

        mapCollider2d = mapImageTransform.GetComponent<BoxCollider2D>();
        Bounds spriteBound = mapCollider2d.bounds;

        // Replaces the aspect-scaled min and max from AwakeDelayed with limits derived from the
        // map size, so only orthoSizeDefault keeps that scaling.
        SetMaxMinOrthosizeCamera();
        
        camera = transform.GetComponent<Camera>();

        if (changedSortOrder)
        {
            // Sorting transparent sprites along the world Y axis draws sprites higher on the map
            // behind lower ones.
            camera.transparencySortMode = TransparencySortMode.CustomAxis;
            camera.transparencySortAxis = new Vector3(0, 1, 0);
        }


        Vector3 targetPos = Vector3.zero;

        if (heroIcon != null)
        {
            targetPos = heroIcon.position;
        }

        // Starts on the hero, or at the world origin when there is no hero icon, clamped into the
        // map.
        transform.position = ClampTargetCameraPosition(targetPos);
    }

    public bool IsDragging()
    {
        return LeanGesture.GetScreenDelta().sqrMagnitude > 0f;
    }

    bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    public bool AdjustDraggingCamera()
    {
        // Returning false here also ends any inertial coasting, because LateUpdate stores the
        // result in stillMoving.
        if (!draggingAllowed || EventSystem.current.IsPointerOverGameObject() || IsPointerOverUIObject() || zooming)
        {
            return false;
        }

        var beforePosition = transform.localPosition;

        // A running centering or hero-follow tween is killed so the finger takes over the camera.
        if (DOTween.IsTweening(transform))
        {
            transform.DOKill();
        }

        var delta = LeanGesture.GetWorldDelta(LeanTouch.GetFingers(false, false, 1), 100.0f, camera);
        if (delta != Vector3.zero)
        {
            draggingFinger = true;
        }

        transform.position -= delta * 1f;

        // The finger move is banked in remainingDelta and only the factor share of it is applied
        // below, the rest carrying into later frames as inertia.
        remainingDelta += (transform.localPosition - beforePosition);

        // At 60 fps the factor is about 0.25, so a 1-unit drag moves the camera 0.25 now and
        // leaves 0.75 to coast.
        var factor = LeanTouch.GetDampenFactor(17f, Time.deltaTime);

        var newRemainingDelta = Vector3.Lerp(remainingDelta, Vector3.zero, factor);

        // Net effect: the camera ends at beforePosition plus remainingDelta times factor.
        transform.localPosition = beforePosition + remainingDelta - newRemainingDelta;

        transform.position = ClampTargetCameraPosition(transform.position);

        remainingDelta = newRemainingDelta;

        // Vector3 inequality is approximate, so the geometric decay counts as finished once the
        // leftover is tiny.
        return remainingDelta != Vector3.zero;
    }

    public void PinchZoom()
    {
        List<LeanFinger> fingers = LeanTouch.GetFingers(false, false, 2);

        if (fingers != null)
        {
            // The ratio multiplies the orthographic size: 1 keeps it, 0.9 turns size 10 into 9
            // before clamping.
            float pinchScale = LeanGesture.GetPinchRatio(fingers, 1);

            if (pinchScale > 0)
            {
                if (!zooming)
                {
                    zooming = true;
                }
                
                var finalCenter = LeanGesture.GetScreenCenter(fingers);

                // The world point under the pinch center is recorded; each tween update then
                // shifts the camera by how far that point drifted, keeping it under the fingers.
                Vector3 mousePositionBefore = Camera.main.ScreenToWorldPoint(finalCenter);


                float newSize = camera.orthographicSize * pinchScale;
                // Each frame restarts a 0.05 s size tween, so killing the last one stops them
                // stacking.
                camera.DOKill();
                camera.DOOrthoSize(Mathf.Clamp(newSize, orthoSizeMin, orthoSizeMax), 0.05f).SetEase(Ease.InOutSine).OnUpdate(() => {
                    
                    Vector3 mousePositionAfter = Camera.main.ScreenToWorldPoint(finalCenter);
                    camera.transform.Translate(-(mousePositionAfter - mousePositionBefore));
                    transform.position = ClampTargetCameraPosition(transform.position);

                });
                
            }
            else
            {
                if(zooming)
                {
                    zooming = false;
                }
            }
        }
        else
        {
            zooming = false;
            // Without a pinch the size is re-clamped into the limits and the position kept inside
            // the map while it settles; this runs on every such frame.
            camera.DOOrthoSize(Mathf.Clamp(camera.orthographicSize, orthoSizeMin, orthoSizeMax), 0.05f).SetEase(Ease.Linear).OnUpdate(() => {

                transform.position = ClampTargetCameraPosition(transform.position);

            });
        }
    }

    public void SetCinematicMode(bool isCinematic)
    {
        inCinematicMode = isCinematic;
    }

    public void LateUpdate()
    {
        if (inCinematicMode)
        {
            return;
        }

        

        // Drag handling runs while fingers move (unless the hero travels or dragging is disabled),
        // or after release while inertia remains.
        if ((IsDragging() && !heroMovingToQuest && dragCameraEnabled) || (!IsDragging() && stillMoving))
        {
            stillMoving = AdjustDraggingCamera();
            PinchZoom();
        }
        else if (!heroMovingToQuest && dragCameraEnabled)
        {
            PinchZoom();
        }
        else if (heroMovingToQuest && !DOTween.IsTweening(transform) && NeedToCenterCamera(heroIcon.position, new CameraWindow(0.4f, 0.4f, 0.6f, 0.6f)))
        {
            var delay = 0.3f;
            var speed = 1.3f;
            KeepTargetOnCamera(heroIcon.position, new CameraWindow(0.4f, 0.4f, 0.6f, 0.6f), speed, delay);
        }
    }

    public void KeepTargetOnCamera(Vector3 pos, CameraWindow window, float speed, float delay = 0.3f)
    {
        
        Vector3 localTarget = camera.WorldToViewportPoint(new Vector3(pos.x, pos.y, -10));

        float targetX = 0;
        float targetY = 0;

        // Measures how far the target lies outside the window in viewport units; inside the window
        // the offset is 0.
        if (localTarget.x > window.maxX)
        {
            targetX = localTarget.x - (window.maxX);
        }
        else if (localTarget.x < (window.minX))
        {
            targetX = localTarget.x - (window.minX);
        }
        else
        {
            targetX = 0;
        }

        if (localTarget.y > (window.maxY))
        {
            targetY = localTarget.y - (window.maxY);
        }
        else if (localTarget.y < (window.minY))
        {
            targetY = localTarget.y - (window.minY);
        }
        else
        {
            targetY = 0;
        }        

        // Shifting the viewport center by that offset puts the target on the window edge: at x 0.8
        // with maxX 0.6 the center moves to 0.7 and the hero ends at 0.6.
        Vector3 vMoveTo = camera.ViewportToWorldPoint(new Vector3(0.5f + targetX, 0.5f + targetY, 0f));

        vMoveTo = ClampTargetCameraPosition(new Vector3(vMoveTo.x, vMoveTo.y, -10));
        // The speed argument is the tween duration in seconds.
        transform.DOMove(vMoveTo, speed).SetDelay(delay);
        
    }

    public void SetMaxMinOrthosizeCamera()
    {
        float width = Screen.width;
        float height = Screen.height;
        float screenRatio = width/height;
        Bounds spriteBound = mapCollider2d.bounds;

        float mapWidth = spriteBound.size.x;
        float mapHeight = spriteBound.size.y;

        // A tall map caps the size so the view width equals the map width.
        if (mapWidth < mapHeight)
        {
            orthoSizeMax = mapWidth / (2f * (camera.aspect));
            orthoSizeMin = orthoSizeMax / 2;
        }
        else
        {
            // A wide map starts from half its height, then lowers the cap if that view would be
            // wider than the map: a 40x20 map at 16:9 gives width 35.6, so max 10 and min 5.
            float tempOrtho = mapHeight / 2;
            float tempWidth = screenRatio * tempOrtho;
            float calculatedWidth = 2 * tempWidth;
            orthoSizeMax = tempOrtho;

            if (calculatedWidth > spriteBound.size.x)
            {
                orthoSizeMax = 0.5f * (spriteBound.size.x / screenRatio);
            }
            orthoSizeMin = orthoSizeMax / 2;
        }


    }

    public void CenterOnPosition(Vector2 position, bool withTween = true)
    {
        if (withTween)
        {
            // Kept so OnDisable can finish it.
            reusableTween = transform.DOMove(ClampTargetCameraPosition(position), 0.55f).SetEase(Ease.OutSine);
        }
        else
        {
            transform.position = ClampTargetCameraPosition(position);
        }
    }

    public bool NeedToCenterCamera(Vector2 pos, CameraWindow cameraWindow)
    {
        Vector3 vObjectViewPos = camera.WorldToViewportPoint(pos);

        // The 0.4 to 0.6 window used by LateUpdate is the middle fifth of the screen on each axis.
        if (vObjectViewPos.x < (cameraWindow.minX) || vObjectViewPos.x > (cameraWindow.maxX) || vObjectViewPos.y < (cameraWindow.minY) || vObjectViewPos.y > (cameraWindow.maxY))
        {
            return true;
        }
        return false;
    }

    public Vector3 ClampTargetCameraPosition(Vector3 pos)
    {
        // Falls back to the main camera when called before Init has assigned one.
        if (camera == null)
        {
            camera = Camera.main;
        }
        // Half extents of the view: size 5 at 16:9 gives halfX 8.9, so on a map from x -20 to 20
        // the center is kept within -11.1 to 11.1.
        float halfY = (camera.orthographicSize);
        float halfX = (camera.orthographicSize * camera.aspect);

        Bounds spriteBounds = mapCollider2d.bounds;
        float minY = spriteBounds.min.y;
        float maxY = spriteBounds.max.y;
        float minX = spriteBounds.min.x;
        float maxX = spriteBounds.max.x;

        // Z is always forced to -10, whatever the input.
        return new Vector3(Mathf.Clamp(pos.x,(minX + halfX), (maxX - halfX)), Mathf.Clamp(pos.y, (minY + halfY), (maxY - halfY)), -10);
    }

    public void OnFingerUp(LeanFinger finger)
    {
        if (draggingFinger)
        {
            draggingFinger = false;
        }
    }

    public Rect CalculateTargetsBoundingBox(List<Vector3> targets)
    {
        float minX, maxX, minY, maxY;

        // A single target yields a zero-size rect; an empty list skips the loop and returns
        // infinite bounds.
        if(targets.Count == 1)
        {
            Vector3 singleTarget = targets[0];
            return Rect.MinMaxRect(singleTarget.x, singleTarget.y, singleTarget.x, singleTarget.y);
        }

        minX = Mathf.Infinity;
        maxX = -Mathf.Infinity;
        minY = Mathf.Infinity;
        maxY = -Mathf.Infinity;

        foreach(Vector3 target in targets)
        {
            minX = Mathf.Min(minX, target.x);
            minY = Mathf.Min(minY, target.y);
            maxX = Mathf.Max(maxX, target.x);
            maxY = Mathf.Max(maxY, target.y);
        }

        return Rect.MinMaxRect(minX, minY, maxX, maxY);
    }

    public Tweener CameraZoomMap(float size, Vector2 pos, float time, Action onComplete)
    {
        // Position and size tween over the same time; the size tween's updates clamp the position
        // against the current size.
        camera.transform.DOMove((Vector3)pos, time).OnUpdate(() => {

        });

        return camera.DOOrthoSize(size, time).OnUpdate(() => {

            camera.transform.position = ClampTargetCameraPosition(camera.transform.position);

        }).OnComplete(() => {
            // On completion remaining position tweens are killed before onComplete, which must not
            // be null.
            camera.transform.DOKill();
            onComplete.Invoke();
        });
    }
}
