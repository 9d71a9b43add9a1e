using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Touch;
using UnityEngine;

/// <summary>
/// Makes an object touchable: a press that its TouchEvaluator accepts is handed to the
/// DelegatedTouch components on the same object, and the end of that touch is reported to those
/// that claimed it. Objects nearer the camera (lower z) are asked first, and one whose claiming
/// component swallows touches hides the press from the objects behind it. Disabling the component
/// cancels its touch.
/// </summary>
public class TouchBehaviour : MonoBehaviour
{
    private static readonly List<TouchBehaviour> active = new List<TouchBehaviour>();
    private static int lastDispatchFrame = -1;

    private TouchEvaluator evaluator;
    private DelegatedTouch[] delegates;
    private readonly List<DelegatedTouch> touchOwners = new List<DelegatedTouch>();
    private IronTouch currentTouch;

    void Awake()
    {
        evaluator = GetComponent<TouchEvaluator>();
        delegates = GetComponents<DelegatedTouch>();
    }

    void OnEnable()
    {
        active.Add(this);
    }

    void OnDisable()
    {
        active.Remove(this);
        if (currentTouch != null)
        {
            foreach (var owner in touchOwners)
            {
                owner.EndTouchCanceled(currentTouch);
            }
            ClearTouch();
        }
    }

    void Update()
    {
        Camera camera = Camera.main;
        if (camera == null)
            return;

        Vector2 screenPosition = Input.mousePosition;
        Vector2 worldPosition = camera.ScreenToWorldPoint(Input.mousePosition);

        // The first behaviour to update in a frame with a new press dispatches it for all of them.
        if (Input.GetMouseButtonDown(0) && lastDispatchFrame != Time.frameCount)
        {
            lastDispatchFrame = Time.frameCount;
            DispatchBegin(screenPosition, worldPosition);
            return;
        }

        if (currentTouch != null && !Input.GetMouseButton(0))
        {
            currentTouch.screenPosition = screenPosition;
            currentTouch.worldPosition = worldPosition;
            bool inside = evaluator.EvaluateTouch(worldPosition);
            foreach (var owner in touchOwners)
            {
                if (inside)
                    owner.EndTouch(currentTouch);
                else
                    owner.EndTouchOutsideBounds(currentTouch);
            }
            ClearTouch();
        }
    }

    private static void DispatchBegin(Vector2 screenPosition, Vector2 worldPosition)
    {
        foreach (var behaviour in active.OrderBy(b => b.transform.position.z).ToList())
        {
            if (behaviour.TryBegin(new IronTouch(0, screenPosition, worldPosition)))
                break;
        }
    }

    /// <summary>
    /// True when a claiming component swallows the touch.
    /// </summary>
    private bool TryBegin(IronTouch touch)
    {
        if (evaluator == null || !evaluator.EvaluateTouch(touch.worldPosition))
            return false;

        bool swallow = false;
        foreach (var touchDelegate in delegates)
        {
            if (!touchDelegate.ShouldEvaluateTouch())
                continue;
            if (touchDelegate.BeginTouch(touch))
            {
                touchOwners.Add(touchDelegate);
                swallow |= touchDelegate.SwallowTouches();
            }
        }
        if (touchOwners.Count > 0)
            currentTouch = touch;
        return swallow;
    }

    private void ClearTouch()
    {
        currentTouch = null;
        touchOwners.Clear();
    }
}
