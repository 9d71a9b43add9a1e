/*
 * Sends a cancel on this toggle up the parent's hierarchy, so the nearest enclosing cancel handler
 * reacts instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleCancelHandler : EventTrigger
{
    public override void OnCancel(BaseEventData eventData)
    {
        ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.cancelHandler);   
    }
}
