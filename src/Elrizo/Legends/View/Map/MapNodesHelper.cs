/*
 * Builds a map's node graph at run time in a fixed order. First it collects the nodes that are not
 * under the intermediate container and logs bad connections. Then it splits every authored
 * connection at its intermediate nodes into a chain of short connections. Last, it rewires every
 * node's neighbour list to the generated connections and precalculates its paths. The authored
 * connections are destroyed at the end of the split, so the final graph uses only the connections
 * under the intermediate connection container.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class MapNodesHelper
    {
        public void PrepareNodes(MapContentData map)
        {
            // Nodes already in the intermediate container are left out here;
            // SetUpIntermediateNodes adds the intermediates afterwards.
            map.nodes = map.GetComponentsInChildren<MapNodeDataComponent>().Where(component => component.transform.parent != map.intermediateNodeContainerTransform).ToList();
            // Validation only logs. The later steps still run and dereference A and B.
            ValidateNodeConnections(map);
            SetUpIntermediateNodes(map);
            SetupNodeConnections(map);
        }

        public void ValidateNodeConnections(MapContentData map)
        {
            foreach (var connection in map.GetComponentsInChildren<MapNodeConnectionComponent>())
            {
                if (connection.A != null && connection.A == connection.B)
                {
                    Debug.LogErrorFormat("MapConnectionValidation: connection where both neighbours are the same ({0}) - node ({1})", connection.name, connection.A.node.nodeId);
                }

                if (connection.A == null || connection.B == null)
                {
                    Debug.LogErrorFormat("MapConnectionValidation: connection where at least one of the neighbours is null ({0})", connection.name);
                }
            }
        }

        private void SetUpIntermediateNodes(MapContentData map)
        {
            var connections = map.GetComponentsInChildren<MapNodeConnectionComponent>();
            foreach (var connection in connections)
            {
                var currentIntermediates = connection.GetIntermediates();
                var connectionPath = connection.GetFullPath();
                for (int i = 0; i < currentIntermediates.Count; i++)
                {
                    var current = currentIntermediates[i];
                    if (current.node == null)
                    {
                        // A missing intermediate is created from the prefab and named like the
                        // editor names them, e.g. "A-B" for the first and "A-B-1" for the second.
                        var intermediateNode = GameObject.Instantiate(map.intermediateNodePrefab,
                            map.intermediateNodeContainerTransform);
                        var suffix = (i == 0) ? "" : "-" + i;
                        intermediateNode.gameObject.name = connection.A.name + "-" + connection.B.name + suffix;
                        intermediateNode.nodeId = intermediateNode.gameObject.name;
                        current.node = intermediateNode;
                    }
                    map.nodes.Add(current.node);
                }

                // The chain runs A, the sorted intermediates, then B, and indicies below holds one
                // path index per entry.
                var orderedIntermediates = new List<MapNodeDataComponent>();
                orderedIntermediates.Add(connection.A.node);
                orderedIntermediates.AddRange(currentIntermediates.Select(info => info.node));
                orderedIntermediates.Add(connection.B.node);

                var indicies = new List<int>();
                indicies.Add(0);
                // A fraction maps to an index into the full path, e.g. 0.5 on a 20-point path
                // gives index 10. A fraction of 1 is held to the last point of the path.
                indicies.AddRange(currentIntermediates.Select(info => Mathf.Min(Mathf.RoundToInt(info.position * connectionPath.Length), connectionPath.Length - 1)));
                indicies.Add(connectionPath.Length - 1);

                for (int i = 0; i < currentIntermediates.Count; i++)
                {
                    var current = currentIntermediates[i];
                    var intermediateConnectionPositionIndex = indicies[i + 1];
                    var localPointPosition = connectionPath[intermediateConnectionPositionIndex];
                    // The path point is used as a world position directly.
                    current.node.transform.position = localPointPosition;
                }

                // Each neighbouring pair in the chain gets a new connection whose cachedPath is
                // the inclusive slice between their indices. For example, a 20-point path with one
                // intermediate at 0.5 gives indices [0,10,19], so the slices are points 0..10 and
                // 10..19, sharing point 10.
                for (int i = 0; i < orderedIntermediates.Count - 1; i++)
                {
                    var currentNode = orderedIntermediates[i];
                    var nextNode = orderedIntermediates[i + 1];
                    var currentIndex = indicies[i];
                    var nextIndex = indicies[i + 1];
                    var newConnection = GameObject.Instantiate(map.connectionPrefab, map.intermediateConnectionContainerTransform);
                    newConnection.A = currentNode.neighbourdata;
                    newConnection.B = nextNode.neighbourdata;
                    newConnection.SetupName();
                    // Because cachedPath is set, GetFullPath returns the slice and never uses the
                    // prefab's spline, so the position does not shift the path.
                    newConnection.transform.position = Vector3.zero;
                    newConnection.cachedPath = connectionPath.SubArray(currentIndex, nextIndex - currentIndex + 1);
                }
            }
            // Unity's Destroy takes effect at the end of the frame, so the authored connections
            // still exist during SetupNodeConnections. That step reads connections only from the
            // intermediate connection container.
            connections.ForEach(component => Object.Destroy(component.gameObject));
        }

        private void SetupNodeConnections(MapContentData map)
        {
            var intermediateConnections = map.intermediateConnectionContainerTransform.GetComponentsInChildren<MapNodeConnectionComponent>();
            // Collects every node under the map, terminal and intermediate alike, including the
            // ones just created.
            var intermediateNodes = map.GetComponentsInChildren<MapNodeDataComponent>().ToList();
            foreach (var node in intermediateNodes)
            {
                // Every node's neighbours are replaced with the generated connections that contain
                // it.
                node.neighbourdata.neighbours.Clear();
                node.neighbourdata.neighbours =
                    (from connection in intermediateConnections where connection.Contains(node) select connection).ToList();
            }
            // This is a second pass, because PrecalcPaths walks other nodes' neighbour lists,
            // which must all be rewired first.
            foreach (var node in intermediateNodes)
            {
                node.neighbourdata.PrecalcPaths();
            }
        }
    }
}
