using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Raises onPressAndHold once when a pointer stays pressed on this element for holdTime seconds;
/// releasing or leaving the element earlier cancels it. A disabled component never raises it.
/// </summary>
public class PressAndHold : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public float holdTime = 0.5f;
    public UnityEvent onPressAndHold = new UnityEvent();

    private bool pressed;
    private float pressedTime;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!enabled)
            return;
        pressed = true;
        pressedTime = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pressed = false;
    }

    void OnDisable()
    {
        pressed = false;
    }

    void Update()
    {
        if (!pressed)
            return;
        pressedTime += Time.unscaledDeltaTime;
        if (pressedTime >= holdTime)
        {
            // Fires once per press.
            pressed = false;
            onPressAndHold.Invoke();
        }
    }
}
