/*
 * Execute sets the static Stage.TakeOverAICheat flag to true. Nothing here sets it back.
 */
using Elrizo.Legends.Model.Game;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FightTester.Scripts
{
    public class FightTesterTakeOverAI : MonoBehaviour
    {
        public void Execute()
        {
            Stage.TakeOverAICheat = true;
        }
    }
}
