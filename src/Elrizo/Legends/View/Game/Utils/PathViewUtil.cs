/*
 * Draws a movement path with pooled sprites: small dots along the route and target markers at
 * stopping points. Items are tinted an enabled colour up to a cutoff waypoint and a disabled
 * colour after it. A lazily found or created singleton owns the two lists of spawned objects. Each
 * draw resets running indices, then reuses existing objects by tweening them to new positions or
 * spawns new ones. In reuse mode, whatever lies past the indices is despawned afterwards.
 * ClearPath returns everything to the pool, and FadeOutPath fades only the sprites in the disabled
 * colour.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Order;

namespace Elrizo.Legends.View.Game.Utils
{
    public class PathViewUtil : MonoBehaviour
    {
        private static PathViewUtil mInst;

        public static PathViewUtil Inst
        {
            get
            {
                // Cached after the first lookup. A component already in the scene is used if one
                // exists; otherwise a new GameObject is created to host one.
                if (mInst == null)
                {
                    var searchInst = FindObjectOfType<PathViewUtil>();

                    if (searchInst == null)
                    {
                        var g = new GameObject("ActionPointsPathManager");
                        mInst = g.AddComponent<PathViewUtil>();
                        mInst.Init();
                    }
                    else
                    {
                        mInst = searchInst;
                    }
                }

                return mInst;
            }

            // Assignments are discarded; the instance is only ever set by the getter.
            set { }
        }

        private void Init()
        {
        }

        /// <summary>
        /// Target markers spawned from the PathTarget pool, in draw order.
        /// </summary>
        [HideInInspector] public List<GameObject> pathTargets = new List<GameObject>();
        /// <summary>
        /// Dots spawned from the APDecoSprite pool, in draw order.
        /// </summary>
        private List<GameObject> pathPoints = new List<GameObject>();

        public List<GameObject> PathPoints
        {
            get { return pathPoints; }
        }

        /// <summary>
        /// In the shown code this serves only as the fade duration, in seconds, for FadeOutPath.
        /// </summary>
        public const float AP_DRAW_DISTANCE = 0.300f;

        public float elapsedBeforeDraw;

        [HideInInspector] public GameObject lastNodeGO;
        [HideInInspector] public bool overDraw;
        /// <summary>
        /// Number of dots placed in the current draw; the next dot reuses or creates the slot at
        /// this index.
        /// </summary>
        private int pathPointsIndex;

        /// <summary>
        /// Colours from the last draw, kept so FadeOutPath can pick out the disabled sprites by
        /// exact colour match.
        /// </summary>
        private Color disabledColor;
        private Color enabledColor;

        public void Start()
        {
        }

        private void ClearTargets()
        {
            if (pathTargets.Count > 0)
            {
                for(int i = 0; i < pathTargets.Count; i++)
                {
                    // Passing true completes running tweens before the object returns to the pool,
                    // so no tween keeps moving a despawned object.
                    pathTargets[i].transform.DOKill(true);
                    TrashMan.despawn(pathTargets[i]);
                }
            }
            pathTargets.Clear();
        }

        private void ClearPoints()
        {
            for(int i = 0; i < pathPoints.Count; i++)
            {
                pathPoints[i].transform.DOKill(true);
                TrashMan.despawn(pathPoints[i]);
            }
            pathPoints.Clear();
        }

        public void ClearPath()
        {
            ClearTargets();
            ClearPoints();
            lastNodeGO = null;
        }

        private void CreateAndAddNode(Vector3 position, Color color)
        {
            GameObject newPoint = TrashMan.spawn("APDecoSprite", new Vector3(), new Quaternion());
            // The position is set before parenting, and SetParent keeps world position by default,
            // so the dot stays where placed.
            newPoint.transform.position = position;

            var sprite = newPoint.GetComponentInChildren<SpriteRenderer>();
            sprite.DOKill();

            // setting color from c# instead of a set of prefab variants
            sprite.color = color;

            newPoint.transform.SetParent(this.transform);
            newPoint.GetComponent<LayerBehaviour>().ForceUpdate();
            pathPoints.Add(newPoint);
        }

        private void DrawNode(Vector3 position, Color color, bool updateIfPossible = false)
        {
            // Both operands are plain bools, so the non-short-circuit & gives the same result as
            // &&.
            if ((pathPoints.Count > 0) & updateIfPossible)
            {
                // If possible, update the current points. Otherwise we add one more.
                if (pathPointsIndex < pathPoints.Count)
                {
                    // updating the position instead of destroying all old points
                    var point = pathPoints[pathPointsIndex];

                    point.transform.DOKill();
                    var sprite = point.GetComponentInChildren<SpriteRenderer>();
                    sprite.DOKill();

                    sprite.color = color;

                    // Moves over 0.14 seconds, refreshing the layer component on every tween step.
                    point.transform.DOMove(position, 0.14f)
                        .OnUpdate(() => point.GetComponent<LayerBehaviour>().ForceUpdate());
                }
                else
                {
                    CreateAndAddNode(position, color);
                }
            }
            else
            {
                CreateAndAddNode(position, color);
            }

            // Advances whether the dot was reused or created. Without updateIfPossible every call
            // appends, so old dots remain unless ClearPath runs first.
            pathPointsIndex++;
        }

        /// <summary>
        /// Scratch list reused by every draw to collect objects to drop.
        /// </summary>
        private List<GameObject> toRemove = new List<GameObject>();

        /// <summary>
        /// Needs at least one waypoint, since waypoints[0] is read unconditionally.
        /// </summary>
        public void DrawPath(List<Vector3> waypoints, Color enabledColor, Color disabledColor, int startDisabledPath,
            bool tweenPointsPosition = false)
        {
            this.enabledColor = enabledColor;
            this.disabledColor = disabledColor;

            Vector3 prevPosition = waypoints[0];

            pathPointsIndex = 0;
            pathTargetsIndex = 0;

            Color currentColor = enabledColor;
            // Places a dot on every waypoint except the last, skipping the one just before the
            // cutoff. With 5 waypoints and a cutoff of 2, waypoint 0 is enabled, 1 is skipped, 2
            // and 3 are disabled, and waypoint 4 gets a disabled target.
            for (int i = 0; i < waypoints.Count - 1; i++)
            {
                if (i == startDisabledPath)
                {
                    currentColor = disabledColor;
                }

                if (i < startDisabledPath - 1 || i >= startDisabledPath)
                {
                    DrawNode(waypoints[i], currentColor, tweenPointsPosition);
                }
            }

            // A target is drawn only for a positive cutoff, and always in the disabled colour;
            // with a cutoff of 0 no target appears.
            if (startDisabledPath > 0)
            {
                DrawPathTarget(waypoints[waypoints.Count - 1], disabledColor, tweenPointsPosition);
            }

            if (tweenPointsPosition)
            {
                toRemove.Clear();
                // Objects past the indices are leftovers from a longer previous path, so they go
                // back to the pool.
                for (int i = pathPointsIndex; i < pathPoints.Count; i++)
                {
                    var point = pathPoints[i];
                    point.transform.DOKill(true);
                    TrashMan.despawn(point);
                    toRemove.Add(point);
                }
                for (int i = 0; i < toRemove.Count; i++)
                {
                    // Removal happens after the loop so the forward iteration above is not
                    // disturbed.
                    pathPoints.Remove(toRemove[i]);
                }

                toRemove.Clear();
                for (int i = pathTargetsIndex; i < pathTargets.Count; i++)
                {
                    var target = pathTargets[i];
                    target.transform.DOKill(true);
                    TrashMan.despawn(target);
                    toRemove.Add(target);
                }
                for (int i = 0; i < toRemove.Count; i++)
                {
                    pathTargets.Remove(toRemove[i]);
                }
            }
        }

        public void DrawPathSpline(List<Vector3> waypoints, Color enabledColor, Color disabledColor, int startDisabledPath,
            bool tweenPointsPosition = false)
        {
            if (waypoints.Count == 0)
            {
                return;
            }
            this.enabledColor = enabledColor;
            this.disabledColor = disabledColor;

            Vector3 prevPosition = waypoints[0];

            pathPointsIndex = 0;
            pathTargetsIndex = 0;

            Color currentColor = enabledColor;
            var curPos = Vector3.zero;
            // Spacing in world units along each segment, shared by the spline and straight
            // sections.
            float distBetweenNodes = 0.25f;
            // Distance into the current segment where the next dot goes, carried across segments
            // to keep spacing even. On a 0.6 segment, dots land at 0, 0.25 and 0.5, and elapsed
            // ends at 0.75 - 0.6 = 0.15. The next dot is then 0.1 + 0.15 = 0.25 past the last one.
            float elapsed = 0f;

            for (int wayPIdx = 0; wayPIdx < waypoints.Count - 1; wayPIdx++)
            {
                if (wayPIdx == startDisabledPath)
                {
                    currentColor = disabledColor;
                }
                
                // Last waypoint should use a straight line, don't use spline since it won't add the "tail"
                if(wayPIdx != startDisabledPath && wayPIdx != waypoints.Count - 2)
                {
                    // Neighbours are clamped at the ends: the first segment uses its own start as
                    // the previous point, and the segment before last uses the final waypoint as
                    // next.
                    var previousPosition = waypoints[Mathf.Max(wayPIdx - 1, 0)];
                    var startPos = waypoints[wayPIdx];
                    var endPos = waypoints[wayPIdx + 1];
                    var nextPosition = waypoints[Mathf.Min(wayPIdx + 2, waypoints.Count - 1)];
                    float distance = Vector3.Distance(startPos, endPos);

                    // Draw spline nodes
                    while (elapsed < distance)
                    {
                        // The ratio stays in [0, 1) because elapsed is below distance inside the
                        // loop. A zero-length segment draws nothing, since elapsed never goes
                        // negative.
                        curPos = CatmullRom(previousPosition, startPos, endPos, nextPosition, elapsed / distance);
                        DrawNode(curPos, currentColor, tweenPointsPosition);
                        elapsed += distBetweenNodes;
                    }
                    elapsed -= distance; // let's keep the overflow (but with negative distance)
                }
                else
                {
                    // Straight line between the two waypoints, same spacing as the spline nodes
                    var startPos = waypoints[wayPIdx];
                    var endPos = waypoints[wayPIdx + 1];
                    float distance = Vector3.Distance(startPos, endPos);

                    while (elapsed < distance)
                    {
                        curPos = Vector3.Lerp(startPos, endPos, elapsed / distance);
                        DrawNode(curPos, currentColor, tweenPointsPosition);
                        elapsed += distBetweenNodes;
                    }
                    elapsed -= distance;
                }
            }

            curPos = waypoints[waypoints.Count - 1];
            // With a cutoff there is an enabled target at the last enabled waypoint and a disabled
            // one at the end; a cutoff larger than the waypoint count indexes past the list.
            if (startDisabledPath > 0)
            {
                DrawPathTarget(waypoints[startDisabledPath - 1], enabledColor, tweenPointsPosition);
                DrawPathTarget(waypoints[waypoints.Count - 1], disabledColor, tweenPointsPosition);
            }
            else
            {
                DrawPathTarget(waypoints[waypoints.Count - 1], enabledColor, tweenPointsPosition);
            }

            if (tweenPointsPosition)
            {
                toRemove.Clear();
                for (int i = pathPointsIndex; i < pathPoints.Count; i++)
                {
                    var point = pathPoints[i];
                    point.transform.DOKill(true);
                    TrashMan.despawn(point);
                    toRemove.Add(point);
                }
                for (int i = 0; i < toRemove.Count; i++)
                {
                    pathPoints.Remove(toRemove[i]);
                }
                
                toRemove.Clear();
                for (int i = pathTargetsIndex; i < pathTargets.Count; i++)
                {
                    var target = pathTargets[i];
                    target.transform.DOKill(true);
                    TrashMan.despawn(target);
                    toRemove.Add(target);
                }
                for (int i = 0; i < toRemove.Count; i++)
                {
                    pathTargets.Remove(toRemove[i]);
                }
            }
        }

        /// <summary>
        /// Uniform Catmull-Rom interpolation between start and end, shaped by the outer neighbours.
        /// At t = 0 the weights are 0, 1, 0, 0, giving start; at t = 1 they are 0, 0, 1, 0, giving
        /// end.
        /// </summary>
        private static Vector3 CatmullRom(Vector3 previous, Vector3 start, Vector3 end, Vector3 next, float elapsedTime)
        {
            float elapsedTimeSqrd = elapsedTime * elapsedTime;
            float elapsedTimeCube = elapsedTimeSqrd * elapsedTime;

            return previous * (-0.5f * elapsedTimeCube + elapsedTimeSqrd - 0.5f * elapsedTime) +
                   start * (1.5f * elapsedTimeCube + -2.5f * elapsedTimeSqrd + 1.0f) +
                   end * (-1.5f * elapsedTimeCube + 2.0f * elapsedTimeSqrd + 0.5f * elapsedTime) +
                   next * (0.5f * elapsedTimeCube - 0.5f * elapsedTimeSqrd);
        }

        public void FadeOutPath()
        {
            // Targets fade together after one second; objects stay spawned and only their alpha
            // changes.
            for (int i = pathTargets.Count - 1; i >= 0; i--)
            {
                SpriteRenderer childRenderer = pathTargets[i].GetComponentInChildren<SpriteRenderer>();

                //turn off only the inactive(disabled) color action points
                if (childRenderer.color == disabledColor)
                {
                    childRenderer.DOFade(0, AP_DRAW_DISTANCE).SetDelay(1.0f);
                }
            }

            int count = pathPoints.Count - 1;
            for (int i = count; i >= 0; i--)
            {
                SpriteRenderer childRenderer = pathPoints[i].GetComponentInChildren<SpriteRenderer>();

                //turn off only the inactive(disabled) color action points
                if (childRenderer.color == disabledColor)
                {
                    // Staggered from the end of the path backwards. With four dots, indices 3, 2,
                    // 1 and 0 start fading at 1.00, 1.05, 1.10 and 1.15 seconds.
                    childRenderer.DOFade(0, AP_DRAW_DISTANCE).SetDelay(1.0f + 0.05f * (count - i));
                }
            }
        }

        /// <summary>
        /// Number of targets placed in the current draw; reset to zero by both draw methods.
        /// </summary>
        public int pathTargetsIndex;
        // same as DrawNode() but for target
        public void DrawPathTarget(Vector3 pos, Color color, bool updateIfPossible = false)
        {
            if ((pathTargets.Count > 0) & updateIfPossible)
            {
                if (pathTargetsIndex < pathTargets.Count)
                {
                    // We update the position of the existing node instead of destroying and re-creating another one
                    var target = pathTargets[pathTargetsIndex];

                    target.transform.DOKill();
                    var childRenderer = target.GetComponentInChildren<SpriteRenderer>();
                    childRenderer.DOKill();

                    childRenderer.color = color;

                    target.transform.DOMove(pos, 0.14f)
                        .OnUpdate(() => target.GetComponent<LayerBehaviour>().ForceUpdate())
                        .SetUpdate(UpdateType.Normal);
                }
                else
                {
                    CreateAndAddTarget(pos, color);
                }
            }
            else
            {
                CreateAndAddTarget(pos, color);
            }

            pathTargetsIndex++;
        }

        private void CreateAndAddTarget(Vector3 position, Color color)
        {
            GameObject newPoint = TrashMan.spawn("PathTarget", new Vector3(), new Quaternion());
            newPoint.transform.position = position;
            // Scale is set before parenting; SetParent keeps world scale by default, so the local
            // scale then depends on this object's scale.
            newPoint.transform.localScale = new Vector3(1f, 1f, 1f);
            newPoint.transform.SetParent(transform);

            var childRenderer = newPoint.GetComponentInChildren<SpriteRenderer>();
            childRenderer.DOKill();

            // setting color from c# instead of a bunch of prefab variants
            childRenderer.color = color;

            newPoint.GetComponent<LayerBehaviour>().ForceUpdate();
            pathTargets.Add(newPoint);
        }
    }
}
