using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Empty base for navigation controllers; every hook is a virtual no-op, so subclasses override
/// only what they need.
/// </summary>
public class UINavController : MonoBehaviour
{
    /// <summary>
    /// Select the Default Selectable object based on the currently selected object, or a predefined default object                      
	/// It should call TrySelectGameObject (so the last known selected object takes precedence)
    /// </summary>
    public virtual void SelectDefaultObject()
    {
    }

    /// <summary>
    /// Raised when an object is selected in this nav controller
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="eventData"></param>
    public virtual void OnSelectEvent(GameObject obj, BaseEventData eventData)
    {
    }

    /// <summary>
    /// Raised when the user uses keyboard Up/Down/Left/Right keys
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="eventData"></param>
    public virtual void OnMoveEvent(GameObject obj, AxisEventData eventData)
    {
    }

    /// <summary>
    /// Raised when a given object is available for selection, children UINavControllers might want to check if it is their object
    /// and select a different object (e.g. inside an optionally active list)
    /// 
    /// This should also be raised when our object becomes visible (when a list item inside a ListView becomes visible after scrolling, for example)
    /// </summary>
    /// <param name="obj"></param>
    public virtual void OnObjectShown(GameObject obj)
    {
    }

    /// <summary>
    /// Raised when a given object becomes unavailable for selection, children UINavControllers that hold that object might want to select a differnt object
    /// 
    /// This should also be raised when our object becomes hidden (when a list item inside a ListView becomes invisible after scrolling)
    /// </summary>
    /// <param name="obj"></param>
    public virtual void OnObjectHidden(GameObject obj)
    {
    }
}
