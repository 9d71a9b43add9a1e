using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    /// <summary>
    /// This contains references to important objects within
    /// the map, so we don't have to guess what is where within
    /// the hierarchy.
    /// </summary>
    public class MapContentData : MonoBehaviour
    {
        /// <summary>
        /// The map nodes within the scene.
        /// </summary>
        [System.NonSerialized]
        public List<MapNodeDataComponent> nodes;

        /// <summary>
        /// The container that the map connections will be spawned
        /// into.
        /// </summary>
        public Transform connectionContainerTransform;

        /// <summary>
        /// The prefab that will be instantiated for each node connection.
        /// </summary>
        public MapNodeConnectionComponent connectionPrefab;

        /// <summary>
        /// A container within the scene that will hold the intermediate
        /// map node prefabs if we use some.
        /// </summary>
        public Transform intermediateNodeContainerTransform;

        /// <summary>
        /// The map node data component that will be deep copied for every
        /// intermediate map node.
        /// </summary>
        public MapNodeDataComponent intermediateNodePrefab;

        /// <summary>
        /// The container where all the connections for intermediate nodes
        /// should be placed.
        /// </summary>
        public Transform intermediateConnectionContainerTransform;

        /// <summary>
        /// The GameObject that the background appears in.
        /// </summary>
        public Transform backgroundTransform;
    }
}
