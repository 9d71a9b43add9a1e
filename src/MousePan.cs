/*
 * Edge-scrolling base for desktop: UpdatePan checks whether the mouse rests in a border band of
 * the window and passes a per-frame translation to the abstract UpdatePosition that subclasses
 * implement. IsPanning reports whether the last call moved.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public abstract class MousePan : MonoBehaviour {

    [SerializeField]
    protected float borderSize = 0.05f;
    [SerializeField]
    protected float speed = 4f;

    private bool isPanning;
    public bool IsPanning
    {
        get
        {
            return isPanning;
        }
    }

    public virtual void UpdatePan()
    {
        // Reset first so IsPanning is false on frames that return early.
        isPanning = false;

        if (SystemInfo.deviceType != DeviceType.Desktop)
            return;

        // If middle mouse is down/dragging pan operation has priority
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
            return;

        Vector3 mousePos = Input.mousePosition;
        mousePos.x /= Screen.width;
        mousePos.y /= Screen.height;

        // Calc a horizontal/vertical border depending on which is smaller
        float horzBorder = Screen.width * borderSize;
        float vertBorder = Screen.height * borderSize;
        // Both bands use the smaller size so they are equally wide in pixels: 1920x1080 at 0.05
        // gives 54 px each.
        horzBorder = vertBorder = Mathf.Min(horzBorder, vertBorder);

        // Convert to UV space
        horzBorder /= Screen.width;
        vertBorder /= Screen.height;

        // Outside window
        if (mousePos.x < 0f || mousePos.x > 1f || mousePos.y < 0f || mousePos.y > 1f)
            return;

        Vector3 delta = Vector3.zero;

        // Left
        if (mousePos.x < horzBorder)
            delta.x = -1f;
        // Right
        else if (mousePos.x > 1f - horzBorder)
            delta.x = 1f;

        // Down
        if (mousePos.y < vertBorder)
            delta.y = -1f;
        // Up
        else if (mousePos.y > 1f - vertBorder)
            delta.y = 1f;

        // Unscaled time keeps panning working when the time scale is 0.
        float deltaTime = Time.unscaledDeltaTime;
        Vector3 translate = delta * speed * deltaTime;

        if (translate.sqrMagnitude > 0)
        {
            isPanning = true;
            UpdatePosition(translate);
        }
    }

    protected abstract void UpdatePosition(Vector3 delta);
}
