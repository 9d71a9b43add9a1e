/*
 * Lists the quest ids that may be assigned to this map node.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class MapNodeDefinitionComponent : MonoBehaviour
    {
        public List<string> possibleQuestIds;
    }
}
