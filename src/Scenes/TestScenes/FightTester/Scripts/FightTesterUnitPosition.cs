/*
 * Unit spawn marker read by FightTesterCase.LoadData into enemy spawn data: unit id, group, AI
 * flag, cinematic ids and initiative modifier.
 */
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;

namespace Scenes.TestScenes.FightTester.Scripts
{
    public class FightTesterUnitPosition : MonoBehaviour
    {
        [System.NonSerialized]
        string guid;

        public string unitId;
        public UnitGroup unitGroup;
        public bool isAI;
        public string cinematicIds;
        public float initiativeModifierCircumstance;
        /// <summary>
        /// Same scheme as FightTesterStartPositions: name plus instance id, cached on first read.
        /// </summary>
        public string GUID
        {
            get
            {
                if (string.IsNullOrEmpty(guid))
                {
                    guid = this.name + this.gameObject.GetInstanceID();
                }
                return guid;
            }
        }
    }
}
