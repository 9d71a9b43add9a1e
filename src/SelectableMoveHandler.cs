/*
 * Forwards each UI move event this selectable receives to the scene's UINavController, which is
 * looked up once in Start; moves are ignored when none exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class SelectableMoveHandler : MonoBehaviour, IMoveHandler
{
    private UINavController navController;

    private void Start()
    {
        navController = FindObjectOfType<UINavController>();
    }
    
    public void OnMove(AxisEventData eventData)
    {
        if (navController != null)
        {
            Debug.Log("++++++ SelectableMoveHandler - OnMove");
            navController.OnMoveEvent(gameObject, eventData);
        }
    }
}
