/*
 * Hero spawn marker read by FightTesterCase.LoadData. It supplies extra cinematic ids, an
 * initiative modifier and a per-object GUID.
 */
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game;
using Elrizo.Legends.View.Game.CinematicIds;
using UnityEngine;

namespace Scenes.TestScenes.FightTester.Scripts
{
    public class FightTesterStartPositions : MonoBehaviour
    {
        [System.NonSerialized]
        string guid;

        public string cinematicIds;
        public float initiativeModifierCircumstance;

        /// <summary>
        /// Built on first read from the name plus the instance id, and cached. An object named
        /// Knight with id 1200 gives "Knight1200". A rename after the first read is not reflected.
        /// </summary>
        public string GUID {
            get {
                if(string.IsNullOrEmpty(guid))
                {
                    guid = this.name + this.gameObject.GetInstanceID();
                }
                return guid;
            }
        }
    }
}
