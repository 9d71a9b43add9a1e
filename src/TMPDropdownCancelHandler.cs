using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(TMP_Dropdown))]
public class TMPDropdownCancelHandler : EventTrigger
{
    private bool isOpen;
    public override void OnSelect(BaseEventData eventData)
    {
        // Selection coming back after the list closes marks it closed.
        isOpen = false;
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        isOpen = true;
    }

    public override void OnCancel(BaseEventData eventData)
    {
        // TMPro.DropDown doesn't fire anything to eventtrigger when a menu closes. It bubbles the cancel up hierachy, close menu and fires cancel on itself
        // to work around this we can check in OnDeselect if it's been deselected by moving to something else
        if(!isOpen)
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.cancelHandler);
    }
}
