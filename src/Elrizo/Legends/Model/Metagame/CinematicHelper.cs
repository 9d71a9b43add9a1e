using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using MoonSharp.Interpreter;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.AssetBundles;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Encounters;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game;
using Elrizo.Legends.View.Game.Adventure;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Dialogs;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Screens.Transition;
using Elrizo.Localization;
using Scenes.TestScenes.FXTester;

namespace Elrizo.Legends.Model.Metagame
{
    /// <summary>
    /// Has no fields of its own. Every member reads or writes scene singletons, so a result depends
    /// on the scene state at the moment the call or item runs, not when the cinematic was
    /// assembled.
    /// </summary>
    [CinematicHelperAttribute(path = "Assets/Script/Model/Metagame/Cinematics/CinematicHelperGenerated.cs")]
    public class CinematicHelper : CinematicHelperBase
    {
        /// <summary>
        /// Wraps the given list in a new Cinematic by reference, so the cinematic sees any later
        /// change to that same list.
        /// </summary>
        public Cinematic Cinematic(List<CinematicItem> cinematicItems)
        {
            return new Cinematic
            {
                items = cinematicItems
            };
        }

        /// <summary>
        /// Parallel and Sequence only wrap the list; CinematicItemParallel and
        /// CinematicItemSequence decide how the children are scheduled. Sequence is also how this
        /// class puts FinishCinematicSkip ahead of the fight and notification items.
        /// </summary>
        public CinematicItem Parallel(List<CinematicItem> items)
        {
            return new CinematicItemParallel(items);
        }

        public CinematicItem Sequence(List<CinematicItem> items)
        {
            return new CinematicItemSequence(items);
        }

        /// <summary>
        /// Instant, WaitUntil and Wrap hand a script closure to the matching item type; the closure
        /// is stored here, not called.
        /// </summary>
        public CinematicItem Instant(MoonSharp.Interpreter.Closure closure)
        {
            return new CinematicItemLuaInstant(closure);
        }

        /// <summary>
        /// Unity's GameObject.Find matches by name among active objects only and returns null when
        /// nothing matches, so an inactive object can't be reached this way.
        /// </summary>
        public GameObject FindGO(string name)
        {
            return GameObject.Find(name);
        }

        public CinematicItem WaitUntil(MoonSharp.Interpreter.Closure closure)
        {
            return new CinematicItemLuaWaitUntil(closure);
        }

        public CinematicItem Wrap(MoonSharp.Interpreter.Closure closure)
        {
            return new CinematicItemWrap(closure);
        }

        /// <summary>
        /// Runs once when reached and finishes in the same call. It first caps the cinematic zoom
        /// to the encounter background and re-clamps the main camera, then toggles the curtain, so
        /// the scene is laid out before it is revealed.
        /// </summary>
        public CinematicItem SetCurtain(bool up)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var encounterBackground = GameObject.FindObjectOfType<EncounterBkgDefinition>();
                if (encounterBackground != null)
                {
                    // Clamping with the value itself as the minimum reduces to taking the smaller
                    // of the current size and half the background height. With a size of 8 and a
                    // background 12 units tall, 8 exceeds 6 and becomes 6; a size of 5 stays 5.
                    MonoSingleton<CameraBase>.Instance.cinematicOrthoSize = Mathf.Clamp(MonoSingleton<CameraBase>.Instance.cinematicOrthoSize,
                        MonoSingleton<CameraBase>.Instance.cinematicOrthoSize,
                        encounterBackground.backgroundLimits.bounds.size.y / 2f);
                    // The main camera's position is clamped again only after the cinematic size
                    // has been updated.
                    var target = Camera.main;
                    target.transform.position = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(target.transform.position);
                }

                // The curtain object is active while the curtain is down, so up = true deactivates
                // it.
                MonoSingleton<CinematicManagerComponent>.Instance.curtain.SetActive(!up);
                // When the curtain is raised, a fade that is still updating is switched to a
                // fade-in. The null check lets this run in scenes that have no FadeScreen.
                if (up && MonoSingleton<FadeScreen>.Instance != null && MonoSingleton<FadeScreen>.Instance.updating)
                {
                    MonoSingleton<FadeScreen>.Instance.ShowFadeIn(true);
                }

                item.isDone = true;
            });
        }

        /// <summary>
        /// Unlike SetCurtain, this item waits. It resets the over-world curtain image to fully
        /// transparent black, activates it, and marks the item done only when the 0.357 second fade
        /// to opaque completes, so the next item starts with the world covered.
        /// </summary>
        public CinematicItem SetCurtainOverWorld(bool up)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CinematicManagerComponent>.Instance.curtainOverWorld.GetComponent<Image>().color = Colors.WithA(Color.black, 0);
                MonoSingleton<CinematicManagerComponent>.Instance.curtainOverWorld.SetActive(true);
                MonoSingleton<CinematicManagerComponent>.Instance.curtainOverWorld.GetComponent<Image>().DOFade(1f, 0.357f).OnComplete(() => { item.isDone = true; });
            });
        }

        /// <summary>
        /// Plays the fight intro. It dims the scene through ZoomOnActionEvent, shows the fight
        /// sign, plays a sound and, after one second, raises a white zoom event and finishes.
        /// FinishCinematicSkip runs first in the returned sequence, so a skip in progress completes
        /// before the sign appears.
        /// </summary>
        public CinematicItem StartFight()
        {
            var cinematicItem = new CinematicItemWithDelegate((manager, item) =>
            {
                Events.instance.Raise(new ZoomOnActionEvent(new Color(0.7f, 0.7f,0.7f), 0.3f));
                var fightComponent = MonoSingleton<CinematicManagerComponent>.Instance.fightImage.GetComponent<FightSignsComponent>();
                // ShowFightResume and ShowDefeated share this sign component and set other
                // sequence names and a 1.5 scale. Both values are therefore reset here before the
                // sign is activated.
                fightComponent.sequenceName = "Fight";
                fightComponent.transform.localScale = new Vector3(1, 1, 1);
                MonoSingleton<CinematicManagerComponent>.Instance.fightImage.gameObject.SetActive(true);             
                MasterAudio.PlaySound("krl_sfx_combatGeneric_shieldsClash", 1, null, 0.0f, null, null, false, false);
                // An empty DOTween sequence with a one second interval acts as a timer. Its
                // completion is the only place this item is marked done.
                DOTween.Sequence()
                    .PrependInterval(1f)
                    .OnComplete(() =>
                    {
                        Events.instance.Raise(new ZoomOnActionEvent(Color.white, 1));
                        item.isDone = true;
                    });
            });

            return new CinematicItemSequence(
                new List<CinematicItem>()
                {
                    FinishCinematicSkip(),
                    cinematicItem
                });
        } 

        /// <summary>
        /// Captures the ids and leaves the lookups to MoveCinematicUnitF at run time, so a unit or
        /// marker created by an earlier item in the same cinematic can be used.
        /// </summary>
        public CinematicItem MoveCinematicUnit(string cinematicId, string posId, bool isRunning)
        {
            return MoveCinematicUnitF(() => FindCinematicUnit(cinematicId), () => FindCinematicPos(posId), () => isRunning);
        }

        /// <summary>
        /// Walks a unit along a pathfinding route to a point and finishes when the movement
        /// coroutine reports arrival. A missing or dead unit, or a route with no points, finishes
        /// the item at once without moving anything.
        /// </summary>
        public CinematicItem MoveCinematicUnitF(System.Func<UnitViewComponent> unitProvider, System.Func<Vector3> posProvider, System.Func<bool> isRunning)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var cinematicUnit = unitProvider();
                // A dead unit is skipped rather than animated. A view whose Unit is null doesn't
                // take this early exit.
                if (cinematicUnit == null || (cinematicUnit != null && cinematicUnit.GetUnit() != null && cinematicUnit.GetUnit().states.IsOn("DEAD")))
                {
                    item.isDone = true;
                }
                else
                {
                    var pos = posProvider();

                    CinematicUtils cinematicUtils = new CinematicUtils();

                    Unit cinematicGU = cinematicUnit.GetUnit();
                    Transform transform = cinematicUnit.GraphicUnit.transform;
                    // An impassable target hex is replaced by the nearest node position the
                    // pathfinder reports, so the path search ends on a passable node.
                    if (!PathfindingUtil.Inst.GetHexItemByWorldPosition(pos.x, pos.y).data.isPassable)
                    {
                        pos = PathfindingUtil.Inst.GetNearestPointNodePosition(pos, new PathfindingUtil.PathConstraint());
                    }
                    // Both ends are cast to Vector2, which drops z. An empty result ends the item
                    // at once further down.
                    List<Vector3> path = PathfindingUtil.Inst.FindPathVector((Vector2)transform.position, (Vector2)pos);

                    if (path.Count > 0)
                    {
                        // flip to face target
                        var scale = 1;
                        // Mirrors the graphic to face the target while keeping the scale's size. A
                        // target to the right gives +1 and anything else gives -1, so a
                        // localScale.x of -2 with the target on the right becomes 2.
                        scale = pos.x > transform.position.x ? 1 : -1;
                        transform.localScale = new Vector3(scale * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                        // The exact target point is added after the path's final waypoint only
                        // when the room position of the origin is non-zero. At a zero offset the
                        // path is used as returned.
                        if (MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef.GetPositionInRoom(Vector2.zero) != Vector3.zero)
                        {
                            path.Add((Vector2)pos);
                        }

                        // The coroutine runs on the CinematicManagerComponent, so it stops if that
                        // object is disabled or destroyed. Its callback stops the skeleton
                        // animation, turns camera encounter limits back on with the current
                        // encounter's limits, and only then finishes the item.
                        MonoSingleton<CinematicManagerComponent>.Instance.StartCoroutine(cinematicUtils.MoveUnitOnPath(cinematicUnit.GetUnit(), path.ToArray(), isRunning(),  () =>
                        {
                            cinematicUnit.GetComponentInChildren<ExoSkeleton.ExoSkeletonAnimator>().Stop();
                            MonoSingleton<CameraBase>.Instance.checkEncounterLimits = true;
                            MonoSingleton<CameraBase>.Instance.SetCameraLimits(MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef.encounterData.encounterLimits);
                            item.isDone = true;
                        }));
                    }
                    else
                    {
                        item.isDone = true;
                    }
                }
            });
        }

        /// <summary>
        /// Finishes the item after the given number of seconds, timed by a DOTween sequence that
        /// holds nothing but an interval.
        /// </summary>
        public CinematicItem Sleep(float time)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var startTime = Time.realtimeSinceStartup;
                var sequence = DOTween.Sequence();
                sequence.PrependInterval(time).OnComplete(() => item.isDone = true);
                sequence.Play();
            });
        }

        /// <summary>
        /// Starts a fade and finishes at once without waiting for it, so the next items run while
        /// the fade is still animating. FadeScreenFXSimple differs only by passing false as the
        /// first flag to FadeScreen.
        /// </summary>
        public CinematicItem FadeScreenFX(bool fadeIn)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                if (fadeIn)
                {
                    MonoSingleton<FadeScreen>.Instance.ShowFadeIn(true);
                }
                else
                {
                    MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true, true);
                }

                item.isDone = true;
            });
        }

        public CinematicItem FadeScreenFXSimple(bool fadeIn)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                if (fadeIn)
                {
                    MonoSingleton<FadeScreen>.Instance.ShowFadeIn(false);
                }
                else
                {
                    MonoSingleton<FadeScreen>.Instance.ShowFadeOut(false, true);
                }

                item.isDone = true;
            });
        }

        /// <summary>
        /// Sets the exit-to-map flag and clears isCinematicRunning. ExitCinematic clears only the
        /// running flag and leaves the map exit unset.
        /// </summary>
        public CinematicItem ExitToMap()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CinematicManagerComponent>.Instance.exitToMap = true;
                MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning = false;
                item.isDone = true;
            });
        }

        /// <summary>
        /// Records the quest to chain into on the cinematic manager. ExitToNextQuest wraps this
        /// call with a provider that is read when its item runs.
        /// </summary>
        [InstantCinematic]
        public void ExitToNextQuestI(string nextQuest)
        {
            MonoSingleton<CinematicManagerComponent>.Instance.ChainNextQuest = nextQuest;
        }

        public CinematicItem ExitCinematic()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning = false;
                item.isDone = true;
            });
        }

        /// <summary>
        /// The id must name a child of the encounter's data transform. Transform.Find returns null
        /// otherwise, and reading .position then throws.
        /// </summary>
        public Vector3 FindCinematicPos(string posId)
        {
           return MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef.transformWithData.Find(posId).position;
        }

        /// <summary>
        /// Picks a uniform random point within range of the view in x and y; the Vector2 sum is
        /// widened back with z = 0. A view at (3, 1, 5) with range 2 gives a point within 2 units
        /// of (3, 1), at z 0.
        /// </summary>
        public Vector3 FindRandomPosInRange(UnitViewComponent unitView, float range)
        {
            return (Random.insideUnitCircle * range) + (Vector2)unitView.transform.position;
        }
        
        /// <summary>
        /// Strict lookup. It logs a warning and returns null when no object has the id
        /// (FindCinematicGO has already warned at that point) or when the object itself has no
        /// UnitViewComponent. Children are not searched, unlike FindMultipleCinematicUnits.
        /// </summary>
        public UnitViewComponent FindCinematicUnit(string cinematicId)
        {
            GameObject go = FindCinematicGO(cinematicId);

            if (go == null)
            {
                Debug.LogWarningFormat("Could not find cinematicUnit with cinematicId, couldnt't find  go {0}", cinematicId);
                return null;
            }

            var unitView = go.GetComponent<UnitViewComponent>();

            if (unitView == null)
            {
                Debug.LogWarningFormat("Could not find cinematicUnit with cinematicId, found go {0} but not UnitViewComponent", cinematicId);
                return null;
            }


            return unitView;
        }

        /// <summary>
        /// The unit must exist: a null from FindCinematicUnit makes the position access throw.
        /// </summary>
        public Vector3 FindCinematicUnitPos(string cinematicId)
        {
            return FindCinematicUnit(cinematicId).transform.position;
        }

        /// <summary>
        /// Same lookup as FindCinematicUnit but with no logging, for calls where the id may be
        /// absent.
        /// </summary>
        public UnitViewComponent FindCinematicUnitOptional(string cinematicId)
        {
            GameObject go = FindCinematicGOOptional(cinematicId);
            if (go == null)
            {
                return null;
            }

            var unitView = go.GetComponent<UnitViewComponent>();

            if (unitView == null)
            {
                return null;
            }

            return unitView;
        }

        /// <summary>
        /// Looks the unit up when the item runs and turns it into a regular unit of the given
        /// group. The unit must exist at that point.
        /// </summary>
        public CinematicItem FromCinematicToUnit(string cinematicId, UnitGroup unitGroup)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var cinematicUnit = FindCinematicUnit(cinematicId);
                FromCinematicToUnitI(cinematicUnit.GetUnit(), unitGroup);
                item.isDone = true;
            });
        }

        /// <summary>
        /// Runs in order: the unit switches group and mode, its view is registered with the stage
        /// controller, and only then is a health bar created over it.
        /// </summary>
        public void FromCinematicToUnitI(Unit unit, UnitGroup unitGroup)
        {
            unit.FromCinematicToUnit(unitGroup);
            MonoSingleton<StageControllerComponent>.Instance.AddUnitView(unit.unitView);
            unit.unitView.CreateHealthBarOverUnit();            
        }

        /// <summary>
        /// Spawns a unit from a script table. unitId, position and unitGroup have no defaults. The
        /// defaults are useRawPosition false, tags none, isAI true, isFlipped false,
        /// initiativeOrder 0, spawnAfterUnitId 0 (no anchor), animId none, spawnFX none and events
        /// none. An unknown unitId throws before anything is created.
        /// </summary>
        public Unit SpawnUnitI(Table table )
        {
            string unitId = table.TableValue<string>("unitId");
            Vector3 positionInWorld = table.TableValue<Vector3>("position");
            bool useRawPosition = table.TableValue<bool>("useRawPosition", false);
            List<string> tags = table.TableValue<List<string>>("tags", null);
            UnitGroup unitGroup = table.TableValue<UnitGroup>("unitGroup");
            bool isAI = table.TableValue<bool>("isAI", true);
            bool isFlipped = table.TableValue<bool>("isFlipped", false);
            float initiativeOrder = table.TableValue<float>("initiativeOrder", 0);
            int spawnAfterUnitId = table.TableValue<int>("spawnAfterUnitId", 0);
            string animId = table.TableValue<string>("animId", null);
            string spawnFX = table.TableValue<string>("spawnFX", null);
            Dictionary<string, System.Action<UnitViewComponent>> eventHandlers = table.TableValue<Dictionary<string, System.Action<UnitViewComponent>>>("events", null);
           
            var unitDefinition = UnityDefinitionsParser.instance.GetDefinition(unitId);
            if (unitDefinition == null)
            {
                throw new System.Exception("Could not find unitDefinition: " + unitId);
            }
            // Without useRawPosition, an inactive, blocked or impassable hex is swapped for the
            // nearest free hex within three steps, through GetFreeHex. With it, the hex under the
            // point is used as is.
            var positionHex = Stage.instance.board.PointToHexItem(positionInWorld);

            if (!useRawPosition)
            {
                if (!positionHex.isActive || positionHex.data.hasObstacle || !positionHex.data.isPassable)
                {
                    positionHex = GetFreeHex(positionInWorld);
                }
            }

            // The unit is placed at the hex's stored position, not at the exact point given.
            var unit = new Unit(positionHex.data.position, isFlipped,"", UnitClass.Generic, unitGroup, unitDefinition);

            unit.isAI = isAI;
            unit.HexGridItem = positionHex;
            // initiativeOrder is always written, but spawnAfterUnitId only when non-zero, so a
            // unit id of 0 can't serve as the anchor.
            unit.stats.SetStatValue("addToInitiativeOrder", initiativeOrder);
            if (spawnAfterUnitId != 0)
            {
                unit.stats.SetStatValue("addToInitiativeForcedAfterUnit", spawnAfterUnitId);
            }
            Stage.instance.AddUnit(unit);
           
            // Gives the new view a CinematicIdsUnitComponent before any tags are added to it.
            unit.unitView.gameObject.AddComponent<CinematicIdsUnitComponent>();

            if (tags != null)
            {
                AddCinematicTagsI(unit.unitView, tags);
            }

            // Event handlers are wired only when an animation is given; without animId the events
            // table is not used. Each animation event id is looked up in the table and its
            // callback receives the unit's view. Ids with no entry are ignored.
            if (animId != null)
            {
                System.Action<Unit, string> unitEventHandler = null; 
                    if (eventHandlers != null)
                {
                    unitEventHandler = (unit2, eventId) =>
                    {
                        var hasValue = eventHandlers.TryGetValue(eventId, out System.Action<UnitViewComponent> handleCallback);
                        if (hasValue)
                        {
                            handleCallback?.Invoke(unit2.unitView);
                        }
                    };
                }
                unit.PlaySimpleAnimationActivity(animId, unitEventHandler);
            }
            
            if (spawnFX != null)
            {
                // The FX is placed at the requested point rather than at the hex the unit ended
                // on, so the two differ when a free hex was substituted.
                MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToPosition(spawnFX, positionInWorld);
            }
            
            return unit;
        }

        /// <summary>
        /// Changes the hero flag only for a unit that exists and is alive; otherwise the item just
        /// finishes.
        /// </summary>
        public CinematicItem SetUnitHero(string cinematicId, bool isHero)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var cinematicUnit = FindCinematicUnit(cinematicId);

                if (cinematicUnit != null && cinematicUnit.GetUnit() != null && !cinematicUnit.GetUnit().states.IsOn("DEAD"))
                {
                    cinematicUnit.GetUnit().isHero = isHero;
                }

                item.isDone = true;
            });
        }

        /// <summary>
        /// The unit must exist when the item runs, since its Unit is written to directly.
        /// </summary>
        public CinematicItem ChangeUnitGroup(string cinematicId, UnitGroup unitGroup)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var cinematicUnit = FindCinematicUnit(cinematicId);
                cinematicUnit.GetUnit().unitGroup = unitGroup;
                item.isDone = true;
            });
        }

        /// <summary>
        /// Shifts every GoodSide unit by one shared offset, keeping the party's layout while
        /// re-anchoring it. The offset is the first hero spawn point minus the StartUnitPos marker,
        /// or minus the origin when there is no marker. Spawn (4, 1) with marker (1, 1) gives (3,
        /// 0), so a unit at (6, 2) moves to (3, 2).
        /// </summary>
        public CinematicItem SetTeamUnitsStartPosition()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var encouterDef = MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef;

                var policyParent = encouterDef.transformWithData;

                var startPos = Vector3.zero;
                var startUnit = policyParent.Find("StartUnitPos");
                if (startUnit != null)
                {
                    startPos = startUnit.position;
                }

                // Filters by group only, so dead GoodSide units are moved as well.
                var goodSideUnits = new List<UnitViewComponent>(Stage.instance.units.Where(u => u.unitGroup == UnitGroup.GoodSide)
                                                                                    .Select(u => u.unitView));

                var goodUnitCount = goodSideUnits.Count;

                var deltaStartPos = Vector3.zero;
                if (goodUnitCount > 0)
                {
                    // only use the first one since we use a marker for legend
                    deltaStartPos = encouterDef.encounterData.spawnDataHeroes[0].spawnPos - (Vector2)startPos;    
                
                    for (var i = 0; i < goodUnitCount; i++)
                    {
                        var unit = goodSideUnits[i].GetUnit();
                        // Frees the hex the unit leaves before moving it and blocks the hex it
                        // lands on afterwards. Reversing the steps would leave the old hex
                        // impassable.
                        unit.HexGridItem.data.isPassable = true;
                        unit.position -= (Vector2) deltaStartPos;
                        unit.HexGridItem = PathfindingUtil.Inst.GetHexaItemFromPosition(unit.position);
                        unit.HexGridItem.data.isPassable = false;
                    }   
                }

                item.isDone = true;
            });
        }

        public List<Unit> GetHeroTeam()
        {
            return Stage.instance.GetHeroes();
        }

        /// <summary>
        /// Heroes without a view are dropped, so the list has no null entries.
        /// </summary>
        public List<UnitViewComponent> GetHeroTeamUnitViews()
        {
            return Stage.instance.GetHeroes().Where(h => h.unitView != null).Select(u => u.unitView).ToList();
        }

        /// <summary>
        /// A null hero list gives an empty list. Every hero's view must carry a
        /// CinematicIdsComponent, because Matches is called on it directly.
        /// </summary>
        public List<Unit> GetHeroTeamExcludingCinematicId(string cinematicIdToExclude)
        {
            var allHeroes = Stage.instance.GetHeroes();

            if (allHeroes != null)
            {
                return allHeroes.Where(h => !h.unitView.GetComponent<CinematicIdsComponent>().Matches(cinematicIdToExclude)).ToList();
            }
            
            return new List<Unit>();
        }
        
        /// <summary>
        /// Scans the active UnitViewComponents in the scene rather than Stage.units. It keeps views
        /// whose unit is in the group, alive and in the initiative bar, so cinematic-only spawns
        /// marked NOT_IN_INITIATIVE_BAR are left out.
        /// </summary>
        public List<UnitViewComponent> GetViewComponentsByGroup(UnitGroup group)
        {
            return Object.FindObjectsOfType<UnitViewComponent>().Where(unit => unit.GetUnit() != null && unit.GetUnit().unitGroup == group && !unit.GetUnit().states.IsOn("DEAD") && !unit.GetUnit().states.IsOn("NOT_IN_INITIATIVE_BAR")).ToList();
        }

        /// <summary>
        /// Maps each hero spawn point into room coordinates, non-legend spawns first and the legend
        /// spawn last, since false sorts before true. OrderBy is stable, so spawns with equal flags
        /// keep their defined order.
        /// </summary>
        public List<Vector3> GetHeroTeamSpawnPositions()
        {
            var encouterDef = MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef;

            var heroes =  MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef.encounterData.spawnDataHeroes
                .OrderBy(arg => arg.isLegendSpawn)
                .Select(arg => encouterDef.GetPositionInRoom(arg.spawnPos)).ToList();

            return heroes;
        }

        /// <summary>
        /// Moves a group to positions and finishes once every unit has either arrived or been
        /// counted as unable to move. Each moving unit starts 0.3 to 0.5 seconds after the previous
        /// mover and is given the other units as its flock.
        /// </summary>
        public CinematicItem MoveTeamToTarget(System.Func<List<Unit>> unitsProvider , System.Func<List<Vector3>> possProvider, System.Func<bool> isRunning)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var units = unitsProvider();
                var poss = possProvider();
                var encouterDef = MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef;
                var unitArrived = 0;
                var posCounter = 0;

                // Sorting by descending x pairs the rightmost unit with the first position. With
                // GetHeroTeamSpawnPositions and matching counts, the legend spawn, listed last,
                // goes to the leftmost unit.
                units = units.OrderByDescending(u => u.position.x).ToList();

                float delay = 0f;
                foreach (var unit in units)
                {
                    // Dead units count as arrived at once, so the completion test can still reach
                    // units.Count.
                    if (unit.states.IsOn("DEAD"))
                    {
                        ++unitArrived;
                        continue;
                    }

                    // Defaults to the last position. The list needs at least one entry, since an
                    // empty one would be indexed at -1.
                    Vector2 pos = poss[poss.Count - 1];

                    // With several positions, each living unit takes the next one; once they run
                    // out, a unit keeps the last position and a warning is logged. With a single
                    // position only its x is used and the unit keeps its own y and z: a unit at
                    // (5, 2) with target (10, 0) heads for (10, 2).
                    if (poss.Count > 1)
                    {
                        if (posCounter < poss.Count)
                        {
                            pos = poss[posCounter++];
                        }
                        else
                        {
                            Debug.LogWarningFormat("Not enough spawn positions defined in level {0}", MonoSingleton<LevelManager>.Instance.GetCurrEncounter().name);
                        }
                    }
                    else
                    {
                        var diff = new Vector3(unit.unitView.transform.position.x - pos.x, 0, 0);
                        pos = unit.unitView.transform.position - diff;
                    }

                    MonoSingleton<DynamicGridObstacle2D>.Instance.UpdateUnitObstacleStatus(unit, true);

                    List<Vector3> path = PathfindingUtil.Inst.FindPathVector(unit.position, pos);
                    if (path.Count > 0)
                    {
                        // A target outside the encounter area is added as a final waypoint after
                        // the path.
                        if (PathfindingUtil.Inst.IsOutsideEncounter(pos))
                        {
                            path.Add(pos);
                        }

                        CinematicUtils cinematicUtils = new CinematicUtils();
                        // The skeleton animator is stopped both before the walk starts and when it
                        // ends.
                        unit.unitView.GetComponentInChildren<ExoSkeleton.ExoSkeletonAnimator>().Stop();
                        MonoSingleton<CinematicManagerComponent>.Instance.StartCoroutine(cinematicUtils.MoveUnitOnPathWithFlock(delay, units.Except(new List<Unit>() { unit }).ToList(), unit, path.ToArray(), isRunning(), () =>
                        {
                            unit.unitView.GetComponentInChildren<ExoSkeleton.ExoSkeletonAnimator>().Stop();
                            MonoSingleton<CameraBase>.Instance.checkEncounterLimits = true;
                            MonoSingleton<CameraBase>.Instance.SetCameraLimits(MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef.encounterData.encounterLimits);
                            ++unitArrived;
                            // Only the callback that brings the count to units.Count finishes the
                            // item. When the room position of the origin is non-zero, it first
                            // starts the grid graph position coroutine.
                            if (unitArrived >= units.Count)
                            {
                                if (encouterDef.GetPositionInRoom(Vector2.zero) != Vector3.zero)
                                {
                                    MonoSingleton<CinematicManagerComponent>.Instance.StartCoroutine(MonoSingleton<LevelManager>.Instance.UpgradeGridGraphPosition());
                                }

                                item.isDone = true;
                            }                            
                        }));
                        // The delay grows only for units that actually move: three movers start at
                        // 0, about 0.4 and about 0.8 seconds.
                        delay += Random.Range(0.3f, 0.5f); 
                    }
                    else
                    {
                        ++unitArrived;
                    }
                }

                // Covers the case where no unit needed a coroutine, for example all dead or
                // without paths. Otherwise the last arrival callback finishes the item.
                if (unitArrived >= units.Count)
                {
                    if (encouterDef.GetPositionInRoom(Vector2.zero) != Vector3.zero)
                    {
                        MonoSingleton<CinematicManagerComponent>.Instance.StartCoroutine(MonoSingleton<LevelManager>.Instance.UpgradeGridGraphPosition());
                    }

                    item.isDone = true;
                }



            });
        }


        /// <summary>
        /// Replaces the followed groups with this one group and sets the camera window. The four
        /// window numbers are passed straight to CameraWindow.
        /// </summary>
        public CinematicItem CameraFollowGroup(UnitGroup group)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.ClearUnitGroupsToFollow();
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(group);
                MonoSingleton<CameraBase>.Instance.SetCameraWindow(new CameraWindow(0.2f, 0.5f,0.4f,0.5f));
                item.isDone = true;
            });
        }

        /// <summary>
        /// Follows GoodSide, BadSide and OwnSide; CinematicSide units are not added.
        /// </summary>
        public CinematicItem CameraLooksAtAllUnits()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.ClearUnitGroupsToFollow();
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(UnitGroup.GoodSide);
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(UnitGroup.BadSide);
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(UnitGroup.OwnSide);
                MonoSingleton<CameraBase>.Instance.SetCameraWindow(new CameraWindow(0.5f, 0.4f, 0.5f, 0.4f));
                item.isDone = true;
            });   
        }

        public CinematicItem CameraLooksAtGroup(UnitGroup groupToLookAt)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.ClearUnitGroupsToFollow();
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(groupToLookAt);
                MonoSingleton<CameraBase>.Instance.SetCameraWindow(new CameraWindow(0.5f, 0.45f, 0.5f, 0.45f));
                item.isDone = true;
            });
        }

        /// <summary>
        /// An empty list leaves the camera following no groups, with the window still set.
        /// </summary>
        public CinematicItem CameraLooksAtGroups(List<UnitGroup> groupsToLookAt)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.ClearUnitGroupsToFollow();
                foreach (var unitGroup in groupsToLookAt)
                {
                    MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(unitGroup);
                }
                MonoSingleton<CameraBase>.Instance.SetCameraWindow(new CameraWindow(0.5f, 0.45f, 0.5f, 0.45f));
                item.isDone = true;
            });   
        }

        /// <summary>
        /// The provider is read when the item runs, and the camera is centred within the same call.
        /// </summary>
        public CinematicItem CameraStartsAtPosition(System.Func<Vector3> position)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.CenterCameraPosition(position());
                item.isDone = true;
            });   
        }

        /// <summary>
        /// Stores the ease on CameraBase for later camera moves; nothing animates here.
        /// </summary>
        public CinematicItem SetCameraEase(Ease ease)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cameraEase = ease;
                item.isDone = true;
            });                    
        }
        
        /// <summary>
        /// Runs two steps in order: first wait until the camera stops shaking, then tween the
        /// camera to frame the given points over time() seconds with a centred window. Both
        /// providers are read only when the move step runs.
        /// </summary>
        public CinematicItem CameraLooksAtPositions(System.Func<List<Vector3>> positions, System.Func<float> time)
        {
            var moveToPositions = new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.ClearUnitGroupsToFollow();
                var timeToMove = time();
                // The item goes to CinematicTimeoutCoroutineHelper with the move duration, and the
                // tween's completion reports through that helper instead of setting isDone
                // directly.
                var timeoutHelper = CinematicTimeoutCoroutineHelper.Timeout(MonoSingleton<CameraBase>.Instance, item, timeToMove, "BUG: CameraLooksAtPositions did not execute oncomplete had to wait for timeout hack");
                MonoSingleton<CameraBase>.Instance.cinematicCamera.CenterCameraOnPointsDefiningTween(positions(), timeToMove, new CameraWindow(0.5f, 0.5f, 0.5f, 0.5f)).OnComplete(
                    () => timeoutHelper.FinishedAsDone()
                    );    
            });

            // Stores the start frame in item.data when the step begins. The check then passes as
            // soon as no shake is active, or after more than 15 frames regardless: starting on
            // frame 100, it gives up on frame 116.
            var waitForScreenShake = new CinematicItemWaitUntilWithData<int>((item) =>
            {
                // Uses the first CameraBase found in the scene rather than the MonoSingleton
                // instance.
                var isAnyScreenShaking = GameObject.FindObjectOfType<CameraBase>().IsShaking;

                if (isAnyScreenShaking)
                {
                    Debug.LogError("BUG: CameraLooksAtPositions - Waiting for shake");
                }

                if (Time.frameCount - item.data > 15)
                {
                    Debug.LogError("BUG: CameraLooksAtPositions - Waiting for shake - Waited Too Long");
                    return true;
                }
                return !isAnyScreenShaking;
            },
            (item, manager) =>
            {
                item.data = Time.frameCount;
            });

            return new CinematicItemSequence(new List<CinematicItem>() 
            {
                waitForScreenShake,
                moveToPositions 
            });   
        }

        /// <summary>
        /// "IN_GAME" tweens to the in-game zoom size, and any other string tweens to the cinematic
        /// size. DOKill first stops tweens already running on this camera. Each update re-clamps
        /// the position, and the item finishes when the tween completes.
        /// </summary>
        public CinematicItem CameraZoom(string typeOfZoom)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                Camera camera = MonoSingleton<CameraBase>.Instance.GetComponent<Camera>();
                float endOrthoSize = typeOfZoom == "IN_GAME" ?
                                    MonoSingleton<CameraBase>.Instance.inGameZoomOrthoSize :
                                    MonoSingleton<CameraBase>.Instance.cinematicOrthoSize;

                camera.DOKill();
                camera.DOOrthoSize(endOrthoSize, MonoSingleton<CameraBase>.Instance.SLOW_SPEED)
                    .SetDelay(0f)
                    .OnComplete(() =>
                    {
                        item.isDone = true;
                    
                    })
                    .OnUpdate(() =>
                    {
                        camera.transform.position = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(camera.transform.position);
                    });
            });
        }

        /// <summary>
        /// Fetches the dialog from the encounter logic, makes it current and starts it before
        /// showing the view. The item finishes only when the dialog view calls back.
        /// </summary>
        public CinematicItem ShowDialog(string dialogId)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var dialog = MetagameManager.instance.EncounterManager.EncounterLogic.GetDialog(dialogId);
                MetagameManager.instance.DialogManager.CurrentDialog = dialog;
                dialog.Start();
                
                MonoSingleton<DialogViewManager>.Instance.ShowDialog(
                    () => { item.isDone = true; });
            });
        }

        /// <summary>
        /// Restarts a named animation on each unit. Ids are matched by index and the last id is
        /// reused for extra units: three units with ["A", "B"] play A, B, B. The id list must not
        /// be empty. A missing animation is logged and that unit is skipped.
        /// </summary>
        public CinematicItem PlayAnimation(System.Func<List<UnitViewComponent>> cinematicUnitsProvider, System.Func<List<string>> animIdsProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var cinematicUnits = cinematicUnitsProvider();
                var animIds = animIdsProvider();

                for (var i = 0; i < cinematicUnits.Count; i++)
                {
                    var unit = cinematicUnits[i];
                    var animId = i < animIds.Count ? animIds[i] : animIds[animIds.Count - 1];
                    var animController = unit.masterAnimationController.GetAnimationController(animId);
                    if (animController != null)
                    {
                        // Stopping before starting makes the animation begin again even if it was
                        // already playing.
                        animController.StopAnimation();
                        animController.StartAnimation();
                    }
                    else
                    {
                        Debug.LogError($"CinematicHelper.PlayAnimation missing animation {animId} in {unit}");    
                    }
                }

                item.isDone = true;
            });
        }

        /// <summary>
        /// "Right" unflips a unit and "Left" flips it, each only when needed; any other value keeps
        /// the current facing. In every case the graphic's x scale is rewritten from isFlipped, so
        /// the scale matches the flag. Views that are dead or have no Unit are skipped.
        /// </summary>
        public CinematicItem LookAt(System.Func<List<UnitViewComponent>> cinematicUnitsProvider, System.Func<string> lookAtProvider)
        {
            return new CinematicItemWithDelegate( (manager, item) =>
            {
                var cinematicUnits = cinematicUnitsProvider();
                var lookAt = lookAtProvider();
                
                for (var i = 0; i < cinematicUnits.Count; i++)
                {
                    UnitViewComponent unit = cinematicUnits[i];
                    if (unit.GetUnit() != null &&  !unit.GetUnit().states.IsOn("DEAD"))
                    {
                        if (lookAt == "Right" && unit.GetUnit().isFlipped == true)
                        {
                            unit.GetUnit().isFlipped = false;
                            unit.SetFlippedAtt(false);
                        }
                        else if (lookAt == "Left" && unit.GetUnit().isFlipped == false)
                        {
                            unit.GetUnit().isFlipped = true;
                            unit.SetFlippedAtt(true);
                        }

                        // The sign of the scale follows the flag and its size is kept: an x of 1.2
                        // on a flipped unit becomes -1.2.
                        var scale = unit.GraphicUnit.localScale;
                        var flipX = unit.GetUnit().isFlipped ? -1 : 1;
                        scale.x = Mathf.Abs(scale.x) * flipX;
                        unit.GraphicUnit.localScale = scale;
                    }
                }

                item.isDone = true;
            });
        }

        public void PlayInstantAnimation(UnitViewComponent unitViewComponent, string anim)
        {
            unitViewComponent.PlayAnimation(anim);
        }

        /// <summary>
        /// Attaches the FX to the unit before starting the animation on its view.
        /// </summary>
        public void PlayInstantAnimation(UnitViewComponent unitViewComponent, string anim, string fx)
        {
            MonoSingleton<FXManager>.Instance.AddFXMegaToUnit(fx, unitViewComponent.GetUnit());
            unitViewComponent.PlayAnimation(anim);
        }
        
        /// <summary>
        /// Hands the cinematic straight to the manager's lightweight runner.
        /// QueueLightweightCinematic does the same when its item is reached and finishes at once,
        /// without waiting for that cinematic to end.
        /// </summary>
        public void ExecuteLightweightCinematic(Cinematic cinematic)
        {
            MonoSingleton<CinematicManagerComponent>.Instance.RunLightWeightCinematic(cinematic);
        }

        public CinematicItem QueueLightweightCinematic(Cinematic cinematic)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CinematicManagerComponent>.Instance.RunLightWeightCinematic(cinematic);
                item.isDone = true;
            });
        }

        /// <summary>
        /// The unit id and text are read when the item runs; nothing is shown for a missing or dead
        /// unit. The text goes through CleanLocalizedString with "C" before display, and the item
        /// finishes without waiting for the comment's display time.
        /// </summary>
        public CinematicItem ShowComment(System.Func<string> cinematicId, System.Func<string> commentString, float time )
        {
           return new CinematicItemWithDelegate((manager, item) =>
            {
                string unitId = cinematicId();
                var unitView = FindCinematicUnit(unitId);
                if (unitView != null && unitView.GetUnit() != null && !unitView.GetUnit().states.IsOn("DEAD"))
                {
                    var cleanedComment = LocalizationFunctionsBase.CleanLocalizedString(commentString(), "C");
                    MonoSingleton<CommentViewManager>.Instance.ShowComment( unitId, cleanedComment, time, unitView.GetUnit() );
                }

                item.isDone = true;
            });   
        }

        [InstantCinematic]
        public void PlaySoundI(string soundId)
        {
            MasterAudio.PlaySound(soundId);
        }

        
        /// <summary>
        /// Records a mapping from id to sound name, so StopLoopeableSoundI can find the sound later
        /// by id alone.
        /// </summary>
        [InstantCinematic]
        public void PlayLoopeableSoundI(string soundName, string id)
        {
            MasterAudio.PlaySound(soundName);
            MonoSingleton<AudioController>.Instance.SetSoundId(soundName, id);
        }
        
        /// <summary>
        /// Reads the name before clearing the id, since the mapping is gone afterwards. The one
        /// second fade-out applies to every playing instance of that sound name, not only the one
        /// started under this id.
        /// </summary>
        [InstantCinematic]
        public void StopLoopeableSoundI(string id)
        {
            var soundName = MonoSingleton<AudioController>.Instance.GetSoundName(id);
            MonoSingleton<AudioController>.Instance.ClearSoundId(id);
            MasterAudio.FadeOutAllOfSound(soundName, 1);
        }

        /// <summary>
        /// The unit must exist; a null lookup makes the call throw.
        /// </summary>
        [InstantCinematic]
        public void PlayUnitSoundI(string cinematicId, string soundId)
        {
            FindCinematicUnit(cinematicId).GetUnit().PlaySound(soundId);
        }

        /// <summary>
        /// Same checks and text cleaning as the ShowComment item, run at once with plain values.
        /// </summary>
        public void ShowCommentI(string cinematicId, string commentString, float time)
        {
            var unitView = FindCinematicUnit(cinematicId);
            if (unitView != null && unitView.GetUnit() != null && !unitView.GetUnit().states.IsOn("DEAD"))
            {
                var cleanedComment = LocalizationFunctionsBase.CleanLocalizedString(commentString, "C");
                MonoSingleton<CommentViewManager>.Instance.ShowComment( cinematicId, cleanedComment, time, unitView.GetUnit() );
            }
        }

        /// <summary>
        /// Only sets PowerBarsVisibility.isActive. SetIngameHudVisibilityFixed instead shows or
        /// hides the HUD right away.
        /// </summary>
        public CinematicItem SetIngameHudVisibility(bool value)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<PowerBarsVisibility>.Instance.isActive = value;
                item.isDone = true;
            });
        }

        public CinematicItem SetIngameHudVisibilityFixed(bool value)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                // isActive is forced on for the ShowHud or HideHud call and then restored, so the
                // stored flag ends as it was.
                bool prevIsActive = MonoSingleton<PowerBarsVisibility>.Instance.isActive;
                MonoSingleton<PowerBarsVisibility>.Instance.isActive = true;
                item.isDone = true;
                if (value)
                {
                    MonoSingleton<PowerBarsVisibility>.Instance.ShowHud();
                }
                else
                {
                    MonoSingleton<PowerBarsVisibility>.Instance.HideHud(false, false);
                }
                MonoSingleton<PowerBarsVisibility>.Instance.isActive = prevIsActive;
            });
        }

        public CinematicItem SetAutoShowHud(bool value)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CinematicManagerComponent>.Instance.autoShowHud = value;
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// On screens with an aspect above 1.5 (16:9 is about 1.78) the bars are always hidden,
        /// whatever value asks. Narrower screens such as 4:3 (1.33) show or hide as requested. In
        /// every case the item finishes when the bar tween completes.
        /// </summary>
        public CinematicItem SetCinematicBarsVisibility(bool value)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
            var mainCamera = Camera.main;
            if (mainCamera.aspect > 1.5f)
            {
                MonoSingleton<CinematicManagerComponent>.Instance.HideCinematicBars().OnComplete(() =>
                {
                    item.isDone = true;
                });
                return;
            }

            if (value)
            {
                MonoSingleton<CinematicManagerComponent>.Instance.ShowCinematicBars().OnComplete(() =>
                {
                    item.isDone = true;
                });
            }
            else
            {
                MonoSingleton<CinematicManagerComponent>.Instance.HideCinematicBars().OnComplete(() =>
                {
                    item.isDone = true;
                });
            }
            });
        }

        public void BUGShakeCamera()
        {
            MonoSingleton<CameraBase>.Instance.ShakeCamera();
        }
        
        /// <summary>
        /// Shakes the cinematic camera for duration seconds with strength 0.5 and re-clamps its
        /// position on each update. Finishing goes through the timeout helper, as in
        /// CameraLooksAtPositions. ShakeCameraInstant starts the same shake but finishes at once.
        /// </summary>
        public CinematicItem ShakeCamera(float duration)
        {
 
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var timeoutHelper = CinematicTimeoutCoroutineHelper.Timeout(MonoSingleton<CameraBase>.Instance, item, duration, "BUG: Shake Camera Fix");
                MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.DOShakePosition(duration, 0.5f)
                    .OnUpdate(() =>
                    {
                        MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.position = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.position);
                    })
                    .OnComplete(() =>
                    {
                        timeoutHelper.FinishedAsDone();
                    });
                
            });
        }

        public CinematicItem ShakeCameraInstant(float duration)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.DOShakePosition(duration, 0.5f)
                    .OnUpdate(() =>
                    {
                        MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.position = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.position);
                    });
                item.isDone = true;
            });
        }

        /// <summary>
        /// Logs a warning for an unknown id. FindCinematicGOOptional does the same lookup without
        /// logging.
        /// </summary>
        public GameObject FindCinematicGO(string cinematicId)
        {
            var go = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find(cinematicId);
            if (go == null)
            {
                Debug.LogWarningFormat("Could not find cinematicEntity with cinematicId: {0}", cinematicId);
                return null;
            }

            return go;
        }

        public GameObject FindCinematicGOOptional(string cinematicId)
        {
            var go = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find(cinematicId);

            if (go == null)
            {
                return null;
            }

            return go;
        }

        /// <summary>
        /// Returns every object that carries the id, as a new list.
        /// </summary>
        public List<GameObject> FindMultipleCinematicGO(string cinematicId)
        {
            return MonoSingleton<CinematicIdsManagerComponent>.Instance.FindAll(cinematicId).ToList();
        }

        /// <summary>
        /// Searches each object and its children for a view and drops objects that have none.
        /// </summary>
        public List<UnitViewComponent> FindMultipleCinematicUnits(string cinematicId)
        {
            List<GameObject> goList = MonoSingleton<CinematicIdsManagerComponent>.Instance.FindAll(cinematicId).ToList();

            return goList.Select(o => o.GetComponentInChildren<UnitViewComponent>()).Where(component => component != null).ToList();
        }

        public ClickInteractiveComponent GetClickInteractive(GameObject go)
        {
            return go.GetComponent<ClickInteractiveComponent>();
        }

        /// <summary>
        /// Camera dragging is allowed while the continue button is shown and turned off again when
        /// it is pressed, just before the item finishes.
        /// </summary>
        public CinematicItem ShowMoveForwardButton(string dialogId)
        {
            return new CinematicItemWithDelegate(
                (manager, item) =>
                {
                    MonoSingleton<CameraBase>.Instance.draggingAllowed = true;
                    MonoSingleton<CinematicManagerComponent>.Instance.ShowContinueButton(() =>
                    {
                        MonoSingleton<CameraBase>.Instance.draggingAllowed = false;
                        item.isDone = true;
                    });
                });
        }

        /// <summary>
        /// Victory ending. It locks camera drag and adjustment, zooms out slowly, shows the sign as
        /// Victory at 1.5 scale, plays the victory sound, gives living GoodSide units a Victory
        /// override and waits for the continue button. exitToMap is set before the button is shown.
        /// </summary>
        public CinematicItem ShowFightResume()
        {
            var showFightResume = new CinematicItemWithDelegate((manager, item) =>
            {
                
                MonoSingleton<CameraBase>.Instance.draggingAllowed = false;
                MonoSingleton<CameraBase>.Instance.cinematicCamera.CameraAdjust = false;
                MonoSingleton<CameraBase>.Instance.gameplayCamera.CameraAdjust = false;
                
                if (MonoSingleton<CameraBase>.Instance != null)
                {
                    // The target size is 70% of the way from the cinematic size to the in-game
                    // maximum: 5 and 10 give 8.5. It is reached over 3 seconds with an OutSine
                    // ease while the local position is re-clamped on each update.
                    MonoSingleton<CameraBase>.Instance.cinematicCamera.GetComponent<Camera>().DOOrthoSize(
                        Mathf.Lerp(MonoSingleton<CameraBase>.Instance.cinematicOrthoSize, MonoSingleton<CameraBase>.Instance.inGameMaxOrthoSize, 0.7f), 3)
                        .SetEase(Ease.OutSine)
                        .OnUpdate(() => MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.localPosition = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.localPosition));

                    var seq = DOTween.Sequence();

                    var fightComponent = MonoSingleton<CinematicManagerComponent>.Instance.fightImage.GetComponent<FightSignsComponent>();
                    fightComponent.sequenceName = "Victory";
                    fightComponent.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                    MonoSingleton<CinematicManagerComponent>.Instance.fightImage.gameObject.SetActive(true);

                    // The idle loop starts only once the sign's current animation has stopped
                    // playing.
                    MonoSingleton<CinematicManagerComponent>.Instance.StartCoroutine(PlayIdleVictoryDefeatAnim(fightComponent.animator, "VictoryIdle"));

                    MasterAudio.PlaySound("krl_sfx_combatGeneric_victoryTrumpets", 1, null, 0.0f, null, null, false, false);
                    Events.instance.Raise(new ZoomOnActionEvent(Color.gray, 1));
                    Stage.instance.units.Where(u => u.unitGroup == UnitGroup.GoodSide && !u.states.IsOn("DEAD"))
                        .Select(u => u.unitView).ToList()
                        .ForEach(hero =>
                        { 
                            hero.OverrideAnimation("Victory","",10);
                        });
                            
                    MonoSingleton<CinematicManagerComponent>.Instance.exitToMap = true;
                    MonoSingleton<CinematicManagerComponent>.Instance.ShowContinueButton(() =>
                    {
                        MonoSingleton<CameraBase>.Instance.draggingAllowed = false;
                        item.isDone = true;
                    });
                }
            });
            
            return new CinematicItemSequence(new List<CinematicItem>() 
            {
                FinishCinematicSkip(),
                showFightResume
            });
        }

        /// <summary>
        /// Polls once per frame until the animator is no longer playing, then selects the named
        /// animation by index and plays it.
        /// </summary>
        private System.Collections.IEnumerator PlayIdleVictoryDefeatAnim(ExoSkeleton.ExoSkeletonAnimator animator, string animName)
        {
            while (animator.IsPlaying)
            {
                yield return 0;
            }
            animator.animationToUse = animator.FindAnimationIndex(animName);
            animator.Play(animName, true);
        }

        /// <summary>
        /// Defeat ending, built like ShowFightResume but with the Defeat sign and sound. Only
        /// living BadSide units still in the initiative bar that have a Victory animation switch to
        /// it, using the name of that animation's active override.
        /// </summary>
        public CinematicItem ShowDefeated()
        {
            var showDefeated = new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.draggingAllowed = false;
                MonoSingleton<CameraBase>.Instance.cinematicCamera.CameraAdjust = false;
                MonoSingleton<CameraBase>.Instance.gameplayCamera.CameraAdjust = false;
                
                if (MonoSingleton<CameraBase>.Instance != null)
                {

                    // This clamp works on the world position, where ShowFightResume clamps the
                    // local position.
                    MonoSingleton<CameraBase>.Instance.cinematicCamera.GetComponent<Camera>().DOOrthoSize(
                        Mathf.Lerp(MonoSingleton<CameraBase>.Instance.cinematicOrthoSize, MonoSingleton<CameraBase>.Instance.inGameMaxOrthoSize, 0.7f), 3)
                        .SetEase(Ease.OutSine)
                        .OnUpdate(() => MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.position = MonoSingleton<CameraBase>.Instance.ClampTargetCameraPosition(MonoSingleton<CameraBase>.Instance.cinematicCamera.transform.position));
                    
                    var seq = DOTween.Sequence();

                    var fightComponent = MonoSingleton<CinematicManagerComponent>.Instance.fightImage.GetComponent<FightSignsComponent>();
                    fightComponent.sequenceName = "Defeat";
                    fightComponent.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                    MonoSingleton<CinematicManagerComponent>.Instance.fightImage.gameObject.SetActive(true);

                    MasterAudio.PlaySound("krl_sfx_combatGeneric_defeatSound", 1, null, 0.0f, null, null, false, false);
                    MonoSingleton<CinematicManagerComponent>.Instance.StartCoroutine(PlayIdleVictoryDefeatAnim(fightComponent.animator, "DefeatIdle"));

                    Events.instance.Raise(new ZoomOnActionEvent(Color.gray, 1));
                    MonoSingleton<CinematicManagerComponent>.Instance.exitToMap = true;

                    Stage.instance.units.Where(u => u.unitGroup == UnitGroup.BadSide && !u.states.IsOn("DEAD") && !u.states.IsOn("NOT_IN_INITIATIVE_BAR"))
                        .Select(u => u.unitView).ToList().ForEach(enemy =>
                        {
                            if (enemy.masterAnimationController.HasAnimation("Victory"))
                            {
                                var overrideAnimation = enemy.masterAnimationController.GetActiveOverride("Victory");
                                enemy.OverrideAnimation(overrideAnimation.animationName,"",100);
                            }
                        });
                            
                    MonoSingleton<CinematicManagerComponent>.Instance.ShowContinueButton(() =>
                    {
                        MonoSingleton<CameraBase>.Instance.draggingAllowed = false;
                        item.isDone = true;
                    });
                }
                
            });
            
            return new CinematicItemSequence(new List<CinematicItem>() 
            {
                FinishCinematicSkip(),
                showDefeated
            });
        }

        /// <summary>
        /// Spawns a cinematic-only unit and starts an animation. A looping controller is restarted
        /// directly, a one-shot plays as a unit activity, and a missing animation is logged. Tags
        /// are added before the animation starts.
        /// </summary>
        public CinematicItem SpawnCinematicUnit(string unitId, Vector3 position, List<string> tags, string animId)
        {   
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var unit = SpawnCinematicUnitI(unitId, position);

                if (unit.unitView != null)
                {
                    if (tags != null)
                    {
                        AddCinematicTagsI(unit.unitView, tags);
                    }
                    var animationController = unit.unitView.masterAnimationController.GetAnimationController(animId);

                    if (animationController == null)
                    {
                        Debug.LogError($"CinematicHelper.SpawnCinematicUnit missing animation {animId} in {unit.unitView}");
                    }
                    else if (animationController.looping)
                    {
                        animationController.StopAnimation();
                        animationController.StartAnimation();
                    }
                    else
                    {
                        unit.PlaySimpleAnimationActivity(animId);
                    }
                }


                item.isDone = true;
            });
        }

        /// <summary>
        /// The view's object must carry a CinematicIdsComponent; tags are added in list order.
        /// </summary>
        public void AddCinematicTagsI(UnitViewComponent unitView, List<string> tags)
        {
            var cinematicIds = unitView.gameObject.GetComponent<CinematicIdsComponent>();

            foreach (var tag in tags)
            {
                cinematicIds.AddId(tag);
            }
        }

        /// <summary>
        /// Cinematic spawns are always AI, unflipped, in CinematicSide and marked
        /// NOT_IN_INITIATIVE_BAR, which also keeps them out of GetViewComponentsByGroup and
        /// ShowDefeated's filter. A blocked or inactive target hex is replaced with the nearest
        /// free one. An unknown definition throws before anything is created.
        /// </summary>
        public Unit SpawnCinematicUnitI(string unitId, Vector3 position)
        {
            var unitDefinition = UnityDefinitionsParser.instance.GetDefinition(unitId);
            if (unitDefinition == null)
            {
                throw new System.Exception("Could not find unitDefinition: " + unitId);
            }

            var positionHex = Stage.instance.board.PointToHexItem(position);

            if (!positionHex.isActive || positionHex.data.hasObstacle || !positionHex.data.isPassable)
            {
                positionHex = GetFreeHex(position);
            }

            var unit = new Unit(positionHex.data.position, false, "", UnitClass.Generic, UnitGroup.CinematicSide,  unitDefinition);
            unit.isAI = true;
            unit.states.Enable("NOT_IN_INITIATIVE_BAR");
            unit.HexGridItem = positionHex;
            Stage.instance.AddUnit(unit);
            
            unit.unitView.gameObject.AddComponent<CinematicIdsUnitComponent>();

            return unit;
        }

        /// <summary>
        /// Gathers active hexes up to 3 steps from the hex under the point, keeps those that are
        /// passable and free of obstacles, and returns the one closest by hex distance. First
        /// throws when none qualify, and ties go to whichever the range query listed first.
        /// </summary>
        private HexGridItem<GameHexGridItemData> GetFreeHex(Vector3 position)
        {
            var positionHex = Stage.instance.board.PointToHexItem(position);
            positionHex = Stage.instance.board.HexGrid
                .GetHexsInRangeFlat(positionHex, 3, (item) => { return item.isActive; })
                .Where(item => { return item.isActive && !item.data.hasObstacle && item.data.isPassable; })
                .OrderBy((item) => HexCoord.Distance(item.coord, positionHex.coord)).First();
            return positionHex;
        }

        /// <summary>
        /// Returns the stored position of the chosen hex, not the original point.
        /// </summary>
        public Vector3 GetFreePosition(Vector3 position)
        {
            return GetFreeHex(position).data.position;
        }

        public CinematicItem KillUnit(string cinematicId, bool removeBody)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                KillUnitI(cinematicId, removeBody);
                item.isDone = true;
            });
        }

        /// <summary>
        /// Passes removeBody through, with "cinematic" as the cause. InstaKillUnitI always removes
        /// the body and also passes true as the fourth argument.
        /// </summary>
        public void KillUnitI(string cinematicId, bool removeBody)
        {
            var cinematicUnit = FindCinematicUnit(cinematicId);
            cinematicUnit.GetUnit().SetDeadState(null, "cinematic", removeBody);
        }

        public CinematicItem InstaKillUnit(string cinematicId)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                InstaKillUnitI(cinematicId);
                item.isDone = true;
            });
        }

        public void InstaKillUnitI(string cinematicId)
        {
            var cinematicUnit = FindCinematicUnit(cinematicId);
            cinematicUnit.GetUnit().SetDeadState(null, "cinematic", true, true);
        }

        /// <summary>
        /// Gives the source the skill if it lacks it, then clears the ability's cinematic context
        /// and refills it from callbacks, so callbacks from an earlier use don't remain. The skill
        /// is used against the single target.
        /// </summary>
        [InstantCinematic]
        public void UseSkillOnUnitI(UnitViewComponent sourceUnitView, string skillId, UnitViewComponent targetUnitView, Dictionary<string, System.Action<AbilityContext>> callbacks)
        {
            var sourceUnit = sourceUnitView.GetUnit();
            var targetUnit = targetUnitView.GetUnit();
            if (!sourceUnit.HasSkill(skillId))
            {
                sourceUnit.AddSkill(skillId);
            }
            var abilityInstance = sourceUnit.skills[skillId].abilityInstance;
            abilityInstance.CinematicContext.Clear();

            foreach (var pair in callbacks)
            {
                abilityInstance.CinematicContext.SetObject(pair.Key, pair.Value);
            }

            sourceUnit.UseSkill(skillId, new ActivityOptionsAttack
            {
                units = new List<Unit>{targetUnit}
            });
        }

        /// <summary>
        /// Returns the FX controller, so scripts can send events to it later.
        /// </summary>
        [InstantCinematic]
        public FXMegaController AddFxToPositionI(string fxName, Vector3 position)
        {
            return MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToPosition(fxName, position);
        }

        /// <summary>
        /// Logs an error instead of throwing when the object itself has no FXMegaComponent.
        /// </summary>
        [InstantCinematic]
        public void SendEventToFXMegaI(GameObject go, string eventName)
        {
            var fxComponent = go.GetComponent<FXMegaComponent>();
            if (fxComponent != null)
            {
                fxComponent.HandleEvent(eventName);
            }
            else
            {
                Debug.LogError("Missing component FXMegaComponent, even " + eventName + " cant be sent");
            }
        }

        [InstantCinematic]
        public void SendAnimationEventToUnitI(UnitViewComponent unitView, string eventName)
        {
           unitView.HandleAnimationEvent(eventName);
        } 

        [InstantCinematic]
        public FXMegaController AddFxToUnitI(string fxName, Unit unit)
        {
            return MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToUnit(fxName, unit);
        }

        public Vector3 GetUnitPositionFromView(UnitViewComponent unitView)
        {
            return unitView.GetUnit().position;
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, so the object is still reachable
        /// for the rest of this frame.
        /// </summary>
        [InstantCinematic]
        public void KillGOI(GameObject propGO)
        {
           GameObject.Destroy(propGO);
         }

       [InstantCinematic]
       public void KillMultipleGOI(List<GameObject> propGOs)
       {
            foreach (var propGO in propGOs)
            {
                KillGOI(propGO);
            }
       }

       /// <summary>
       /// Always uses the id "cinematicOverrideId" with 1 as the third argument.
       /// RemoveOverrideAnimationI removes by that same id.
       /// </summary>
       [InstantCinematic]
        public void OverrideAnimationI(UnitViewComponent unitView, string animation)
        {
            unitView.OverrideAnimation(animation, "cinematicOverrideId", 1);
        }

        [InstantCinematic]
        public void RemoveOverrideAnimationI(UnitViewComponent unitView)
        {
            unitView.RemoveOverrideAnimation("cinematicOverrideId");
        }
        
        /// <summary>
        /// Passes null as the false branch.
        /// </summary>
        public CinematicItem ConditionalIf(System.Func<bool> condition, CinematicItem trueAction)
        {
            return new CinematicItemConditional(condition, trueAction, null);
        }

        public CinematicItem ConditionalIfElse(System.Func<bool> condition, CinematicItem trueAction, CinematicItem falseAction)
        {
            return new CinematicItemConditional(condition, trueAction, falseAction);
        }

        public EncounterLogic EncounterLogic()
        {
            return MetagameManager.instance.EncounterManager.EncounterLogic;
        }

        /// <summary>
        /// Stores the id on the manager for a later CapturedCinematicId call and returns it
        /// unchanged, so it can be used inline.
        /// </summary>
        public string CaptureCinematicId(string cinematicId)
        {
            MonoSingleton<CinematicIdsManagerComponent>.Instance.capturedId = cinematicId;
            return cinematicId;
        }

        public string CapturedCinematicId()
        {
            return MonoSingleton<CinematicIdsManagerComponent>.Instance.capturedId;
        }

        /// <summary>
        /// Tries tags in order and returns a random unique id for the first tag that has one not in
        /// the exclusion list. It returns null when no tag yields one.
        /// </summary>
        public string RandomCinematicId(List<string> tags, List<string> excpludeIds)
        {
            foreach (var tag in tags)
            {
                var unitId = MonoSingleton<CinematicIdsManagerComponent>.Instance.FindAllUniqueIds(tag)
                    .Where(s => !excpludeIds.Contains(s)).Random();

                if (unitId != null)
                {
                    return unitId;
                }
            }

            return null;
        }

        public string RandomCinematicId(List<string> tags)
        {
            return this.RandomCinematicId(tags, new List<string>() );
        }
        
        public ExoSkeleton.ExoSkeletonData ExoSkeletonDataFromUnit(UnitViewComponent unitView)
        {
           return unitView.GraphicUnit.GetComponentInChildren<ExoSkeleton.ExoSkeletonData>();
        }

        /// <summary>
        /// The corner offset comes from the board layout and is added to the hex centre in x and y.
        /// </summary>
        public Vector3 HexCornerPosition(HexGridItem<GameHexGridItemData> hexNode, int corner)
        {
            var offsetPoint = Layout.HexCornerOffset(Stage.instance.board.Layout, corner);
            return hexNode.data.position + (Vector2)offsetPoint;
        }
        
        [InstantCinematic]
        public void SpawnDebugSphere(Vector3 position, float size, Color color, float duration)
        {
            Util.DebugSphere(position, size, color, duration);
        }

        public CinematicItem SpawnCinematicProp(string propName, Vector3 position)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                SpawnPropI(propName, position);
                item.isDone = true;
            });
        }

        /// <summary>
        /// Loads the prefab from the "scenario" asset bundle and places the new instance at the
        /// given position.
        /// </summary>
        public GameObject SpawnPropI(string propName, Vector3 position)
        {
            var prefab = AssetBundleManager.LoadAsset<GameObject>("scenario", propName);
            var instantiated = GameObject.Instantiate(prefab);
            instantiated.transform.position = position;

            return instantiated;
        }

        public void DeleteProp(GameObject go)
        {
            GameObject.Destroy(go);
        }
        
        /// <summary>
        /// Adds the click component only when missing; the handler passes the same object back to
        /// the action.
        /// </summary>
        public void AddClickInteraction(GameObject go, System.Action<GameObject> action)
        {
            var interactive = go.AddComponentIfMissing<ClickInteractiveComponent>();
            interactive.SetClickHandler(()=> { action(go);  });
        }

        /// <summary>
        /// Reuses a CinematicIdsComponent found on the object or its children, or else adds a
        /// CinematicIdsSimpleComponent to the root object.
        /// </summary>
        public void AddCinematicIds(GameObject go, System.Collections.Generic.List<string> cinematicIds)
        {
             CinematicIdsComponent cicId =(go.GetComponentInChildren<CinematicIdsComponent>()) ;
 
             if (cicId == null)
             {
                 cicId = go.AddComponent<CinematicIdsSimpleComponent>();
             }
 
             cicId.AddId(cinematicIds);
        }

        /// <summary>
        /// On start, asks SROptions to break with the reason, then waits until its break flag is
        /// cleared.
        /// </summary>
        public CinematicItem Break(string reason)
        {
            return new CinematicItemWaitUntil(
                () => { return !SROptions.Current.DefaultContainer.CinematicInBreak; },
                (manager) => { SROptions.Current.DefaultContainer.BreakCinematic(reason); });
        }

        /// <summary>
        /// The sequence is built now, but it runs only when no quest is active at the time the item
        /// is reached.
        /// </summary>
        public CinematicItem IfNotInQuest(List<CinematicItem> cinematicItems)
        {
            var cinematicSequence = Sequence(cinematicItems);
            return new CinematicItemConditional(() => !MetagameManager.instance.EncounterManager.IsInQuest, cinematicSequence, null);
        }

        public float RandomFloat()
        {
            return UnityEngine.Random.Range(0f, 1f);
        }

        /// <summary>
        /// True when a draw from 0 to 1 falls below chance: 0.25 succeeds about a quarter of the
        /// time, and 0 never does.
        /// </summary>
        public bool RandomChance(float chance)
        {
            return UnityEngine.Random.Range(0f, 1f) < chance;
        }

        public int DarknessLevel()
        {
            return MetagameManager.instance.MapManager.DarknessLevel;
        }

        public MapQuestStatus QuestStatus()
        {
            return MetagameManager.instance.EncounterManager.QuestStatus;
        }
        
        public GameObject InstantiateGenericPrefab(string prefabName)
        {
            return InstantiateGenericPrefab(null, prefabName);
        }

        /// <summary>
        /// The instance is renamed only when a name is given.
        /// </summary>
        public GameObject InstantiateGenericPrefab(string instanceName, string prefabName)
        {
            var prefab = AssetBundleManager.LoadAsset<GameObject>("scenario", prefabName);
            var instantiated = GameObject.Instantiate(prefab);
            if (instanceName != null)
            {
                instantiated.name = instanceName;
            }

            return instantiated;
        }
        
        public void InstantiateDynamicSoundGroup(string groupName)
        {
            MonoSingleton<AudioController>.Instance.LoadDynamicGroupAsset(groupName);
        }
        
        /// <summary>
        /// Resets the time scale to 1 before the scene transition, since Time.timeScale persists
        /// across scene loads.
        /// </summary>
        public CinematicItem GoToVictoryScreen()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                Time.timeScale = 1;
                TransitionSceneComponent.TransitionToNextScene("scenes",SceneDB.GetScene("victory"));
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Quiet existence test: true only when an object has the id and carries a
        /// UnitViewComponent itself.
        /// </summary>
        public bool UnitExists(string cinematicId)
        {
            GameObject go = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find(cinematicId);
            if (go == null)
            {
                return false;
            }
            return (go.GetComponent<UnitViewComponent>() != null);
        }
        
        /// <summary>
        /// Returns defaultValue when the id or the view is missing; otherwise the stat lookup gets
        /// the same default.
        /// </summary>
        public float UnitStat(string cinematicId, string statName, float defaultValue)
        {
            GameObject go = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find(cinematicId);
            
            if (go == null)
            {
                return defaultValue;
            }
            
            var unitView = go.GetComponent<UnitViewComponent>();
            
            if (unitView == null)
            {
                return defaultValue;
            }

            return unitView.GetUnit().stats.GetStatValue(statName, defaultValue);
        }

        /// <summary>
        /// The unit must exist; a null lookup makes the call throw.
        /// </summary>
        public bool UnitIsFlipped(string cinematicId)
        {
            var unitView = FindCinematicUnit(cinematicId);
            return unitView.GetUnit().isFlipped;
        }

        [InstantCinematic]
        public void TeleportUnitI(UnitViewComponent unitView, Vector3 position)
        {
            unitView.GetUnit().Move(position);
        }

       [InstantCinematic]
        public void ReleaseCameraControlI()
        {
            MonoSingleton<CameraBase>.Instance.gameplayCamera.TakenOver = false;
        }

        [InstantCinematic]
        public void ForceGrabCameraControlI()
        {
            MonoSingleton<CameraBase>.Instance.gameplayCamera.TakenOver = true;
        }
        
        public Vector3 FixedPosition(float x, float y, float z)
        {
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Table keys are unit (required, throws if absent), animId, and optional fx, events and
        /// debugEvents. A handler is built when events or debugEvents is given. debugEvents becomes
        /// a log prefix for each animation event, and an event with no callback in the table is
        /// ignored.
        /// </summary>
        [InstantCinematic]
        public void PlayUnitAnimationComplexI(Table table)
        {
            UnitViewComponent unitView = table.TableValue<UnitViewComponent>("unit", null);

            if (unitView == null)
            {
                throw new System.Exception("Could not find unit");
            }

            string animId = table.TableValue<string>("animId");
            string fx = table.TableValue<string>("fx", null);
            Dictionary<string, System.Action<UnitViewComponent>> eventHandlers = table.TableValue<Dictionary<string, System.Action<UnitViewComponent>>>("events", null);
            string debugEvents = table.TableValue<string>("debugEvents", null);
            
            System.Action<Unit, string> unitEventHandler = null;
            if (eventHandlers != null || debugEvents != null)
            {
                unitEventHandler = (unit, eventId) =>
                {
                    if (debugEvents != null)
                    {
                        Debug.Log(debugEvents + ": Unit: " + unit.CodeName + " - Anim:" + animId + " - " +eventId );
                    }
                        
                    var hasValue = eventHandlers != null && eventHandlers.TryGetValue(eventId, out System.Action<UnitViewComponent> handleCallback) && handleCallback != null;
                    if (hasValue)
                    {
                        eventHandlers[eventId].Invoke(unit.unitView);
                    }
                };
            }          
            // The FX is attached before the animation starts.
            if (fx != null)
            {
                MonoSingleton<FXManager>.Instance.AddFXMegaToUnit(fx, unitView.GetUnit());
            }
            
            unitView.GetUnit().PlaySimpleAnimationActivity(animId, unitEventHandler);
        }

        /// <summary>
        /// Going from Vector2 to Vector3 sets z to 0; going back drops z, so (1, 2, 3) becomes (1,
        /// 2).
        /// </summary>
        public Vector3 V2toV3(Vector2 v)
        {
            return v;
        }

        public Vector2 V3toV2(Vector3 v)
        {
            return v;
        }

        /// <summary>
        /// Keys are projectile, source and target, plus optional initialVelocity (zero) and
        /// onReached. A dummy projectile entity is added to the stage and calls onReached, if
        /// given, when its callback fires.
        /// </summary>
        public void FireProjectileI(Table table)
        {
            string projectile = table.TableValue<string>("projectile");
            Vector3 source = table.TableValue<Vector3>("source");
            Vector3 target = table.TableValue<Vector3>("target");
            Vector3 initialVelocity = table.TableValue<Vector3>("initialVelocity", Vector3.zero);
            System.Action reachedHandler = table.TableValue<System.Action>("onReached", null);

            
            var dummy =  new FXProjectileSpawner.DummyProjectile(source, target, initialVelocity, (p) =>
            {
                    reachedHandler?.Invoke();
            });
            dummy.kind = projectile;
            
            Stage.instance.AddEntity(dummy);
        }

        /// <summary>
        /// The attach point's y is added to z, not y: a unit at (2, 3) with attach (0.5, 1) gives
        /// (2.5, 3, 1).
        /// </summary>
        public Vector3 UnitAttachPos(UnitViewComponent unitView, string attach)
        {
            var unit = unitView.GetUnit();
 
            var targetPosition = (Vector3) unit.position;
            
            var attachPoint = unit.GetAttachPoint(attach);
            targetPosition += new Vector3(attachPoint.x, 0f, attachPoint.y);
            
            return targetPosition;
        }

        /// <summary>
        /// Hands the provider to CinematicItemNested without calling it.
        /// </summary>
        public CinematicItem NestCinematic(System.Func<Cinematic> cinematicProvider)
        {
            return new CinematicItemNested(cinematicProvider);
        }

        /// <summary>
        /// Hides the HUD, instantiates the notification and finishes when its controller reports
        /// completion, showing the HUD again at that point. FinishCinematicSkip runs first, as with
        /// the fight items.
        /// </summary>
        public CinematicItem ShowNotification(string prefabName)
        {
            var notificationPanel = new CinematicItemWithDelegate((manager, item) =>
            {
                    MonoSingleton<PowerBarsVisibility>.Instance.HideHud(false, false);
                    var notificationPrefab = DataHelper.LoadNotificationPrefab(prefabName);
                    
                    var notificationInstance =  GameObject.Instantiate(notificationPrefab);
                    var notificationController = notificationInstance.GetComponentInChildren<TutorialNotificationController>();
                    notificationController.SetOnNotificationCompletedCallback(
                        ()=>
                        {
                            item.isDone = true;
                            MonoSingleton<PowerBarsVisibility>.Instance.ShowHud();
                        });
                    
                   
            });
            return new CinematicItemSequence(new List<CinematicItem>() 
            {
                FinishCinematicSkip(),
                notificationPanel
            });
        }
        
        /// <summary>
        /// Always acts on the unit with id "Legend", which must exist.
        /// </summary>
        public void RemoveSkill(string skillId)
        {
            FindCinematicUnit("Legend").GetUnit().skills.Remove(skillId);
        }

        /// <summary>
        /// No skip step and no HUD change, unlike ShowNotification; the item ends when the comic
        /// controller reports completion.
        /// </summary>
        public CinematicItem ShowComic(string prefabName)
        {
            var showComicItem = new CinematicItemWithDelegate((manager, item) =>
            {
                var comicPrefab = DataHelper.LoadComicPrefab(prefabName);

                var comicInstance = GameObject.Instantiate(comicPrefab);
                var comicController = comicInstance.GetComponentInChildren<ComicController>();
                comicController.SetOnComicCompletedCallback(()=> { item.isDone = true;});
                
            });

            return showComicItem;
        }
        
        /// <summary>
        /// Fades the playlist volume to 0 over 0.2 seconds and finishes without waiting for the
        /// fade.
        /// </summary>
        public CinematicItem StopPlayListMusic()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MasterAudio.FadePlaylistToVolume(0.0f, 0.2f);
                item.isDone = true;
            });
        }
        
        public CinematicItem NextMusicInPlayList()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MasterAudio.TriggerNextPlaylistClip();
                item.isDone = true;
            });
        }

        /// <summary>
        /// On start, calls FinishSkip; the item completes once the manager is no longer waiting for
        /// a skip.
        /// </summary>
        public CinematicItem FinishCinematicSkip()
        {
            return new CinematicItemWaitUntil(
                () => { return !MonoSingleton<CinematicManagerComponent>.Instance.WaitingForSkipping; },
                (manager) =>
                {
                    Debug.Log("SKIP: FinishCinematicSkip - Run");
                    MonoSingleton<CinematicManagerComponent>.Instance.FinishSkip();
                });
        }
        
        public CinematicItem DebugTriggerSkip()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CinematicManagerComponent>.Instance.SkipCinematic();
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Checks that the cinematic exists before queueing it, so an unknown name throws instead
        /// of being queued.
        /// </summary>
        public void DebugEnqueueCinematic(string cinematicId)
        {
            var encounter = MetagameManager.instance.EncounterManager.EncounterLogic;
            if (encounter.GetCinematic(cinematicId) == null)
            {
                throw new System.Exception("Could not find cinematic named " + cinematicId);
            }
            encounter.queueCinematic = cinematicId;
        }

        /// <summary>
        /// Needs an object named CanvasSkipCinematicFade with a Canvas in it or its children.
        /// </summary>
        public void DebugMakeSkipCoverTransparent()
        {
            GameObject canvasSkipCinematicFade = GameObject.Find("CanvasSkipCinematicFade");
            Canvas canvas =  canvasSkipCinematicFade.GetComponentInChildren<Canvas>();
            canvas.enabled = false;            
        }

        /// <summary>
        /// The value goes through AdjustedOrtoSize before it is stored.
        /// </summary>
        public void OverrideCinematicOrtoSize(float ortoSize)
        {
            var cameraBase = GameObject.FindObjectOfType<CameraBase>();
            cameraBase.cinematicOrthoSize = cameraBase.AdjustedOrtoSize(ortoSize);
        }

        public void OverrideIngameOrtoSize(float ortoSize)
        {
            var cameraBase = GameObject.FindObjectOfType<CameraBase>();
            cameraBase.inGameZoomOrthoSize = cameraBase.AdjustedOrtoSize(ortoSize);
        }

        public Unit ActiveUnit()
        {
            return Stage.instance.initiative.ActiveUnit;
        }

        /// <summary>
        /// Takes the first unit with that id, or logs an error and returns null when there is none.
        /// </summary>
        public UnitViewComponent UnitViewByUnitId(int unitId)
        {
            var unit = Stage.instance.units.FirstOrDefault(theUnit => theUnit.unitId == unitId);
            if (unit == null)
            {
                Debug.LogError(string.Format("Could not find unit with unitId: {0}", unitId));
                return null;
            }

            return unit.unitView;
        }
        
        /// <summary>
        /// The wrappers from here down read their providers when the item runs, call the matching
        /// immediate method, and finish in the same call without waiting for the sound, FX, skill
        /// or animation to end.
        /// </summary>
        public CinematicItem ExitToNextQuest(System.Func<string> nextQuestProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var nextQuest =  nextQuestProvider();
                ExitToNextQuestI(nextQuest);
                item.isDone = true;
            });
        }

        public CinematicItem PlaySound(System.Func<string> soundIdProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var soundId = soundIdProvider();
                PlaySoundI(soundId);
                item.isDone = true;
            });   
        }

        public CinematicItem PlayLoopeableSound(System.Func<string> soundNameProvider, System.Func<string> idProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var soundName = soundNameProvider();
                var id = idProvider();
                PlayLoopeableSoundI(soundName, id);
                item.isDone = true;
            });   
        }
        
        public CinematicItem StopLoopeableSound(System.Func<string> idProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var id = idProvider();
                StopLoopeableSoundI(id);
                item.isDone = true;
            });   
        }

        public CinematicItem PlayUnitSound(System.Func<string> cinematicIdProvider, System.Func<string> soundIdProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var cinematicId = cinematicIdProvider();
                var soundId = soundIdProvider();
                PlayUnitSoundI(cinematicId, soundId);
                item.isDone = true;
            });
        }

        /// <summary>
        /// All four providers are read before the skill is used; the item doesn't wait for the
        /// skill activity to finish.
        /// </summary>
        public CinematicItem UseSkillOnUnit(System.Func<UnitViewComponent> sourceUnitViewProvider, System.Func<string> skillIdProvider, System.Func<UnitViewComponent> targetUnitViewProvider, System.Func<Dictionary<string, System.Action<AbilityContext>>> callbacksProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var sourceUnitView = sourceUnitViewProvider();
                var skillId = skillIdProvider();
                var targetUnitView = targetUnitViewProvider();
                var callbacks = callbacksProvider();

                UseSkillOnUnitI(sourceUnitView, skillId, targetUnitView, callbacks);
                item.isDone = true;
            });
        }

        public CinematicItem AddFxToPosition(System.Func<string> fxNameProvider, System.Func<Vector3> positionProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var fxName = fxNameProvider();
                var position = positionProvider();
                AddFxToPositionI(fxName, position);
                item.isDone = true;
            });
        }

        public CinematicItem SendEventToFXMega(System.Func<GameObject> goProvider, System.Func<string> eventNameProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var go = goProvider();
                var eventName = eventNameProvider();
                SendEventToFXMegaI(go, eventName);
                item.isDone = true;
            });
        }

        public CinematicItem SendAnimationEventToUnit(System.Func<UnitViewComponent> unitViewProvider, System.Func<string> eventNameProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var unitView = unitViewProvider();
                var eventName =eventNameProvider();
               
                SendAnimationEventToUnitI(unitView, eventName);
                item.isDone = true;
            });
        }

        public CinematicItem AddFxToUnit(System.Func<string> fxNameProvider, System.Func<Unit> unitProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var fxName = fxNameProvider();
                var unit = unitProvider();
                AddFxToUnitI(fxName, unit);
                item.isDone = true;
            });
        }

        public CinematicItem KillGO(System.Func<GameObject> propGOProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var propGO = propGOProvider();
                KillGOI(propGO);
                item.isDone = true;
            });
        }
        
        public CinematicItem KillMultipleGO(System.Func<List<GameObject>> propGOsProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var propGOs = propGOsProvider();
                KillMultipleGOI(propGOs);
                item.isDone = true;
            });
        }

        public CinematicItem OverrideAnimation(System.Func<UnitViewComponent> unitViewProvider, System.Func<string> animationProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var unitView = unitViewProvider();
                var animation = animationProvider();
                OverrideAnimationI(unitView, animation);
                item.isDone = true;
            });
        }

        public CinematicItem RemoveOverrideAnimation(System.Func<UnitViewComponent> unitViewProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var unitView = unitViewProvider();
                RemoveOverrideAnimationI(unitView);
                item.isDone = true;
            });
        }

        public CinematicItem SpawnDebugSpher(System.Func<Vector3> positionProvider, System.Func<float> sizeProvider, System.Func<Color> colorProvider, System.Func<float> durationProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var position = positionProvider();
                var size = sizeProvider();
                var color = colorProvider();
                var duration = durationProvider();
                SpawnDebugSphere(position, size, color, duration);
                item.isDone = true;
            });
        }

        public CinematicItem TeleportUnit(System.Func<UnitViewComponent> unitViewProvider, System.Func<Vector3> positionProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var unitView = unitViewProvider();
                var position = positionProvider();
                TeleportUnitI(unitView, position);
                item.isDone = true;
            });   
        }
        public CinematicItem ReleaseCameraControl()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                ReleaseCameraControlI();
                item.isDone = true;
            });   
        }
        public CinematicItem ForceGrabCameraControl()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                ForceGrabCameraControlI();
                item.isDone = true;
            });   
        }
        
        /// <summary>
        /// The table is fetched when the item runs, and a missing unit still throws from
        /// PlayUnitAnimationComplexI.
        /// </summary>
        public CinematicItem PlayUnitAnimationComplex(System.Func<Table> tableProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var table = tableProvider();
                PlayUnitAnimationComplexI(table);
                item.isDone = true;
            });
        }
    }
}
