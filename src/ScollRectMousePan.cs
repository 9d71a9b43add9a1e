/*
 * Pans a ScrollRect through the MousePan base class. UpdatePan runs only while the scroll rect has
 * no velocity, and each delta is added to the normalized position, clamped to 0..1 on both axes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScollRectMousePan : MousePan {
	ScrollRect scrollRect;
	RectTransform rectTransform;

    // Use this for initialization
    void Start() {
        scrollRect = GetComponent<ScrollRect>();
		rectTransform = scrollRect.GetComponent<RectTransform>();
        // On desktop, clamped movement without inertia stops content at its edges and where a drag
        // ends.
        if(SystemInfo.deviceType == DeviceType.Desktop)
        {
            scrollRect.movementType = ScrollRect.MovementType.Clamped;
            scrollRect.inertia = false;
        }
    }
    
    void Update() {
        if(scrollRect.velocity.sqrMagnitude == 0f)
        {
            UpdatePan();
        }
    }

    protected override void UpdatePosition(Vector3 delta) {
        var normalizedPosition = scrollRect.normalizedPosition + new Vector2(delta.x, delta.y);
        normalizedPosition.x = Mathf.Clamp01(normalizedPosition.x);
        normalizedPosition.y = Mathf.Clamp01(normalizedPosition.y);
        scrollRect.normalizedPosition = normalizedPosition;
	}
}
