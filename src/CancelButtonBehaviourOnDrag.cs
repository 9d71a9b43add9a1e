/*
 * Toggles a UI button's interactable flag: Cancel re-enables it, SetInteractableFalse disables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CancelButtonBehaviourOnDrag : MonoBehaviour
{
    void Start()
    {
        
    }

    public void Cancel(Button button)
    {
        button.interactable  = true;
    }

    public void SetInteractableFalse(Button button)
    {
        button.interactable = false;
    }
}
