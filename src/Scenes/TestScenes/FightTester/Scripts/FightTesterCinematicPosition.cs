/*
 * Marker component only: FightTesterCase copies these objects' names and positions into the
 * encounter.
 */
using UnityEngine;

namespace Scenes.TestScenes.FightTester.Scripts
{
    public class FightTesterCinematicPosition : MonoBehaviour
    { 
    }
}
