/*
 * Holds a node's quest definition, set in the scene, and its quest status, which is not serialized
 * and is left for code to set.
 */
using System;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class MapNodeRuntimeComponent : MonoBehaviour
    {
        public MapQuestDefinition questDefinition;

        [NonSerialized]
        public MapQuestStatus questStatus;
    }
}
