/*
 * Execute spawns one unparented copy of prefab at the prefab's own position and rotation.
 */
using UnityEngine;

namespace Scenes.TestScenes.FightTester.Scripts
{
    public class FightTesterInstantiateGameObject : MonoBehaviour
    {
        public GameObject prefab;

        public void Execute()
        {
            GameObject.Instantiate(prefab);
        }
    }
}
