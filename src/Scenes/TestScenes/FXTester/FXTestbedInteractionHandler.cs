using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FXTester
{
    /// <summary>
    /// Fires events on mouse input. Is currently configured to help us debug how
    /// cinematic animations play within various hex grid configurations.
    /// </summary>
    public class FXTestbedInteractionHandler : MonoBehaviour
    {
        /// <summary>
        /// -1 disables polling; Execute can still be called directly.
        /// </summary>
        public int mouseButton;
        public UnityEvent action;
        public Transform movable;
        
        public void Update()
        {
            // GetMouseButton is true every held frame, so Execute repeats while the button is
            // down.
            if (mouseButton != -1 && Input.GetMouseButton(mouseButton))
            {
                Execute();
            }
        }
        public void Execute()
        {
            if (movable != null)
            {
                Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Snaps the mouse world point to the centre of the board cell under it.
                Point dest = FXTestbedController.Instance.Board().PointToCenter(mousePosition);
                movable.transform.position = dest;
            }

            action.Invoke();
        }        
    }
}
