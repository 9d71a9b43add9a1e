/*
 * Moves a party's map units along one shared path with staggered DOTween tweens and records which
 * map node the party stands on. MoveToNode sets the tween duration from the path length and
 * returns it. When one chosen unit finishes, it calls SetToNode and then the reachedNode callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class NewPartyTokenComponent : MonoBehaviour
    {
        public List<Transform> unitsOnMap = new List<Transform>();
        public MapNodeDataComponent currentNode;

        public Action<MapNodeDataComponent> reachedNode;

        public float MoveToNode (MapNodeDataComponent node, Vector3[] byPath)
        {
            Vector3[] path = byPath;

            // Sums the 2D distance between consecutive points, so z is ignored; e.g.
            // (0,0),(3,4),(3,10) gives 5+6=11, and a time of 16.5 s.
            float totalDistance = 0f;
            for (int i = 0; i < path.Length; i++)
            {
                if (i < path.Length - 1)
                    totalDistance += Vector2.Distance(path[i], path[i+1]);
            }
            
            float time = totalDistance * 1.5f;
            
            float delay = 0f;
            for (int i = 0; i < unitsOnMap.Count; ++i)
            {
                // The lambda captures a per-iteration copy of i, so each tween sees its own index.
                int index = i;
                unitsOnMap[i].DOPath(path, time).SetEase(Ease.Linear).SetDelay(delay).OnComplete(() => {
                    // Only the tween at index 1, or index 0 when there is one unit, completes the
                    // move; with no units nothing fires.
                    if (index == Mathf.Min(1, unitsOnMap.Count - 1)) {
                        SetToNode(node);
                        reachedNode.Invoke(node);
                    }
                });
                // Each unit starts 0.7 s after the previous one; the returned time does not
                // include these delays.
                delay += .7f;
            }
            
            return time;
        }

        public void SetToNode(MapNodeDataComponent node)
        {
            currentNode = node;
            transform.position = currentNode.transform.position;

            if (node.slot != null)
            {
                node.slot.HideBanner();
            }
        }
    }
}
