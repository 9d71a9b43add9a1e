/*
 * Moves a party of hero units across map nodes with DOTween tweens. UpdateHeroes builds one unit
 * per hero on a formation slot. PartyLookAt turns the formation root toward the next step with a
 * run animation. MoveToNode sends each unit along the path with a staggered start, and the arrival
 * tween calls SetToNode and the reachedNode callback. The units list, the formation slots and the
 * saved banner vertices share one index, and partyIsMoving controls when Update stops the walking
 * sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class PartyTokenComponent : MonoBehaviour
    {
        /// <summary>
        /// Index u here matches unitsPosition[u] and partVertices[u]; UpdateHeroes rebuilds the
        /// unit list and the vertex list together.
        /// </summary>
        public List<Transform> unitsOnMap = new List<Transform>();
        public GameObject mapUnitTemplate;
        /// <summary>
        /// Saved copies of each unit's banner vertices, so SetFlagVisibility can restore them after
        /// zeroing the live array.
        /// </summary>
        private List<Vector2[]> partVertices = new List<Vector2[]>();
        public MapNodeDataComponent currentNode;
        public Action<MapNodeDataComponent> reachedNode;
        /// <summary>
        /// Set true when a move or turn starts and cleared by its completion callback; Update
        /// relies on it to stop the walking sound.
        /// </summary>
        public bool partyIsMoving;
        private int[] targetPosIndex = new[] { 1, 2, 0, 3 };
        /// <summary>
        /// Read as world positions after unitsPositionRoot's parent is placed on a node slot, so
        /// they give each unit's spot at that node.
        /// </summary>
        public List<Transform> unitsPosition = new List<Transform>();
        /// <summary>
        /// Last rotation chosen by PartyLookAt; InterruptPartyMovement puts the root back to it.
        /// </summary>
        public Quaternion currRotation = Quaternion.identity;
        public Transform unitsPositionRoot;

        private PlaySoundResult partyMovingSound;
        /// <summary>
        /// Counts idle frames while the walking sound handle is still held.
        /// </summary>
        private int stopSoundCounter;

        /// <summary>
        /// Turn tween from PartyLookAt, kept so CancelPartyMovement can end it early.
        /// </summary>
        private Tweener rotatingTweener;

        /// <summary>
        /// The sound stops on the frame the counter reaches 2. From 0 that is the second idle frame
        /// (0, 1, 2). The counter is not reset when movement resumes, so a leftover 1 shortens the
        /// next wait to one frame.
        /// </summary>
        private void Update()
        {
            if (partyMovingSound != null && !partyIsMoving)
            {
                stopSoundCounter = (stopSoundCounter + 1) % 3;
                if (stopSoundCounter == 2)
                {
                    StopPartyMovingSound();
                    stopSoundCounter = 0;
                }
            }
        }

        private void PlayPartyMovingSound()
        {
            // Only one handle is held, so repeated calls during a move or turn do not stack copies
            // of the sound.
            if (partyMovingSound == null)
            {
                partyMovingSound = MasterAudio.PlaySound("krl_sfx_mapGeneric_walkToNode", 1f, null, 0f);
            }
        }

        private void StopPartyMovingSound()
        {
            if (partyMovingSound != null)
            {
                // Stops every playing instance of this sound by name, not only the held handle.
                MasterAudio.StopAllOfSound("krl_sfx_mapGeneric_walkToNode");
                partyMovingSound = null;
            }
        }

        /// <summary>
        /// Returns the per-unit walk time only, without stagger delays. With 4 units, the last unit
        /// finishes 0.99 s after the returned value.
        /// </summary>
        public float MoveToNode(MapNodeDataComponent node, Vector3[] byPath)
        {
            var path = byPath;

            partyIsMoving = true;
            PlayPartyMovingSound();
            var rewritedPath = new List<Vector3>(path);
            // Drops the first path point. The path needs at least two points, or the last-index
            // writes below fail.
            rewritedPath.RemoveRange(0, 1);

            // Moving the formation root's parent first makes unitsPosition give the slots at the
            // destination.
            unitsPositionRoot.parent.transform.position = node.slot.transform.position;

            float duration = 0;
            var totalDelay = 0f;
            for (int u = 0; u < unitsOnMap.Count; u++)
            {
                var unit = unitsOnMap[u];

                // Only the final point differs per unit. ToArray below gives each tween its own
                // array, so overwriting the point for the next unit leaves earlier tweens
                // unchanged.
                if (!node.isIntermediate)
                    rewritedPath[rewritedPath.Count - 1] = unitsPosition[u].position;
                else
                {
                    rewritedPath[rewritedPath.Count - 1] = node.slot.transform.position;
                }

                var movimentMultiplierPerClan = 1.5f;
                // Uses the full path, including the dropped first point, so the value is the same
                // for every unit: a distance of 4 gives 6 s.
                duration = Util.CalculatePathDistance(path) * movimentMultiplierPerClan;

                var exoAnimator = unit.GetComponentInChildren<ExoSkeletonAnimator>();

                var moveTween = unit
                    .DOPath(rewritedPath.ToArray(), duration)
                    .SetEase(Ease.Linear)
                    .SetDelay(totalDelay)
                    .OnStart(() => exoAnimator.Play("PartyRun", true));

                // At an intermediate node, units are not spread into formation and only the first
                // unit's arrival completes the move; the others keep the run animation.
                if (node.isIntermediate)
                {
                    //I am the first unit
                    if (u == 0)
                    {
                        moveTween.OnComplete(() =>
                        {
                            SetToNode(node, false);
                            reachedNode(node);
                            partyIsMoving = false;
                        });
                    }
                }
                else
                {
                    // At a stop node every unit idles on arrival. The last unit starts latest with
                    // the same duration, so it arrives last and also completes the move.
                    if (u < unitsOnMap.Count - 1)
                    {
                        moveTween.OnComplete(() =>
                        {
                            unit.GetComponentInChildren<ExoSkeletonAnimator>().Play("PartyIdle", true);
                        });

                    }
                    else
                    {
                        moveTween.OnComplete(() =>
                        {
                            unit.GetComponentInChildren<ExoSkeletonAnimator>().Play("PartyIdle", true);
                            SetToNode(node, false);
                            reachedNode(node);
                            partyIsMoving = false;
                        });
                    }
                }
                // 0.33 s stagger: unit 0 starts at 0, unit 1 at 0.33 and unit 2 at 0.66.
                totalDelay = totalDelay + 0.33f;
            }
            return duration;
        }

        /// <summary>
        /// Places the party on the node at once by updating currentNode and moving the formation
        /// root; MoveToNode's arrival callbacks call it too.
        /// </summary>
        public void SetToNode(MapNodeDataComponent node, bool setPositionIntermediate = false)
        {
            currentNode = node;
            unitsPositionRoot.parent.transform.position = currentNode.slot.transform.position;

            /* looking if is  necessary.*/
            if ((!node.isIntermediate) |
                (setPositionIntermediate))
            {
                // Units snap to their formation slots only at non-intermediate nodes, unless
                // setPositionIntermediate forces it.
                for (int i = 0; i < unitsOnMap.Count; i++)
                {
                    var unitOnMap = unitsOnMap[i];
                    unitOnMap.position = unitsPosition[i].position;
                }
            }

            if (node.slot != null)
                node.slot.HideBanner();
        }

        /// <summary>
        /// Rebuilds the map units from the party: one copy of mapUnitTemplate per hero, in party
        /// order, on its formation slot, idling. Each unit's banner vertices are kept so
        /// SetFlagVisibility can show the banner again. Heroes beyond the formation slots get no
        /// unit.
        /// </summary>
        public void UpdateHeroes()
        {
            foreach (var unitOnMap in unitsOnMap)
            {
                // Kills tweens before destroying, so no running path or move tween is left on a
                // destroyed transform.
                unitOnMap.DOKill();
                Destroy(unitOnMap.gameObject);
            }
            unitsOnMap.Clear();
            partVertices.Clear();

            var heroes = Elrizo.Legends.Model.Metagame.MetagameManager.instance.HeroManager.GetAllHeroes();
            // Stops at whichever is shorter, the hero list or the formation slots.
            for (int i = 0; i < heroes.Count && i < unitsPosition.Count; i++)
            {
                // Clones share the template's parent; the template itself is only copied, never
                // moved or shown here.
                var unitOnMap = Instantiate(mapUnitTemplate, mapUnitTemplate.transform.parent).transform;
                unitOnMap.gameObject.SetActive(true);
                unitOnMap.position = unitsPosition[i].position;

                var skeleton = unitOnMap.GetComponentInChildren<ExoSkeletonData>();
                skeleton.UpdateAsset(heroes[i].exoSkeletonDataAsset);
                var bannerIndex = skeleton.FindPartIndex("Asst_Party_Banner");
                // Cloned because SetFlagVisibility zeroes the live array in place; units without a
                // banner part get an empty array.
                partVertices.Add(bannerIndex >= 0 ? (Vector2[]) skeleton.parts[bannerIndex].vertices.Clone() : new Vector2[0]);

                unitOnMap.GetComponentInChildren<ExoSkeletonAnimator>().Play("PartyIdle", true);
                unitsOnMap.Add(unitOnMap);
            }
        }

        /// <summary>
        /// Only unit 0 can show a banner, and every other unit's banner is always zeroed. Showing
        /// copies the saved vertices back, and hiding sets each one to zero.
        /// </summary>
        public void SetFlagVisibility(bool isVisible)
        {
            for (int u = 0; u < unitsOnMap.Count; u++)
            {
                var unitOnMap = unitsOnMap[u];
                var skeleton = unitOnMap.GetComponentInChildren<ExoSkeletonData>();
                var partId = skeleton.FindPartIndex("Asst_Party_Banner");
                var part = skeleton.parts[partId];

                if (u == 0)
                {
                    if (isVisible)
                    {
                        // Copies back from the array saved in UpdateHeroes, which must be at least
                        // as long as the live array.
                        for (int v = part.vertices.Length - 1; v >= 0; v--)
                            part.vertices[v] = partVertices[u][v];
                    }
                    else
                    {
                        for (int v = part.vertices.Length - 1; v >= 0; v--)
                            part.vertices[v] = Vector2.zero;
                    }
                }
                else
                {
                    for (int v = part.vertices.Length - 1; v >= 0; v--)
                        part.vertices[v] = Vector2.zero;
                }
            }
        }

        /// <summary>
        /// Returns units to their formation slots at currentNode, using the rotation PartyLookAt
        /// last chose. With no current node nothing moves and partyIsMoving is left as is. Banners
        /// are hidden in both cases.
        /// </summary>
        public void InterruptPartyMovement(bool instantMovement = false)
        {
            if (currentNode != null)
            {
                unitsPositionRoot.rotation = currRotation;
                unitsPositionRoot.parent.transform.position = currentNode.slot.transform.position;
            }


            for (int u = 0; u < unitsOnMap.Count; u++)
            {
                var unitOnMap = unitsOnMap[u];

                if (currentNode != null)
                {
                    var originalPos = unitsPosition[u].position;
                    var exoAnimator = unitOnMap.GetComponentInChildren<ExoSkeletonAnimator>();

                    if (instantMovement)
                    {
                        unitOnMap.position = originalPos;
                        exoAnimator.Play("PartyIdle", true);
                        partyIsMoving = false;
                    }
                    else
                    {
                        // Tween time is 1.5 s per unit of distance, the same rate MoveToNode uses,
                        // so 2 units away gives 3 s.
                        unitOnMap.DOMove(originalPos, Vector2.Distance(unitOnMap.position, originalPos) * 1.5f)
                            .OnComplete(() =>
                                        {
                                            exoAnimator.Play("PartyIdle", true);
                                            partyIsMoving = false;
                                        });
                    }
                }
            }
            SetFlagVisibility(false);
        }

        /// <summary>
        /// Requires currentNode to be set. Turns the formation root to face the next step and plays
        /// the run animation during the turn.
        /// </summary>
        public void PartyLookAt(MapNodeDataComponent selectedNode, Vector3[] path)
        {
            unitsPositionRoot.parent.transform.position = currentNode.slot.transform.position;

            var direction = (Vector2)(selectedNode.transform.position - currentNode.transform.position);

            // With more than two points, the party faces path[2] instead of the selected node.
            if (path.Length > 2)
                direction = (Vector2)(path[2] - currentNode.transform.position);

            // Atan2 in degrees: a direction of (0, 1) gives 90 and (-1, 0) gives 180.
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            var targetRotation = Quaternion.AngleAxis(angle, Vector3.forward);
            currRotation = targetRotation;
            var rotatingPartyTransform = unitsPositionRoot;

            unitsPositionRoot.parent.transform.position = currentNode.slot.transform.position;

            var rotationAngle = Quaternion.Angle(rotatingPartyTransform.rotation, targetRotation);

            partyIsMoving = true;
            PlayPartyMovingSound();
            // Duration is 0.004 s per degree with a 0.35 s floor: 180° takes 0.72 s, and 45° would
            // be 0.18 s, so it becomes 0.35 s.
            rotatingTweener = rotatingPartyTransform
                              .DOLocalRotate(new Vector3(0, 0, angle), Mathf.Max(rotationAngle * .004f, .35f))
                              .SetEase(Ease.Linear)
                              .OnStart(() =>
                                       {
                                           for (int u = 0; u < unitsOnMap.Count; u++)
                                           {
                                               var unitOnMap = unitsOnMap[u];
                                               PlayAnimation(unitOnMap, "PartyRun", true);

                                               // Sets the sign of localScale.x: positive when the
                                               // target is level with or to the right of the
                                               // current node, negative otherwise.
                                               if (selectedNode.transform.position.x >=
                                                   currentNode.transform.position.x)
                                                   unitOnMap.transform.localScale = new Vector3(Mathf.Abs(unitOnMap.transform.localScale.x),
                                                                                                unitOnMap.transform.localScale.y,
                                                                                                unitOnMap.transform.localScale.z);
                                               else
                                                   unitOnMap.transform.localScale = new Vector3(Mathf.Abs(unitOnMap.transform.localScale.x) * -1,
                                                                                                unitOnMap.transform.localScale.y,
                                                                                                unitOnMap.transform.localScale.z);
                                           }
                                       })
                              .OnUpdate(() =>
                                          {
                                              // Each frame, units are pinned to their rotating
                                              // formation slots so they turn with the root.
                                              for (int u = 0; u < unitsOnMap.Count; u++)
                                                  unitsOnMap[u].transform.position = unitsPosition[u].position;
                                          })
                              .OnComplete(() =>
                                          {
                                              // Ends the turn and idles every unit; Update then
                                              // stops the walking sound.
                                              partyIsMoving = false;

                                              for (int v = 0; v < unitsOnMap.Count; v++)
                                              {
                                                  var unitOnMap = unitsOnMap[v];

                                                  if (!partyIsMoving)
                                                      PlayAnimation(unitOnMap, "PartyIdle", true);
                                              }
                                          });
        }

        public void PlayAnimation(Transform unit, string animId, bool looping)
        {
            unit.GetComponentInChildren<ExoSkeletonAnimator>().Play(animId, looping: looping);
        }

        /// <summary>
        /// Ends only the turn tween from PartyLookAt. Clearing OnUpdate first stops the forced
        /// completion from pinning units to the slots. Kill(true) completes the tween, so its
        /// OnComplete still idles the units and clears partyIsMoving.
        /// </summary>
        public void CancelPartyMovement()
        {
            if (rotatingTweener != null && !rotatingTweener.IsComplete())
            {
                rotatingTweener.OnUpdate(null);
                rotatingTweener.Kill(true);
            }
        }
    }
}
