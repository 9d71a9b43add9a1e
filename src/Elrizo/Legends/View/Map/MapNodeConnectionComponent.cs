/*
 * In edit mode, keeps a connection centred between its two neighbour nodes, pins its spline's end
 * points to them, and places and renames the intermediate nodes that sit along the curve. At run
 * time it tells which end is the other one and whether a node belongs to it. It also gives its
 * curve as points, which the spline builds once and cachedPath then holds. GetIntermediates gives
 * the map setup the intermediate slots sorted by their fraction along the curve. When no
 * intermediate info component is present, it gives a single slot at the midpoint.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    [ExecuteAlways]
    public class MapNodeConnectionComponent : MonoBehaviour
    {
        public MapNodeNeighbourComponent A;
        public MapNodeNeighbourComponent B;

        /// <summary>
        /// Not serialized, so it starts null. GetFullPath fills it on first use, and the map helper
        /// assigns it directly for split connections, which then never touch the spline.
        /// </summary>
        [NonSerialized]
        public Vector3[] cachedPath;

        Spline2DComponent spline;

        MapNodeConnectionIntermediateInfo intermediateInfo;

        public void Awake()
        {
            spline = GetComponent<Spline2DComponent>();
            intermediateInfo = GetComponent<MapNodeConnectionIntermediateInfo>();
        }

        public void Update()
        {
            // ExecuteAlways makes Update run in the editor too; this return keeps all the edits
            // below out of play mode.
            if (Application.IsPlaying(this)) return;

            SetupName();

            if (A != null && B != null)
            {
                // The connection object always sits at the midpoint of A and B, e.g. A at (0,0,0)
                // and B at (4,2,0) gives (2,1,0).
                var expectedPosition = (A.transform.position + B.transform.position) * 0.5f;
                if (expectedPosition != transform.position)
                {
                    transform.position = expectedPosition;
                }

                if (spline != null && spline.Count > 0)
                {
                    int index = 0;
                    // Spline points are stored in the connection's local space, so node positions
                    // are converted first. The comparison casts to Vector2, so a change in z alone
                    // does not trigger a rewrite.
                    var localPointA = transform.worldToLocalMatrix.MultiplyPoint3x4(A.transform.position);
                    // With index at 0, forceRefresh is true exactly when the first point moved in
                    // x or y, and in that case the last point is rewritten as well.
                    bool forceRefresh = index != 0 || (Vector2)localPointA != spline.GetPoint(0);
                    if (forceRefresh)
                    {
                        spline.SetPoint(0, localPointA);
                    }

                    var localPointB = transform.worldToLocalMatrix.MultiplyPoint3x4(B.transform.position);
                    if (forceRefresh || (Vector2)localPointB != spline.GetPoint(spline.Count - 1))
                    {
                        spline.SetPoint(spline.Count - 1, localPointB);
                    }

                    if (intermediateInfo != null)
                    {
                        for (int i = 0; i < intermediateInfo.intermediates.Count; i++)
                        {
                            // The first intermediate is named "A-B", the next "A-B-1", and so on,
                            // the same scheme the map helper uses for nodes it creates.
                            var suffix = (i == 0) ? "" : "-" + i;

                            var entry = intermediateInfo.intermediates[i];
                            if (entry.node != null)
                            {
                                var newLocalPosition = spline.Interpolate(entry.position);
                                // Interpolate gives a local point, which is turned into a world
                                // position by adding the connection's position only, without
                                // rotation or scale.
                                var worldPosition = (Vector3)newLocalPosition + transform.position;
                                if (entry.node.transform.position != worldPosition)
                                {
                                    entry.node.transform.position = worldPosition;
                                }

                                var suggestedName = A.name + "-" + B.name + suffix;
                                // Name and nodeId are kept equal; a mismatch in either one
                                // rewrites both.
                                if (suggestedName != entry.node.name || suggestedName != entry.node.nodeId)
                                {
                                    entry.node.name = suggestedName;
                                    entry.node.nodeId = suggestedName;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void SetupName()
        {
            var aName = A != null ? A.gameObject.name : "Null";
            var bName = B != null ? B.gameObject.name : "Null";
            var current = gameObject.name;
            var expectedName = $"{aName}-{bName}";
            if (current != expectedName)
            {
                gameObject.name = expectedName;
            }
        }

        public MapNodeNeighbourComponent Other(MapNodeNeighbourComponent me)
        {
            if (me == A) return B;
            if (me == B) return A;
            // Callers must pass one of the two ends; any other neighbour throws.
            throw new Exception("Asking node should be either A or B");
        }

        public bool Contains(MapNodeDataComponent node)
        {
            // Matches on the data node behind each end, and an unset end never matches.
            return (A != null && A.node == node) || (B != null && B.node == node);
        }

        public bool Contains(MapNodeNeighbourComponent neighbour)
        {
            return (A == neighbour) || (B == neighbour);
        }

        public Vector3[] GetPathTo(MapNodeNeighbourComponent node)
        {
            var path = GetFullPath();
            // The full path runs from A to B, so heading to A reverses it, and the first point
            // (where the walker already stands) is dropped. Example: path [a,p,q,b] gives [p,q,b]
            // toward B and [q,p,a] toward A.
            if (node == A) return path.Reverse().Skip(1).ToArray();//we don't need first node, we leave it regardless
            return path.Skip(1).ToArray();//we don't need first node, we leave it regardless
        }

        public Vector3[] GetFullPath()
        {
            // Once set, the same array is returned on every call, so later spline changes are not
            // seen while cachedPath stays set.
            if (cachedPath != null)
            {
                return cachedPath;
            }
            var path = spline.CalculateCurvePath(transform.position);
            cachedPath = path;
            return path;
        }

        public System.Collections.Generic.List<MapNodeConnectionIntermediateInfo.IntermediateInfo> GetIntermediates()
        {
            var intermediates = new System.Collections.Generic.List<MapNodeConnectionIntermediateInfo.IntermediateInfo>();
            if (intermediateInfo == null)
            {
                // The default entry has no node, which tells the map helper to create one at the
                // midpoint.
                intermediates.Add(new MapNodeConnectionIntermediateInfo.IntermediateInfo { position = 0.5f, node = null });
            }
            else
            {
                intermediates.AddRange(intermediateInfo.intermediates);
            }
            // Sorting puts the slots in order from A to B. The list is new, but its entries are
            // the component's own objects, so setting a node on one also changes the component's
            // entry.
            return intermediates.OrderBy(info => info.position).ToList();
        }
    }
}
