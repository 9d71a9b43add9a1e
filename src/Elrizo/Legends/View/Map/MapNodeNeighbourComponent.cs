/*
 * Holds the neighbour graph for one node: neighbours lists its connections. PrecalcPaths follows
 * each connection through any chain of intermediate nodes until it reaches a node that is not
 * intermediate. For each such terminal node it stores both the node chain and the joined point
 * path, keyed by that terminal. PrecalcPaths must run before GetTerminalNeighbours or either path
 * lookup, because their dictionaries stay null until it does. The map helper runs it only after
 * every node's connections are rewired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class MapNodeNeighbourComponent : MonoBehaviour
    {
        public List<MapNodeConnectionComponent> neighbours;

        [NonSerialized]
        public MapNodeDataComponent node;

        Dictionary<MapNodeDataComponent, List<MapNodeDataComponent>> nodePaths;
        Dictionary<MapNodeDataComponent, Vector3[]> vectorPaths;

        [NonSerialized]
        public List<MapNodeDataComponent> neighbourNodes;

        public MapNodeConnectionComponent GetConnectionToNode(MapNodeDataComponent toNode)
        {
            foreach (var connection in neighbours)
            {
                // Returns the first connection joining this node and toNode, or null if there is
                // none.
                if (connection.Contains(node) && connection.Contains(toNode))
                {
                    return connection;
                }
            }
            return null;
        }

        public List<MapNodeDataComponent> GetTerminalNeighbours()
        {
            return nodePaths.Keys.ToList();
        }

        private List<MapNodeDataComponent> CalcPathToTerminalNode(MapNodeConnectionComponent connection)
        {
            var nodes = new List<MapNodeDataComponent>();
            nodes.Add(connection.Other(this).node);
            var lastNode = node;
            MapNodeDataComponent current;
            // Each step leaves the newest node by its first connection that does not lead back to
            // the previous node. Example: for T1-I1-I2-T2, starting at T1 the chain grows [I1],
            // then [I1,I2], then [I1,I2,T2] and stops at T2. If no such connection exists, First
            // throws.
            while ((current = nodes[nodes.Count - 1]).isIntermediate)
            {
                var next = current.neighbourdata.neighbours.First(nextConnectionCandidate => !nextConnectionCandidate.Contains(lastNode));
                nodes.Add(next.Other(current.neighbourdata).node);
                lastNode = current;
            }
            return nodes;
        }

        public List<MapNodeDataComponent> GetPathToTerminalNode(MapNodeDataComponent terminalNode)
        {
            List<MapNodeDataComponent> path = null;
            if (nodePaths.TryGetValue(terminalNode, out path))
            {
                return path;
            }
            Debug.LogErrorFormat("Could not find path from:{0} to :{1}", gameObject.name, terminalNode.gameObject.name);
            // Logs the names of both nodes before throwing, for any terminal that was not reached
            // by PrecalcPaths.
            throw new Exception("Could not find path");
        }

        public Vector3[] GetVectorPathToTerminalNode(MapNodeDataComponent theNode)
        {
            Vector3[] path = null;
            if (vectorPaths.TryGetValue(theNode, out path))
            {
                return path;
            }
            Debug.LogErrorFormat("Could not find path from:{0} to :{1}", gameObject.name, theNode.gameObject.name);
            throw new Exception("Could not find path");
        }

        public void PrecalcPaths()
        {
            nodePaths = new Dictionary<MapNodeDataComponent, List<MapNodeDataComponent>>();
            vectorPaths = new Dictionary<MapNodeDataComponent, Vector3[]>();
            foreach (MapNodeConnectionComponent connection in neighbours)
            {
                var precalcNodePath = CalcPathToTerminalNode(connection);
                // Keyed by the terminal node, so two connections leading to the same terminal make
                // Add throw an ArgumentException.
                nodePaths.Add(precalcNodePath.Last(), precalcNodePath);
            }
            foreach (KeyValuePair<MapNodeDataComponent, List<MapNodeDataComponent>> pair in nodePaths)
            {
                var terminalNodeDataComponent = pair.Key;
                var path = pair.Value;
                var vectorPath = new List<Vector3>();
                var fromNode = this;
                for (int i = 0; i < path.Count; i++)
                {
                    var current = path[i];
                    // Each hop adds the points of the connection from the previous node toward the
                    // current one, minus its first point, so shared points at the joins are not
                    // repeated.
                    var vectorPathEntry = fromNode.GetConnectionToNode(current).GetPathTo(current.neighbourdata);
                    vectorPath.AddRange(vectorPathEntry);
                    fromNode = current.neighbourdata;
                }
                vectorPaths.Add(terminalNodeDataComponent, vectorPath.ToArray());
            }
            // Unlike the terminal keys, these are the nodes directly across each connection and
            // may be intermediate.
            neighbourNodes = neighbours.Select(component => component.Other(this).node).ToList();
        }
    }
}
