using Elrizo.Legends.Model.Metagame;
using UnityEngine;

namespace Scenes.TestScenes.FightTester.Scripts
{
    /// <summary>
    /// Execute passes the old and new cinematic ids to ReplaceCinematic on the MetagameManager's
    /// encounter logic.
    /// </summary>
    public class FightTesterReplaceCinematic : MonoBehaviour
    {
        public string cinematicIdOld;
        public string cinematicIdNew;

        public void Execute()
        {
            MetagameManager.instance.EncounterManager.EncounterLogic.ReplaceCinematic(cinematicIdOld, cinematicIdNew);
        }
    }
}
