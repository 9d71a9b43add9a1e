/*
 * Runs the adventure map's turn loop as a Unity coroutine: it places the party on the last visited
 * node, waits for the player to pick a reachable neighbour, and moves the token one node at a time
 * toward the target. At each node it runs a fixed pipeline of reach, fight, fight result, resolve
 * and custom travel. Progress is shared with the metagame map manager through GoToNode,
 * ReachPending, the pending ephemeral quest and the last quest status and fight result. Starting a
 * fight loads another scene and stops every coroutine. When the map scene loads again, the loop
 * resumes by processing the stored fight result. The exitLogic flag ends the loop once a fight or
 * game over takes over.
 */
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.Battlechest.Common.PathFinderUtil;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class MapLogicComponentNew : MonoBehaviour
    {
        /// <summary>
        /// Slot name for the extra savegame that StorePreSavegame writes and RestorePreSavegame
        /// reads back, so both must use the same key.
        /// </summary>
        public const string PRE_SAVEGAME_NAME = "preStepSavegame";

        [NonSerialized] public NewMapManagerComponent manager;
        [NonSerialized] public PartyTokenComponent partyToken;
        [NonSerialized] public MapNodeDataComponent currentNode;
        [NonSerialized] public bool gameOver;

        [NonSerialized] public List<MapNodeDataComponent> currentNeighbours;

        [NonSerialized] public MapNodeDataComponent startnode;
        [NonSerialized] public MapNodeDataComponent endNode;

        [NonSerialized] public bool isReenter;

        /// <summary>
        /// Set when a fight is launched or the game is over. Every stage checks it after running a
        /// sub-step and stops the loop once it is true.
        /// </summary>
        private bool exitLogic;
        /// <summary>
        /// Written by GoToNode or Reenter from input handlers. LogicCoroutine polls it, copies it
        /// into GoToNode and resets it to null.
        /// </summary>
        private MapNodeDataComponent newTargetNode;

        /// <summary>
        /// Shortest-path tables keyed by their source node. RecalcDijkstras refills them for the
        /// current, start and boss nodes, and DistanceBetweenNodes adds other sources on demand.
        /// </summary>
        private Dictionary<MapNodeDataComponent, GenericDijkstra<MapNodeDataComponent>> dijkstras = new Dictionary<MapNodeDataComponent, GenericDijkstra<MapNodeDataComponent>>();

        public void Initialize()
        {
            // PartyReachedNode is the only code here that clears partyIsMoving. Without this
            // hookup, TravelToNode would keep waiting after the token arrives.
            partyToken.reachedNode = this.PartyReachedNode;
        }

        public void InitializeBoard()
        {
            // Start and end nodes are found by fixed ids. RecalcDijkstras later uses them as cache
            // keys.
            startnode = manager.FindNodeById("start");
            endNode = manager.FindNodeById("boss");
            HideMapGUI();

            // An empty GoToNode is turned into null because the loop treats any non-null value as
            // a pending move.
            if (string.IsNullOrEmpty(MetagameManager.instance.MapManager.GoToNode))
                MetagameManager.instance.MapManager.GoToNode = null;

            var lastNode = MetagameManager.instance.MapManager.LastNodeVisited;
            var lastNodeToken = manager.FindNodeById(lastNode);
            // A missing node is only logged. The code still places the token and uses the null
            // result as currentNode.
            if (lastNodeToken == null)
            {
                Debug.LogErrorFormat("The board is trying to start on the node {0} quest", lastNode);
            }
            manager.partyToken.SetToNode(lastNodeToken, true);
            currentNode = lastNodeToken;
            // Neighbours must be computed before the loop starts, because GiveControlToUser and
            // GoToNode read currentNeighbours.
            CalcCurrentNeighbours();

            StartCoroutine(LogicCoroutine());
        }

        public IEnumerator CheckStartNode()
        {
            // Runs the full node pipeline for the start node only on the first entry, while it is
            // still marked unvisited.
            if (currentNode.nodeId == "start" && !currentNode.runtime.questStatus.visited)
            {
                foreach (var coroutineDataYield in ProcessNode(false))
                {
                    yield return coroutineDataYield;
                }
            }
        }

        public IEnumerator ReturnFromFightCoroutine()
        {
            // With no stored fight result, ProcessNodeFight(true) relaunches combat if the last
            // quest still lists encounters. The true argument forces the enter-combat cinematic.
            // With a stored result, ProcessNode(true) skips reach and fight and goes straight to
            // applying the result.
            if (!MetagameManager.instance.MapManager.LastFightResult.HasValue)
            {
                foreach (var coroutineDataYield in ProcessNodeFight(true))
                {
                    yield return coroutineDataYield;
                }
                if (exitLogic) yield break; 
            }
            else
            {
                foreach (var coroutineDataYield in ProcessNode(true))
                {
                    yield return coroutineDataYield;
                }
            }
        }

        /// <summary>
        /// Main loop. It gives the player control when nothing is pending, turns a chosen node into
        /// GoToNode, and then steps toward it. Each step moves one node and processes that node.
        /// </summary>
        public IEnumerator LogicCoroutine()
        {

            //this blocks all ui input, it is deactivated right before GiveControlToUser()
            MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(true);

            // Start-node handling and fight-return handling each run to completion before the loop
            // begins. Either one can set exitLogic.
            yield return StartCoroutine(CheckStartNode());
            yield return StartCoroutine(ReturnFromFightCoroutine());

            if (exitLogic)
                yield break;

            while (true)
            {
                IMapManager mapManager = MetagameManager.instance.MapManager;
                // True only when a GoToNode is set and differs from the current node, for example
                // after ForceReturn. In that case the player is not asked for input.
                var isGotoNullOrOther = mapManager.GoToNode != null && currentNode.nodeId != mapManager.GoToNode;
                var hasPedingEphmeral = MetagameManager.instance.MapManager.HasPendingEphemeral;
                // Runs at most once because of the break. It acts as a guarded wait: when no
                // reach, ephemeral quest or other target is pending, control is handed to the
                // player until a node is chosen.
                while (!mapManager.ReachPending && !hasPedingEphmeral && !isGotoNullOrOther)
                {
                    //this is way to make player input start after auto actions where auto actions set the GoToNode to null
                    waiting = false;
                    MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);
                    GiveControlToUser();
                    yield return new WaitUntil(() => newTargetNode != null);
                    // The history screenshot is taken after the choice and before input is blocked
                    // and the move starts.
                    MetagameManager.instance.SaveGameManager.SaveHistoryScreenshot();
                    MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(true);
                    waiting = true;
                    // The choice is stored in the map manager so the travel loop below, and any
                    // later save, see the same target.
                    mapManager.GoToNode = newTargetNode.nodeId;
                    newTargetNode = null;
                    break;
                }
                // Keeps stepping while a target or a forced reach exists. Example: the target is
                // three nodes away and the two intermediate quests do not run. Each pass moves one
                // node, ProcessNodeReach leaves GoToNode set, and the third pass arrives and
                // clears it.
                while (mapManager.ReachPending || mapManager.GoToNode != null)
                {
                    var targetNode = manager.FindNodeById(mapManager.GoToNode);
                    HideMapGUI(targetNode);
                    
                    // A pending reach reprocesses the current node in place. Both flags are
                    // cleared first so this branch runs only once.
                    if (mapManager.ReachPending)
                    {
                        mapManager.GoToNode = null;
                        mapManager.ReachPending = false;
                    }
                    else if (currentNode.nodeId != mapManager.GoToNode)
                    {
                        // Only the first node of the path to the target is travelled per pass, so
                        // every node crossed gets its own ProcessNode.
                        var path = currentNode.neighbourdata.GetPathToTerminalNode(targetNode);
                        var nextNode = path[0];

                        MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(true);
                        foreach (var coroutineDataYield in TravelToNode(nextNode, targetNode))
                        {
                            yield return coroutineDataYield;
                        }
                        MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);
                        currentNode = nextNode;
                    }
                    // Neighbours and distance caches are refreshed after every move, because
                    // blocked paths and reveal distances depend on the new position.
                    CalcCurrentNeighbours();

                    foreach (var coroutineDataYield in ProcessNode(false))
                    {
                        yield return coroutineDataYield;
                    }
                    if (exitLogic)
                        yield break;
                }
                // Waits a frame before checking again, so a pass where nothing changes cannot spin
                // within one frame.
                yield return null;
            }
        }

        /// <summary>
        /// Moves the token to one adjacent node and waits until the token reports arrival.
        /// </summary>
        IEnumerable TravelToNode(MapNodeDataComponent node, MapNodeDataComponent targetNode)
        {
            // Only normal nodes are recorded, so ForceReturn always goes back to the last
            // non-intermediate node.
            if (!currentNode.isIntermediate)
                MetagameManager.instance.MapManager.PreviousNormalNode = currentNode.nodeId;

            if (!currentNode.isIntermediate)
            {
                AbilityContext leavingNormalNodeEvent = new AbilityContext();
                leavingNormalNodeEvent.SetObject("TO", targetNode);
                leavingNormalNodeEvent.SetObject("FROM", currentNode);
                // The empty loop enumerates the returned sequence so that every handler of the
                // leaving event runs before the move starts.
                foreach (AbilityContext context in MetagameManager.instance.MapManager.DispatchEvent("leavingNormalNode", leavingNormalNodeEvent))
                {
                }
            }

            // Uses the stored connection geometry between the two adjacent nodes, not a multi-hop
            // path.
            Vector3[] path = CalculatePathToImmediateNode(node);
            partyIsMoving = true;
            manager.partyToken.MoveToNode(node, path);
            // The camera flag is set only while the token is moving and is cleared once
            // PartyReachedNode clears partyIsMoving.
            manager.activeCamera.heroMovingToQuest = true;
            while (partyIsMoving)
            {
                yield return null;
            }
            manager.activeCamera.heroMovingToQuest = false;
        }

        /// <summary>
        /// Node pipeline. When fromFight is false it records the node, runs reach (or the ephemeral
        /// reach) and the fight launch. It then always applies any fight result, resolves the node,
        /// runs custom travel, handles ephemeral quests and saves.
        /// </summary>
        public IEnumerable ProcessNode(bool fromFight)
        {
            if (!fromFight)
            {
                // LastNodeVisited is saved here and is where InitializeBoard puts the token on the
                // next scene load.
                MetagameManager.instance.MapManager.LastNodeVisited = currentNode.nodeId;

                if (!MetagameManager.instance.MapManager.HasPendingEphemeral)
                    foreach (var coroutineDataYield in ProcessNodeReach())
                    {
                        yield return coroutineDataYield;
                    }
                else
                {
                    // A pending ephemeral quest replaces the node's normal reach. It is activated
                    // first so LastQuestStatus refers to it.
                    MetagameManager.instance.MapManager.ActivateEphermeral();
                    foreach (var coroutineDataYield in ProcessEphemeralReach())
                    {
                        yield return coroutineDataYield;
                    }
                }

                // A stage that ends the loop still saves the game before the iterator stops.
                if (exitLogic)
                {
                    MetagameManager.instance.SaveGameManager.Save();
                    yield break;
                }

                foreach (var coroutineDataYield in ProcessNodeFight(false))
                {
                    yield return coroutineDataYield;
                }

                if (exitLogic)
                {
                    MetagameManager.instance.SaveGameManager.Save();
                    yield break;
                }
            }

            // Runs even without a fight: ProcessFightResult does nothing when no result is stored.
            foreach (var coroutineDataYield in ProcessFightResult())
            {
                yield return coroutineDataYield;
            }
            foreach (var coroutineDataYield in ProcessNodeResolve())
            {
                yield return coroutineDataYield;
            }
            foreach (var coroutineDataYield in ProcessNodeCustomTravel())
            {
                yield return coroutineDataYield;
            }
            isReenter = false;

            // The ephemeral quest that just ran is disabled before checking for another one.
            if (MetagameManager.instance.MapManager.IsEphemeralQuest)
                MetagameManager.instance.MapManager.DisableEphemeral();

            //if another ephemeral quest is pending we want to repeat the node
            if (MetagameManager.instance.MapManager.HasPendingEphemeral)
                MetagameManager.instance.MapManager.GoToNode = currentNode.nodeId;

            MetagameManager.instance.SaveGameManager.Save();
        }

        /// <summary>
        /// Handles arrival at currentNode. An intermediate node may have its quest swapped by an
        /// emergent interrupt. The quest's shouldRun decides whether arrival stops travel and plays
        /// the onReach cinematic.
        /// </summary>
        public IEnumerable ProcessNodeReach()
        {
            Debug.LogFormat("Processing Node {0}", currentNode.nodeId);
            if (currentNode.isIntermediate)
            {
                if (currentNode.runtime.questDefinition.canHaveInterrupt)
                {
                    // When an interrupt quest is returned, the node's definition and status are
                    // replaced and the status is reset. The new quest then goes through shouldRun
                    // below as if it had been there from the start.
                    var questDefinition = EmergentEventManager.Interrupt(currentNode);
                    if (questDefinition != null)
                    {
                        MetagameManager.instance.MapManager.QuestAssigned(questDefinition);
                        currentNode.runtime.questDefinition = questDefinition;
                        currentNode.runtime.questStatus.quest = currentNode.runtime.questDefinition;
                        currentNode.runtime.questStatus.questName = currentNode.runtime.questDefinition.id;
                        currentNode.runtime.questStatus.Reset();
                        MonoSingleton<NewMapManagerComponent>.Instance.ClearPathPoints();
                    }
                }
            }
            else
            {
                // Arriving at a normal node hides the party flag.
                partyToken.SetFlagVisibility(false);
            }
            if (currentNode.runtime.questDefinition.shouldRun(currentNode.runtime.questStatus))
            {
                MetagameManager.instance.MorgueManager.ReportStartedQuest(currentNode.runtime.questStatus);
                if (currentNode.isIntermediate)
                {
                    MonoSingleton<NewMapManagerComponent>.Instance.ClearPathPoints();
                }
                // Clearing GoToNode here ends multi-hop travel at the first node whose quest runs,
                // even if the chosen target was farther on.
                MetagameManager.instance.MapManager.GoToNode = null;
                currentNode.runtime.questStatus.visited = true;
                Cinematic cinematic = currentNode.runtime.questDefinition.cinematics.GetValueOrDefault("onReach");
                if (cinematic != null)
                {
                    manager.RunCinematic(cinematic, () =>
                    {
                        Debug.LogFormat("CinematicFinished");
                    });
                    // The cinematic runs asynchronously, so the pipeline waits frame by frame
                    // until the manager reports that no cinematic is running.
                    while (MonoSingleton<NewMapManagerComponent>.Instance.IsCinematicRunning)
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                // A quest that does not run still clears GoToNode if this node was the target, so
                // travel stops on arrival.
                if (MetagameManager.instance.MapManager.GoToNode == currentNode.nodeId)
                    MetagameManager.instance.MapManager.GoToNode = null;
            }
        }

        /// <summary>
        /// Ephemeral reach always clears the target and plays the onReach cinematic of the
        /// ephemeral quest held in LastQuestStatus.
        /// </summary>
        public IEnumerable ProcessEphemeralReach()
        {
            MetagameManager.instance.MapManager.GoToNode = null;
            Cinematic cinematic = MetagameManager.instance.MapManager.LastQuestStatus.quest.cinematics.GetValueOrDefault("onReach");
            manager.RunCinematic(cinematic, () =>
            {
                Debug.LogFormat("CinematicFinished");
            });
            while (MonoSingleton<NewMapManagerComponent>.Instance.IsCinematicRunning)
            {
                yield return null;
            }
        }


        /// <summary>
        /// Launches combat when the last quest status lists encounters. Otherwise it does nothing.
        /// </summary>
        public IEnumerable ProcessNodeFight(bool firstCheck)
        {
            MapQuestStatus questStatus = MetagameManager.instance.MapManager.LastQuestStatus;
            MapQuestDefinition questDefinition = questStatus.quest;
            if (questStatus.encounters.Count > 0)
            {
                // Set before any scene change, so callers stop their pipelines after this step.
                exitLogic = true;

                // The debug option can record a result without playing the fight. With auto-win it
                // records WIN directly. Otherwise a first dialog choice of index 1 opens a result
                // picker, and index 0 falls through to the real fight.
                if (SROptions.Current.DefaultContainer.SkipFightCheat)
                {
                    FightResult fightResult = FightResult.WIN;
                    bool skipCombat = false;
                    if (SROptions.Current.DefaultContainer.SkipFightCheatAutoWin)
                    {
                        skipCombat = true;
                    }
                    else
                    {
                        var confirmEnterCombat = MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(
                            "Enter Fight?",
                            new[] { "Ok", "Cancel" }, null, new bool[2], -1);

                        yield return new WaitUntil(() => confirmEnterCombat.value.HasValue);

                        // Picker indices map onto fightResults in order, so "Win" is 0 and WIN,
                        // "Lose" is 1 and LOSE, and "Leave" is 2 and LEAVE. "Leave" is offered
                        // only when the quest allows abandoning combat.
                        if (confirmEnterCombat.value.Value == 1)
                        {
                            skipCombat = true;

                            FightResult[] fightResults = { FightResult.WIN, FightResult.LOSE, FightResult.LEAVE };

                            var fightResultOptions = new List<string>
                        {
                            "Win",
                            "Lose",
                        };
                            if (questDefinition.canAbandonCombat(questStatus))
                            {
                                fightResultOptions.Add("Leave");
                            }

                            confirmEnterCombat = MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(
                            "Fight Result?",
                            fightResultOptions.ToArray(), null, new bool[2], -1);

                            yield return new WaitUntil(() => confirmEnterCombat.value.HasValue);

                            fightResult = fightResults[confirmEnterCombat.value.Value];

                        }

                    }
                    if (skipCombat)
                    {
                        // The result is registered before the scene loads. ProcessFightResult
                        // picks it up after the map scene starts again.
                        MetagameManager.instance.MapManager.RegisterFightResult(fightResult);

                        // As written, LOSE loads the scene named "victory" and every other result
                        // reloads the map.
                        string scene = fightResult == FightResult.LOSE ? "victory" : "map";
                        Elrizo.AssetBundles.AssetBundleManager.LoadScene("scenes", SceneDB.GetScene(scene));
                        // Stops every coroutine on this component, including the loop that is
                        // running this iterator.
                        StopAllCoroutines();
                        yield break;
                    }
                }

                //force enter fight cinematic
                if (!questDefinition.skipEnterCombatCinematic | firstCheck)
                {
                    // Builds a short cinematic: a 0.1 s pause, cinematic mode on, and a zoom into
                    // the current node with a value of 1.5.
                    var cinematicSequencer = new CinematicMapHelper();
                    MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(true);

                    //way to hide all mapGuiButtons before starting fight
                    var uiVisualController = FindObjectOfType<UIMapWindowsVisualController>();
                    if (uiVisualController != null)
                    {
                        uiVisualController.HideMapWindows();
                    }


                    Cinematic cinematicEnterCombat = cinematicSequencer.Cinematic
                        (
                            new List<CinematicItem>
                            {
                                cinematicSequencer.Sleep(0.1f),
                                cinematicSequencer.SetCinematicMode(true),
                                cinematicSequencer.CameraZoomMap(() => "IN", () => currentNode.nodeId, () => 1.5f)
                            }
                        );
                    manager.RunCinematic(cinematicEnterCombat, () =>
                    {
                        Debug.LogFormat("EnterCombatCinematic Finished");
                    });
                    while (MonoSingleton<NewMapManagerComponent>.Instance.IsCinematicRunning)
                    {
                        yield return null;
                    }
                }

                // The HUD is made transparent and its running tweens are killed before the quest
                // scene is loaded.
                CanvasGroup mapAlphaFader = manager.mainHUDCanvas.GetComponent<CanvasGroup>();
                mapAlphaFader.alpha = 0;
                mapAlphaFader.DOKill();
                manager.LoadQuestSceneFromCinematic();

                //Remove all coroutines so no user input and no more processing
                StopAllCoroutines();
                yield break;
            }
        }


        /// <summary>
        /// Applies a stored fight result once. It clears encounters and the result, sets the node's
        /// visual state, plays the matching cinematic and signals a won combat.
        /// </summary>
        public IEnumerable ProcessFightResult()
        {
            FightResult? fightResult = MetagameManager.instance.MapManager.LastFightResult;
            if (fightResult.HasValue)
            {
                var questStatus = MetagameManager.instance.MapManager.LastQuestStatus;
                var questDefinition = questStatus.quest;

                // encounters are cleared after the result is processed if we process them twice enemies get wierd
                questStatus.encounters = new List<string>();

                FightResult result = fightResult.Value;
                // Cleared before any yield, so re-entering the pipeline cannot apply the same
                // result twice.
                MetagameManager.instance.MapManager.ClearFightResult();

                Cinematic cinematic;
                bool skipSleep;
                string visualState;
                string completionState;
                // WIN shows "solved" and LEAVE shows "escaped". Both use the quest's own cinematic
                // and sleep setting. Every other value, LOSE included, shows "escaped", plays the
                // "devLoseQuest" onLoseCombat cinematic and never inserts the opening pause. All
                // three branches use "solved" as the completion state.
                switch (result)
                {
                    case FightResult.WIN:
                        cinematic = questDefinition.cinematics.GetValueOrDefault("onWinCombat");
                        visualState = "solved";
                        completionState = "solved";
                        skipSleep = questDefinition.skipOnResolveSleep;
                        break;
                    case FightResult.LEAVE:
                        cinematic = questDefinition.cinematics.GetValueOrDefault("onLeaveCombat");
                        visualState = "escaped";
                        completionState = "solved";
                        skipSleep = questDefinition.skipOnResolveSleep;
                        break;
                    default:
                        cinematic = MetagameManager.instance.MapManager.GetMapQuestDefinition("devLoseQuest").cinematics.GetValueOrDefault("onLoseCombat");
                        visualState = "escaped";
                        completionState = "solved";
                        skipSleep = true;
                        break;
                }

                // Quests that manage their own visual state skip both the state change and the
                // reveal.
                if (!questDefinition.manualVisualState)
                {
                    currentNode.SetVisualState(visualState, completionState);
                    currentNode.RevealNode();
                }
                

                //this is how we control how items between nodes are delivered
                //we can control the order in which they are executed from here on
                if (cinematic != null)
                {
                    // Works on a copy of the item list, so the inserted waits never change the
                    // quest definition. Example: a 3-item cinematic with no skipSleep becomes 1 s
                    // wait, the 3 items, then 0.5 s wait.
                    var resultCinematic = new Cinematic { items = new List<CinematicItem>(cinematic.items) };
                    if (!skipSleep)
                        resultCinematic.items.Insert(0, new CinematicWaitTime(1));
                    //add one final waittime at the end of the cinemtaic
                    resultCinematic.items.Add(new CinematicWaitTime(0.5f));
                    manager.RunCinematic(resultCinematic, () =>
                    {
                        Debug.LogFormat("AfterCombatResultCinematic: {0}", result);
                    });
                    while (MonoSingleton<NewMapManagerComponent>.Instance.IsCinematicRunning)
                    {
                        yield return null;
                    }
                }

                if (result == FightResult.WIN)
                {
                    MetagameManager.instance.MapManager.DispatchEventToAllHandlers("combatWon", new AbilityContext());
                }
            }
        }

        /// <summary>
        /// Plays the onResolve cinematic once for auto-resolving quests, guarded by the resolved
        /// flag. It marks visited normal nodes and, when the quest consumes a day, ends the turn
        /// and dispatches afterProcessingNode.
        /// </summary>
        public IEnumerable ProcessNodeResolve()
        {
            MapQuestStatus questStatus = MetagameManager.instance.MapManager.LastQuestStatus;
            MapQuestDefinition questDefinition = questStatus.quest;
            Cinematic cinematic = questDefinition.cinematics.GetValueOrDefault("onResolve");
            if (!questStatus.resolved && questDefinition.autoResolve)
            {
                questStatus.resolved = true;
                if (cinematic != null)
                {
                    var resultCinematic = new Cinematic { items = new List<CinematicItem>(cinematic.items) };
                    if (!questDefinition.skipOnResolveSleep)
                        resultCinematic.items.Insert(0, new CinematicWaitTime(1));
                    manager.RunCinematic(resultCinematic, () =>
                    {
                        Debug.LogFormat("AfterResolveCinematic");
                    });
                    while (MonoSingleton<NewMapManagerComponent>.Instance.IsCinematicRunning)
                    {
                        yield return null;
                    }
                }
            }
            if (!currentNode.isIntermediate && questStatus.visited)
            {
                currentNode.slot.ShowVisitedNode();
            }

            MetagameManager.instance.MorgueManager.ReportEndedQuest(currentNode.runtime.questStatus);
            // A null consumesDay counts as consuming a day. Only normal nodes end the guild turn,
            // but the afterProcessingNode event is dispatched for intermediate nodes too.
            if (questDefinition.consumesDay == null || questDefinition.consumesDay(questStatus))
            {
                // end of day call using abilities so we can also attach stuff to this end of day
                if (!currentNode.isIntermediate)
                {
                    MetagameManager.instance.GuildManager.TurnEnded();
                }
                AbilityContext afterProcessNodeEvent = new AbilityContext();
                afterProcessNodeEvent.SetObject("NODE", currentNode);
                // After each context yielded by the dispatch, the loop waits for any cinematic a
                // handler started before moving to the next one.
                foreach (AbilityContext context in MetagameManager.instance.MapManager.DispatchEvent("afterProcessingNode", afterProcessNodeEvent))
                {
                    while (MonoSingleton<NewMapManagerComponent>.Instance.IsCinematicRunning)
                    {
                        yield return null;
                    }
                }
            }
            // gameOver is set from outside this code. It is turned into exitLogic here so the main
            // loop stops after this node.
            if (gameOver)
            {
                exitLogic = true;
            }
        }

        /// <summary>
        /// Plays the quest's onCustomTravel cinematic, if any, as the last stage of the node
        /// pipeline.
        /// </summary>
        public IEnumerable ProcessNodeCustomTravel()
        {
            MapQuestStatus questStatus = MetagameManager.instance.MapManager.LastQuestStatus;
            MapQuestDefinition questDefinition = questStatus.quest;
            Cinematic cinematic = questDefinition.cinematics.GetValueOrDefault("onCustomTravel");
            if (cinematic != null)
            {
                manager.RunCinematic(cinematic, () =>
                {
                    Debug.LogFormat("AfterCustomTravel");
                });
                while (MonoSingleton<NewMapManagerComponent>.Instance.IsCinematicRunning)
                {
                    yield return null;
                }
            }
        }


        /// <summary>
        /// Click handler. It is ignored while the loop is not waiting for input or when the node is
        /// not a currently reachable terminal neighbour. Unlike CanClickNode, it does not check
        /// direction.
        /// </summary>
        public void GoToNode(MapNodeDataComponent theNode)
        {
            if (waiting) return;
            if (!currentNeighbours.Contains(theNode)) return;
            newTargetNode = theNode;
        }

        public void Reenter()
        {
            // Targeting the current node makes the loop set GoToNode to the node it is already on,
            // so the node is processed again without travel.
            newTargetNode = currentNode;
            isReenter = true;
        }

        private bool partyIsMoving;
        private void PartyReachedNode(MapNodeDataComponent node)
        {

            partyIsMoving = false;
        }

        /// <summary>
        /// Inverted on purpose: waiting is true while the loop is busy and false while it waits for
        /// the player.
        /// </summary>
        public bool IsWaitingForInput => !this.waiting;
        /// <summary>
        /// Starts true so clicks are ignored until the first GiveControlToUser window.
        /// </summary>
        protected bool waiting = true;

        public bool CanClickNode(MapNodeDataComponent theNode)
        {
            // A node is clickable only when it is reachable, the loop is accepting input and the
            // node lies away from the start.
            return currentNeighbours.Contains(theNode) && !waiting && IsFartherToStart(theNode);
        }

        public void ForceReturn()
        {
            // Picked up by the loop's next pass as a GoToNode that differs from the current node,
            // so the party walks back without player input.
            MetagameManager.instance.MapManager.GoToNode = MetagameManager.instance.MapManager.PreviousNormalNode;
        }

        public void StorePreSavegame()
        {
            MetagameManager.instance.SaveGameManager.AddExtraSave(PRE_SAVEGAME_NAME);
        }

        public void RestorePreSavegame()
        {
            MetagameManager.instance.SaveGameManager.LoadExtraSave(PRE_SAVEGAME_NAME);
            // Loads the extra save and then reloads the map scene through Restart.
            Restart();
        }

        public void RestartCleanSave()
        {
            MetagameManager.instance.SaveGameManager.RestartRun();
            Restart();
        }

        public void Restart()
        {
            // Clearing the metagame singleton before reloading the map scene makes the new scene
            // start from freshly loaded metagame state.
            MetagameManager.instance = null;
            Elrizo.AssetBundles.AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("map"));
        }

        public Vector3[] CalculatePathToNode(MapNodeDataComponent theNode)
        {
            // Returns the full vector path through all hops to a terminal node.
            // CalculatePathToImmediateNode below covers only one connection.
            return currentNode.neighbourdata.GetVectorPathToTerminalNode(theNode);
        }

        public Vector3[] CalculatePathToImmediateNode(MapNodeDataComponent theNode)
        {
            return currentNode.neighbourdata.GetConnectionToNode(theNode).GetPathTo(theNode.neighbourdata);
        }

        /// <summary>
        /// Tells whether a node lies away from the start. Horizontal maps compare x: with current x
        /// 3 and node x 5, 3 − 5 = −2 ≤ 0, so the result is true, and equal x also counts. Vertical
        /// maps compare y the same way. Other maps check whether the first connection toward the
        /// node has the current node as its A end.
        /// </summary>
        public bool IsFartherToStart(MapNodeDataComponent node)
        {
            string mapOrientation = MetagameManager.instance.GameManager.LoadedAdventureConfig.mapOrientation;
            if (mapOrientation == "Horizontal")
                return currentNode.transform.position.x - node.transform.position.x <= 0;
            if (mapOrientation == "Vertical")
                return currentNode.transform.position.y - node.transform.position.y <= 0;
            var firstPathNode = currentNode.neighbourdata.GetPathToTerminalNode(node)[0];
            return currentNode.neighbourdata.GetConnectionToNode(firstPathNode).A == currentNode.neighbourdata;
        }

        protected void GiveControlToUser()
        {
            // Party movement is interrupted and every node slot is hidden before the slots for
            // this turn are shown.
            partyToken.InterruptPartyMovement(true);
            HideMapGUI();
            currentNode.slot.ShowOverNode();
            currentNeighbours.ForEach(node =>
            {
                if (IsFartherToStart(node))
                {
                    node.slot.ShowDefault();
                }
            });
            // Every node on the paths to the reachable neighbours, intermediate ones included, is
            // listed once and asked whether it reveals itself when close.
            foreach (var neighbourNode in currentNeighbours.SelectMany(neighbour => currentNode.neighbourdata.GetPathToTerminalNode(neighbour)).Distinct())
            {
                if (neighbourNode.runtime.questDefinition.autoRevealWhenClose(neighbourNode.runtime.questStatus))
                    neighbourNode.RevealNode();
            }
            foreach (var theNode in manager.map.nodes)
            {
                if (theNode.runtime.questDefinition == null)
                    continue;
                // Each edge weighs 0.5, so the distance is half the hop count. Example: a node 3
                // hops away is at 1.5 and is considered only if its reveal distance is at least
                // 1.5.
                float distance = DistanceBetweenNodes(currentNode, theNode);
                // Intermediate nodes use a separate reveal distance from normal nodes.
                var revealDistance = theNode.isIntermediate ? theNode.runtime.questDefinition.revealDistanceIntermediate : theNode.runtime.questDefinition.revealDistance;
                // Only nodes within their reveal distance of the current node are considered, and
                // autoRevealWhenClose then decides the reveal.
                if (distance <= revealDistance)
                {
                    if (theNode.runtime.questDefinition.autoRevealWhenClose(theNode.runtime.questStatus))
                        theNode.RevealNode();
                }
            }
            // The reenter marker is shown only when the current quest would run again and allows
            // reentering. Selecting it goes through Reenter.
            if (currentNode.runtime.questDefinition.shouldRun(currentNode.slot.node.runtime.questStatus) &&
                currentNode.runtime.questDefinition.canReenter(currentNode.runtime.questStatus))
            {
                currentNode.slot.ShowReenterNode();
            }
        }

        protected void HideMapGUI(MapNodeDataComponent exceptNode = null)
        {
            // Hides every slot except the one for exceptNode. Nodes without a slot are skipped.
            manager.map.nodes.ForEach(node =>
            {
                if (node != exceptNode)
                {
                    if (node.slot != null)
                    {
                        node.slot.Hide();
                    }
                }
            });
        }

        protected void CalcCurrentNeighbours()
        {
            // Keeps only terminal neighbours whose whole path, intermediate nodes included,
            // contains no node whose quest reports itself blocked.
            currentNeighbours = currentNode.neighbourdata.GetTerminalNeighbours()
                .Where(terminal => !currentNode.neighbourdata.GetPathToTerminalNode(terminal).Any(node => node.runtime.questDefinition.isBlocked(node.runtime.questStatus))).ToList();
            // Caches are rebuilt here because the current node changes on every call.
            RecalcDijkstras();
        }

        public void RecalcDijkstras()
        {
            // Clearing first drops tables that DistanceBetweenNodes added for earlier sources.
            // When current is also start or end, the later assignment overwrites the earlier one.
            dijkstras.Clear();
            dijkstras[currentNode] = GetDijkstra(currentNode);
            dijkstras[startnode] = GetDijkstra(startnode);
            dijkstras[endNode] = GetDijkstra(endNode);
        }

        public GenericDijkstra<MapNodeDataComponent> GetDijkstra(MapNodeDataComponent node)
        {
            // Sized by the node count, with a constant edge cost of 0.5, neighbours taken from
            // each node's neighbour list, and every node accepted. The result is a hop-count
            // distance scaled by 0.5.
            GenericDijkstra<MapNodeDataComponent> dijkstra = new GenericDijkstra<MapNodeDataComponent>(
                    manager.map.nodes.Count,
                    (n1, n2) =>
                    {
                        return 0.5f;
                    },
                    n1 =>
                    {
                        return n1.neighbourdata.neighbourNodes;
                    },
                    (component, dataComponent) =>
                    {
                        return true;
                    });
            dijkstra.Calculate(node);
            return dijkstra;
        }

        public float DistanceBetweenNodes(MapNodeDataComponent n1, MapNodeDataComponent n2)
        {
            // Uses the cached table for n1 when present. Otherwise it builds one and keeps it
            // until the next RecalcDijkstras.
            GenericDijkstra<MapNodeDataComponent> dijkstra = dijkstras.GetValueOrDefault(n1, null);
            if (dijkstra == null)
            {
                dijkstra = GetDijkstra(n1);
                dijkstras[n1] = dijkstra;
            }
            return dijkstra.GetDistance(n2);
        }

    }
}
