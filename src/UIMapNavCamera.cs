/*
 * Drives the map camera from a virtual pointer while the nav controller is in POINTER state. A
 * touch double-tap-and-drag, or the gamepad zoom buttons or axis, change the orthographic size.
 * Otherwise the pointer pans the camera in one of two modes chosen by a user setting.
 * Counter-pointer mode maps the pointer's screen fraction onto the map collider bounds, while
 * border mode nudges the camera when the pointer nears an edge. After a zoom, the virtual mouse is
 * moved to the camera's place so the following pan frame does not jump.
 */
using Elrizo.Legends.View.TV;
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMapNavCamera : MonoBehaviour
{
    /// <summary>
    /// Gamepad zoom counts only for the current frame, because Update resets the flag first.
    /// </summary>
    public bool ZoomActive =>  (zoomPhase == 3 || gamepadZoomFlag);
    
    bool useCounterPointerPanMode = true;
    float zoomSpeed = 1.0f;
    /// <summary>
    /// Negative, so an upward drag (positive delta y) shrinks the orthographic size and zooms in.
    /// </summary>
    float zoomTouchSpeed = -0.1f;
    float zoomTapTime = -1.0f;
    /// <summary>
    /// Seconds, measured from the first tap's touch-down.
    /// </summary>
    float zoomTimeWindow = 0.5f;
    /// <summary>
    /// 0.15 makes the outer 15% of the screen on each side the border-pan zone.
    /// </summary>
    float borderPanFactor = 0.15f;
    float panSpeed = 2f;
    
    // internals
    NewMapCamera newMapCamera;
    UIMapNavController navController;
    BoxCollider2D mapCollider;
    GameControllerBaseInput gameControllerInput;
    Camera cam;
    /// <summary>
    /// False on skipped frames and when touch zoom ends. The first active frame in counter mode
    /// then syncs the virtual mouse to the camera instead of moving the camera.
    /// </summary>
    bool active;
    int zoomPhase; // 0=none, 1=first tap (down), 2=first tap (up), 3=second tap (down) [confirmed zoom mode]
    bool gamepadZoomFlag;

    private void Start()
    {
        newMapCamera = FindObjectOfType<NewMapCamera>();
        navController = FindObjectOfType<UIMapNavController>();
        gameControllerInput = FindObjectOfType<GameControllerBaseInput>(true);
        cam = GetComponent<Camera>();
        // Read from persisted user settings, defaulting to counter-pointer mode.
        useCounterPointerPanMode = Elrizo.Legends.Services.Persistence.UserSettings.Get("useCounterPointerPanMode", true);
    }

    private void Update()
    {
        gamepadZoomFlag = false;
        if (newMapCamera == null || !newMapCamera.draggingAllowed || newMapCamera.heroMovingToQuest
            || navController == null || navController.State != UIMapNavController.NavState.POINTER
            || gameControllerInput == null)
        {
            active = false;
            return;
        }

        // Fetched lazily and retried each frame; the camera stays inactive until a collider
        // exists.
        if (mapCollider == null)
            mapCollider = GetComponent<LeanConstrainToBox2D>().mapCollider2d;
        if (mapCollider == null)
        {
            active = false;
            return;
        }

        Vector2 inMousePos = gameControllerInput.mousePosition;
        float halfHeight = cam.orthographicSize;
        float halfWidth = cam.orthographicSize * cam.aspect;
        Bounds bounds = mapCollider.bounds;
        Vector3 worldPos = cam.ScreenToWorldPoint(inMousePos);
        float delta = Time.unscaledDeltaTime;
        // Inverse of the counter-pointer mapping. For example, a camera a quarter of the way
        // across the bounds puts the virtual mouse at 0.25 × Screen.width.
        System.Action setMouseToCameraPosition = () =>
        { // when max zoom/orthosize is reached, the value plateaus - no need for extra check
            float relX = (transform.localPosition.x - bounds.min.x) / bounds.size.x;
            float relY = (transform.localPosition.y - bounds.min.y) / bounds.size.y;
            float x = relX * Screen.width;
            float y = relY * Screen.height;
            gameControllerInput.VirtualMousePosition = new Vector2(x, y);
        };

        float zoom = 0;
        bool forcedNonTouchZoom = false;
        if (Input.touchCount == 1)
        {
            Touch t = Input.touches[0];
            // handle double tap with pinch down
            if (t.type != TouchType.Indirect)
            {
                zoomPhase = 0;
                zoomTapTime = -1f;
            }

            switch (t.phase)
            {
                case TouchPhase.Began:
                    // Example: first down at t=10.0 and up at 10.2 (phase 2). A second down at
                    // 10.4 is within 0.5 and enters zoom mode, but at 10.6 it would not.
                    if (zoomPhase == 2 && Time.time - zoomTapTime <= zoomTimeWindow)
                    {
                        zoomPhase = 3;
                        gameControllerInput.ZoomPointerEnabled = true;
                        break;
                    }
        
                    // New touches are ignored while a sequence is already pending.
                    if (zoomPhase != 0)
                        break;
        
                    zoomPhase = 1;
                    zoomTapTime = Time.time;
                    break;
                case TouchPhase.Ended:
                    // zoomPhase stays 3 here; the timeout branch below resets it once the touch
                    // has lifted.
                    if (zoomPhase == 1 && Time.time - zoomTapTime <= zoomTimeWindow)
                        zoomPhase = 2;
                    else if (zoomPhase == 3)
                    {
                        // zoom mode ended. Next MoveMouse() will not keep counter movement
                        active = false;
                        gameControllerInput.ZoomPointerEnabled = false;
                    }
                    break;
                case TouchPhase.Moved:
                    // Dragging during the first tap cancels the double tap.
                    if (zoomPhase == 1)
                        zoomPhase = 0;
                    else if (zoomPhase == 3)
                    {
                        float amount = t.deltaPosition.y;
                        zoom = amount * zoomTouchSpeed * delta;
                    }
                    break;
                case TouchPhase.Canceled:
                    zoomPhase = 0;
                    gameControllerInput.ZoomPointerEnabled = false;
                    break;
            }
        }

        // zoom mode timed out
        else if (zoomPhase != 0 && Time.time - zoomTapTime > zoomTimeWindow)
        {
            zoomPhase = 0;
            zoomTapTime = -1f;
            gameControllerInput.ZoomPointerEnabled = false;
        }
        else // gamepad input
        {
            float gamepadAmount = 0f;
            // ZoomIn gives a negative amount, which shrinks the orthographic size.
            if (Input.GetButton("ZoomIn"))
                gamepadAmount = -1.0f;
            else if (Input.GetButton("ZoomOut"))
                gamepadAmount = 1.0f;
            else
                gamepadAmount = Input.GetAxis("Zoom");
            if (!Mathf.Approximately(gamepadAmount, 0f))
            {
                // Scaled by the current zoom, so the change is proportional. For example, zoom 10
                // × amount 1 × speed 1 × 0.016s gives +0.16.
                zoom = newMapCamera.zoom * gamepadAmount * zoomSpeed * delta;
                forcedNonTouchZoom = true;
                gamepadZoomFlag = true;
            }
        }
        
        if (zoomPhase == 3 || forcedNonTouchZoom)
        {
            // The clamped value is kept both in NewMapCamera and in the camera, so the two stay
            // equal.
            zoom = Mathf.Clamp(newMapCamera.zoom + zoom, newMapCamera.zoomMin, newMapCamera.zoomMax);
            newMapCamera.zoom = zoom;
            cam.orthographicSize = zoom;
            setMouseToCameraPosition();
        }

        // Panning is suppressed while any tap sequence is pending or a gamepad zoom happened, so
        // zooming does not also drag the map.
        if (zoomPhase != 0 || forcedNonTouchZoom)
            return;

        if (useCounterPointerPanMode)
        {
            if (!active)
                setMouseToCameraPosition();
            else
            {
                // Example: pointer at mid-screen places the camera at the centre of the bounds.
                float relX = inMousePos.x / Screen.width;
                float relY = inMousePos.y / Screen.height;
                transform.localPosition = new Vector3(
                    bounds.min.x + relX * bounds.size.x,
                    bounds.min.y + relY * bounds.size.y);
            }
        }
        else
        {
            float x = 0;
            float y = 0;
            // Each axis is tested separately. With a factor of 0.15 the two zones of an axis
            // cannot overlap.
            if (inMousePos.x < borderPanFactor * Screen.width)
                x = -1f;
            if (inMousePos.x > (1f - borderPanFactor) * Screen.width)
                x = 1f;
            if (inMousePos.y < borderPanFactor * Screen.height)
                y = -1f;
            if (inMousePos.y > (1f - borderPanFactor) * Screen.height)
                y = 1f;
            if (x != 0 || y != 0)
            {
                // panSpeed is world units per second per axis, so a diagonal pan moves √2 times
                // faster.
                transform.localPosition =
                    transform.localPosition +
                    new Vector3(x, y, 0) * panSpeed * delta;
            }
        }

        // Marks the camera as under pointer control, so the next counter-mode frame follows the
        // pointer.
        active = true;
    }
}
