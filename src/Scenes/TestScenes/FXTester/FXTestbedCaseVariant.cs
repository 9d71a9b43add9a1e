/*
 * Execute runs every FXTestbedMoveAction in its children when autoMove is set, then fires
 * customAction. Tweened moves are still running when customAction fires.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FXTester
{
    public class FXTestbedCaseVariant : MonoBehaviour {
        public bool autoMove;
        public UnityEvent customAction;
        public void Execute()
        {
            if (autoMove)
            {
                var moveActions = this.GetComponentsInChildren<FXTestbedMoveAction>();
                foreach (var moveAction in moveActions)
                {
                    moveAction.Execute();
                }
            }

            customAction.Invoke();
        }
    }
}
