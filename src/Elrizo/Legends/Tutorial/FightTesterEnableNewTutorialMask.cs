/*
 * Copies the inspector flag useNewMask into the global tutorial-mask switch each time Execute is
 * called.
 */
namespace Elrizo.Legends.Tutorial
{
    using UnityEngine;

    public class FightTesterEnableNewTutorialMask : MonoBehaviour
    {
        public bool useNewMask = true;

        public void Execute()
        {
            CheatDebugController.USE_NEW_TUTORIAL_MASK = useNewMask;
        }
    } 
}
