/*
 * Runs a map camera with pinch zoom and hero following, with LeanCameraMoveSmooth and
 * LeanConstrainToBox2D fetched in Awake and the map transform handed to the constraint in Init.
 * Init must come after Awake: it scales zoom for the screen aspect, derives zoom limits from the
 * map collider, places the camera on the hero, then applies adventure and store zoom overrides.
 * The zoom field holds the target orthographic size apart from the animating camera value, so
 * pinch steps compound on the target. Each LateUpdate follows the traveling hero or, outside
 * cinematic mode, handles pinch zoom.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View.Metagame;
using UnityEngine;
using DG.Tweening;
using Lean.Touch;
using UnityEngine.EventSystems;
using Elrizo.Legends.Builds;

public class NewMapCamera : MonoBehaviour
{
    [HideInInspector]
    public bool draggingFinger;
    public Transform heroIcon;
    public BoxCollider2D mapCollider2d;
    public Transform mapImageTransform;

    [HideInInspector]
    public LeanCameraMoveSmooth cameraDrag;
    [HideInInspector]
    public LeanConstrainToBox2D cameraConstrain;

    public bool changedSortOrder = true;
    public bool draggingAllowed = true;
    public bool heroMovingToQuest;

    private Camera camera;
    private Vector3 remainingDelta;
    private bool zooming;
    private Vector3 centerOfZoom;
    private float distance;
    private bool stillMoving;
    [HideInInspector]
    public bool inCinematicMode;
    private Tweener reusableTween;
    public float zoom;
    public float zoomMin;
    public float zoomMax;


    public void Awake()
    {
        cameraDrag = GetComponent<LeanCameraMoveSmooth>();
        cameraConstrain = GetComponent<LeanConstrainToBox2D>();
        camera = transform.GetComponent<Camera>();
    }

    public void Init()
    {
        cameraConstrain.Init(mapImageTransform);
        AwakeDelayed();
        StartDelayed();

        // Adventures whose name starts with this prefix begin 1.5 times wider, capped at zoomMax:
        // zoom 6 with max 8 becomes 9, then 8.
        if(MetagameManager.instance.GameManager.CurrentAdventure.StartsWith("wasteland"))
        {
            camera.orthographicSize *= 1.5f;
            zoom *= 1.5f;
            if(zoom > zoomMax)
            {
                camera.orthographicSize = zoom = zoomMax;
            }
        }

        // A build whose store setting matches this name, ignoring case, starts fully zoomed out.
        if (BuildFlavors.config.store.ToLowerInvariant().CompareTo("steam") == 0)
        {
            camera.orthographicSize = zoom = zoomMax;
        }
    }

    private void AwakeDelayed()
    {
        float idealAspect = 16f / 9f;
        // Divides by the actual-to-16:9 aspect ratio; StartDelayed then replaces zoomMin and
        // zoomMax with map-based limits, so zoom may sit outside them until the first pinch clamps
        // it.
        zoom /= (camera.aspect / idealAspect);
        zoomMin /= (camera.aspect / idealAspect);
        zoomMax /= (camera.aspect / idealAspect);
        camera.orthographicSize = zoom;
    }

    private void StartDelayed()
    {
        mapCollider2d = mapImageTransform.GetComponent<BoxCollider2D>();
        SetMaxMinOrthosizeCamera();

        if (changedSortOrder)
        {
            camera.transparencySortMode = TransparencySortMode.CustomAxis;
            camera.transparencySortAxis = new Vector3(0, 1, 0);
        }


        Vector3 targetPos = Vector3.zero;

        if (heroIcon != null)
        {
            targetPos = heroIcon.position;
        }

        // Not clamped to the map here.
        transform.position = targetPos;
    }

    public void SetCinematicMode(bool isCinematic)
    {
        inCinematicMode = isCinematic;
    }

    public void LateUpdate()
    {
        // Hero travel takes priority, so pinch input is ignored then; cinematic mode only blocks
        // pinching.
        if (heroMovingToQuest)
        {
            if (!DOTween.IsTweening(transform) && NeedToCenterCamera(heroIcon.position, new CameraWindow(0.4f, 0.4f, 0.6f, 0.6f)))
            {
                var delay = 0.3f;
                var speed = 1.3f;
                KeepTargetOnCamera(heroIcon.position, new CameraWindow(0.4f, 0.4f, 0.6f, 0.6f), speed, delay);
            }
        }
        else if (!inCinematicMode)
        {
            PinchZoom();
        }
    }

    public void KeepTargetOnCamera(Vector3 pos, CameraWindow window, float speed, float delay = 0.3f)
    {
        
        Vector3 localTarget = camera.WorldToViewportPoint(new Vector3(pos.x, pos.y, -10));

        float targetX = 0;
        float targetY = 0;

        // Offset by which the target lies outside the window; moving the viewport center by it
        // puts the target on the window edge, e.g. x 0.8 with maxX 0.6 ends at 0.6.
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

        Vector3 vMoveTo = camera.ViewportToWorldPoint(new Vector3(0.5f + targetX, 0.5f + targetY, 0f));

        // Only z is fixed to -10; no map clamping is applied here.
        vMoveTo = new Vector3(vMoveTo.x, vMoveTo.y, -10);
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

        if (mapWidth < mapHeight)
        {
            zoomMax = mapWidth / (2f * (camera.aspect));
            zoomMin = zoomMax / 2;
        }
        else
        {
            float tempOrtho = mapHeight / 2;
            float tempWidth = screenRatio * tempOrtho;
            float calculatedWidth = 2 * tempWidth;
            zoomMax = tempOrtho;

            if (calculatedWidth > spriteBound.size.x)
            {
                zoomMax = 0.5f * (spriteBound.size.x / screenRatio);
            }
            zoomMin = zoomMax / 2;
        }


    }

    public void CenterOnPosition(Vector2 position, bool withTween = true)
    {
        if (withTween)
        {
            reusableTween = transform.DOMove(position, 0.55f).SetEase(Ease.OutSine);
        }
        else
        {
            transform.position = position;
        }
    }

    public bool NeedToCenterCamera(Vector2 pos, CameraWindow cameraWindow)
    {
        Vector3 vObjectViewPos = camera.WorldToViewportPoint(pos);

        if (vObjectViewPos.x < (cameraWindow.minX) || vObjectViewPos.x > (cameraWindow.maxX) || vObjectViewPos.y < (cameraWindow.minY) || vObjectViewPos.y > (cameraWindow.maxY))
        {
            return true;
        }
        return false;
    }

    public Tweener CameraZoomMap(float size, Vector2 pos, float time, Action onComplete)
    {
        // The size is clamped but zoom is left as it was, so a later pinch scales from the earlier
        // zoom rather than this size.
        size = Mathf.Clamp(size, zoomMin, zoomMax);

        camera.transform.DOMove(pos, time);

        return camera.DOOrthoSize(size, time).OnComplete(() => {
            onComplete.Invoke();
            
        });
    }

    public void PinchZoom()
    {
        // Fingers that started over UI are ignored, and exactly two are needed.
        List<LeanFinger> fingers = LeanTouch.GetFingers(true, false, 2);
        if (fingers != null &&
            fingers.Count == 2)
        {
            float pinchScale = LeanGesture.GetPinchRatio(fingers, 1);
            if (pinchScale > 0)
            {
                var finalCenter = LeanGesture.GetScreenCenter(fingers);
                // Moves the camera first so the world point under the pinch center stays put as
                // the size changes.
                Translate(pinchScale, finalCenter);

                zoom *= pinchScale;
                zoom = Mathf.Clamp(zoom, zoomMin, zoomMax);
                // Zoom 10 with ratio 0.9 becomes 9, clamped, and a 0.07 s tween eases the camera
                // toward it.
                camera.DOOrthoSize(zoom, 0.07f).SetEase(Ease.Linear);
            }
        }
    }

    protected virtual void Translate(float pinchScale, Vector2 screenCenter)
    {
        if (camera != null)
        {
            Vector3 screenPoint = camera.WorldToScreenPoint(transform.position);
            // Scales the camera's screen position about the pinch center: center 960, pinch 660,
            // ratio 0.9 gives 930.
            screenPoint.x = screenCenter.x + (screenPoint.x - screenCenter.x) * pinchScale;
            screenPoint.y = screenCenter.y + (screenPoint.y - screenCenter.y) * pinchScale;
            transform.position = camera.ScreenToWorldPoint(screenPoint);
        }
        else
        {
            Debug.LogError("Failed to find camera. Either tag your cameras MainCamera, or set one in this component.", this);
        }
    }
}
