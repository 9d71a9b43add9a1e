/*
 * Tooltip content that holds references to a use button and a trash button.
 */
using UnityEngine;

public class UseInfoContent : TooltipContent
{
    public GameObject useButton;
    public GameObject trashButton;

    void Start()
    {
        
    }

    public void SetVisibility()
    {
    }
}
