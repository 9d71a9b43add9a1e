/*
 * Unity asset that holds a list of quest assigners, each pairing an editable description, a text
 * file and a background sprite. Instances are created from the editor's asset menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    [Serializable]
    public class QuestAssignerTuple
    {
        [TextArea]
        public string description;
        public TextAsset assignerFile;
        public Sprite backgroundImage;
    }
    
    [CreateAssetMenu(fileName = "QuestsAssignersList", menuName = "Elrizo/Legends/CreateQuestsAssignersList")]
    public class QuestsAssigners : ScriptableObject
    {
        public List<QuestAssignerTuple> questsAssigners = new List<QuestAssignerTuple>();
    }
}
