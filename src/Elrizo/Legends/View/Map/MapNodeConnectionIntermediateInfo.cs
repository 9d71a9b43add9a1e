/*
 * Holds, for one connection, the intermediate nodes along it, each with its fraction of the way
 * from A to B, 0.5 by default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class MapNodeConnectionIntermediateInfo : MonoBehaviour
    {
        private MapNodeConnectionComponent connection;

        [Serializable]
        public class IntermediateInfo
        {
            public float position = 0.5f;
            public MapNodeDataComponent node;
        }

        public List<IntermediateInfo> intermediates;
    }

}
