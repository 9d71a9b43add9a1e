/*
 * Runs the map scene. On start it either hands off to the adventure metagame scene or builds the
 * map from the loaded adventure config. It seeds the party, inventory and guild on a fresh save,
 * assigns quests to nodes on a new map, then creates node slots and visuals and sets up the HUD
 * and board. Clicking a node works in two steps: the first selects it and draws a dotted
 * Catmull-Rom path, and the second on the same node animates the dots and passes the move to the
 * game logic. Cinematics either run at once or wait in a queue drained by a coroutine started in
 * Start, and a shared counter tracks both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.DebugStuff;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Map.Screens.Store;
using Elrizo.Legends.View.Map.Screens.TeamManage;
using Elrizo.Legends.View.Map.Visuals;
using Elrizo.Legends.View.Screens.Transition;
using Elrizo.Legends.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Elrizo.Legends.View.Map
{
  public class NewMapManagerComponent : MonoSingleton<NewMapManagerComponent>
  {
    /// <summary>
    /// Cinematics waiting to play, in first-in first-out order; QueuedCinematicPlayer takes them
    /// from index 0.
    /// </summary>
    private List<Cinematic> queuedCinematics = new List<Cinematic> ();
    public MapContentData map;
    public NodeSlotComponent nodeSlotPrefab;
    public PartyTokenComponent partyToken;
    public MapLogicComponentNew gameLogic;
    public MapHeroBarComponent heroBar;
    public TeamManageHeroBarComponent heroBarTeamManage;
    public UIInventoryPanel inventoryBar;
    public GameObject pathDot;
    private ButtonToolbar debugToolbar;
    public NewMapCamera activeCamera;
    public FadeScreen fadeScreenPrefab;
    public GameObject mainHUDCanvas;
    public GameObject teamManageUI;
    public GameObject storeManageUI;
    public GameObject heroManageUI;
    /// <summary>
    /// Node picked by the first click of the two-click confirm; a second click on this same node
    /// starts the move, and the field is then cleared.
    /// </summary>
    public MapNodeDataComponent spotNodeSelected;
    public GameObject blockAllInputCanvas;
    public GameObject curtain;
    [SoundGroup]
    public string onTouchEnabledSound;
    [SoundGroup]
    public string onTouchDisabledSound;
    private GameObject mapCommentPopUpPrefab;
    public float commentYOffset = 0.3f;
    public float pathSpacing = 0.5f;
    /// <summary>
    /// True from the confirming click until the dot animation finishes and GoToNode is called;
    /// while set, further node clicks are ignored.
    /// </summary>
    private bool processingNodeClicked;
    /// <summary>
    /// Number of cinematic coroutines currently running, queued or direct; the queue player waits
    /// for this to reach zero before starting the next one.
    /// </summary>
    private int cinematicsRunningCounter;
    /// <summary>
    /// Number of comment pop-ups alive; each new pop-up is raised by this count so that stacked
    /// comments don't overlap.
    /// </summary>
    private int commentCounter;

    public int ignoreNExtremePoints;

    private void Awake ()
      {
      mapCommentPopUpPrefab = AssetBundleManager.LoadAsset<GameObject> ("scenario", "MapCommentPopUp");

      // The game logic gets its manager and party token references before Initialize, so
      // Initialize can already use them.
      gameLogic = FindObjectOfType<MapLogicComponentNew> ();
      gameLogic.manager = this;
      gameLogic.partyToken = partyToken;
      gameLogic.Initialize ();

      AddButtonToolbar ();

      // A fade screen is created only if none exists yet, so a FadeScreen carried over from an
      // earlier scene is reused; Start depends on the instance being present.
      if (MonoSingleton<FadeScreen>.Instance == null)
        {
        Instantiate (fadeScreenPrefab);
        }
      }

    private void Start ()
      {
      activeCamera           = FindObjectOfType<NewMapCamera> ();

      MonoSingleton<FadeScreen>.Instance.ShowFadeIn ();

      Instantiate (AssetBundleManager.LoadAsset<GameObject>("scenario","DiceGameRoot"));

      string currentAdventure = MetagameManager.instance.GameManager.CurrentAdventure;

      // Adventures whose id starts with "metagame-" are not played on this map: the camera is
      // disabled and the scene changes at once, skipping all map setup below.
      if (!string.IsNullOrEmpty(currentAdventure) && currentAdventure.StartsWith("metagame-"))
      {
        activeCamera.enabled = false;
        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("adventureMetagame"));
        return;
      }
      MapQuestAssigner         mapQuestAssigner = MetagameManager.instance.GameManager.LoadedQuestAssigner;
      MapQuestAssignerPerNodeList.AdventureConfig adventureConfig = MetagameManager.instance.GameManager.LoadedAdventureConfig;
      MapQuestAssignerPerNodeList.Config assignerConfig = MetagameManager.instance.GameManager.LoadedAssignerConfig;

      // The map prefab named in the adventure config is parented under this object and reset to
      // local origin, so its node positions are relative to the manager.
      var tmpMap = Instantiate (AssetBundleManager.LoadAsset<GameObject> ("scenario", adventureConfig.mapPrefab), transform);

      tmpMap.transform.ResetLocal ();
      map = tmpMap.GetComponent<MapContentData> ();

      activeCamera.mapImageTransform = map.backgroundTransform;
      activeCamera.Init ();

      var mapNodesHelper = new MapNodesHelper ();
      mapNodesHelper.PrepareNodes (map);

      storeManageUI.SetActive (true);
      teamManageUI.SetActive (true);

      // A save with no heroes is treated as a fresh run: the config party, inventory, food and
      // loot are added only then, so reloading a save does not grant them again.
      if (!IsFirstStepInitialized ())
        {
        foreach (string heroId in assignerConfig.party)
          {
          MetagameManager.instance.HeroManager.AddHero (heroId);
          }

        foreach (string itemId in adventureConfig.inventory)
          {
          MetagameManager.instance.InventoryManager.AddItem (itemId);
          }

        MetagameManager.instance.GuildManager.SetFood (adventureConfig.guild.food);
        MetagameManager.instance.GuildManager.SetLoot (adventureConfig.guild.loot);
        }

      // No quest statuses means a new map. Quests must be assigned here, before InitializeNodes,
      // because InitializeNodes only builds slots for nodes that have a status.
      if (!IsMapInitialized ())
        {
        Debug.LogFormat ("New Map Detected");

        AssignQuestsToNodes (mapQuestAssigner, map);
        InitializeGame ();
        }

      InitializeNodes (map.nodes);

      // Fallback for when the party is still empty after the config party was added: each starting
      // hero is resolved to a definition id and added.
      if (MetagameManager.instance.HeroManager.GetAllHeroes ().IsEmpty ())
        {
        MetagameManager.instance.HeroManager.StartingHeroes.ForEach (heroe =>
        {
          string heroeId = UnityDefinitionsParser.instance.DefinitionsByUnique.GetValueOrDefault (heroe).id;
          MetagameManager.instance.HeroManager.AddHero (heroeId);
        });

        // This will solve cases where the player gets interrupted before the first node and then
        // enters the game again.
        MetagameManager.instance.SaveGameManager.Save ();
        }

      InitializeHud ();

      gameLogic.InitializeBoard ();

      // Requires partyToken.currentNode to be set by this point; the camera snaps to it without
      // animating.
      Camera.main.GetComponent<NewMapCamera> ().CenterOnPosition (partyToken.currentNode.transform.position, false);
      // The queued cinematic player runs for as long as this component lives.
      StartCoroutine (QueuedCinematicPlayer ());

      MasterAudio.StartPlaylist ("Music");
      }

    /// <summary>
    /// A new run has no quest statuses until AssignQuestsToNodes creates them.
    /// </summary>
    private bool IsMapInitialized ()
      {
      return !MetagameManager.instance.MapManager.GetAllQuestStatuses ().IsEmpty ();
      }

    private bool IsFirstStepInitialized ()
      {
      return !MetagameManager.instance.HeroManager.GetAllHeroes ().IsEmpty ();
      }

    private void InitializeGame ()
      {
      // Marks the run as active and puts the party at the node with id "start" as the last visited
      // node.
      MetagameManager.instance.SaveGameManager.MarkRunAsActive ();

      string firstNodeId = "start";

      MetagameManager.instance.MapManager.LastNodeVisited = firstNodeId;
      }

    /// <summary>
    /// Fills both hero bars from the same hero list, initialises the inventory, store and team
    /// panels (hiding the team panel's main view), and loads the sound group of each party hero
    /// that has a sound asset id.
    /// </summary>
    private void InitializeHud ()
      {
      List<Hero> heroesInParty = MetagameManager.instance.HeroManager.GetAllHeroes ();

      heroBar.PopulateHeroBar (heroesInParty);
      heroBarTeamManage.PopulateHeroBar (heroesInParty);

      partyToken.UpdateHeroes ();
      FindObjectOfType<UIInventoryPanel> ().Initialize ();

      var storePanel = GameObject.Find ("StoreManagePanel").GetComponent<UIStorePanel> ();

      if (storePanel != null)
        {
        storePanel.Initialize ();
        }

      var teamManagePanel = GameObject.Find ("TeamManagePanelNew").GetComponent<UITeamManage> ();
      
      if (teamManagePanel != null)
        {
        teamManagePanel.Initialize ();
        teamManagePanel.mainPanel.SetActive (false);
        }


      foreach (Hero hero in heroesInParty)
        {
        if (hero.unitDefinition.soundConfig.assetId != null)
          {
          AudioController.Instance.LoadDynamicGroupAsset (hero.unitDefinition.soundConfig.assetId);
          }
        }
      }

    public void UpdateMapHeroBar ()
      {
      List<Hero> heroesInParty = MetagameManager.instance.HeroManager.GetAllHeroes ();
      heroBar.PopulateHeroBar (heroesInParty);
      }

    public void AssignQuestsToNodes (MapQuestAssigner assigner, MapContentData mapContent)
      {
      assigner.AssignQuests (mapContent, MetagameManager.instance.GameManager.CurrentAdventure);
      }
    
    /// <summary>
    /// Pairs each saved quest status with the node of the same nodeId; statuses with no matching
    /// node are skipped. The slot and its click callback are created before the definition lookup,
    /// so a node whose definition is missing still gets a slot. Tags come from the adventure config
    /// node of the same name, or an empty list if there is none.
    /// </summary>
    public void InitializeNodes (List<MapNodeDataComponent> nodes)
      {
      foreach (var questStatus in MetagameManager.instance.MapManager.GetAllQuestStatuses ())
        {
        var node = nodes.FirstOrDefault (theNode => theNode.nodeId == questStatus.nodeId);

        if (node == null)
          {
          continue;
          }
        string name = questStatus.questName;

        var slot = Instantiate (nodeSlotPrefab, node.transform);

        slot.node             = node;
        slot.callback         = NodeClickedHandler;
        node.slot             = slot;
        node.slot.Initialize ();

        MapQuestDefinition questDef = MetagameManager.instance.MapManager.GetMapQuestDefinition (name);

        if (questDef == null)
          {
          Debug.LogErrorFormat ("Map: Node {0} - questDefinition {1} does not exist", node.nodeId, name);
          continue;
          }

        // If the lookup above failed, the error is logged and the node is left without a definition.
        node.runtime.questDefinition = questDef;
        node.runtime.questStatus     = questStatus;

        MapQuestAssignerPerNodeList.ConfigNode configNode = MetagameManager.instance.GameManager.LoadedAdventureConfig.nodes.FirstOrDefault (theConfigNode => theConfigNode.name == node.nodeId);

        node.tags = configNode != null ?configNode.tags : new List<string>();

        if (questDef.visual != null)
          {
          var visual = Instantiate (AssetBundleManager.LoadAsset<GameObject> ("scenario", questDef.visual), node.transform).GetComponent<MapNodeVisual> ();
          node.visual = visual;

          visual.transform.ResetLocal ();
          visual.node = node;
          visual.Init ();

          // Intermediate nodes never show the visited marker, even when their status is visited.
          if (!node.isIntermediate && node.runtime.questStatus.visited)
            {
            node.visual.node.slot.ShowVisitedNode ();
            }
          }
        }

      // Every map node is initialised here, including any that got no quest status above, so each
      // node needs a status by now. Nodes left without a definition are skipped.
      foreach (var node in nodes)
        {
        if (node.runtime.questDefinition != null)
          {
          node.runtime.questDefinition.init (node.runtime.questStatus);
          }
        }
      }

    /// <summary>
    /// First click on a clickable node: it becomes the selection, the party turns toward it, other
    /// clickable neighbours go back to default, the node shows confirm, and the old path dots are
    /// replaced. A second click on the selected node confirms the move instead.
    /// </summary>
    public void NodeClickedHandler (MapNodeDataComponent theNode)
      {
      List<MapNodeDataComponent> currentNeighbours = gameLogic.currentNeighbours;

      // Clicks are dropped while a confirmed move is waiting for its dot animation.
      if (!gameLogic.CanClickNode (theNode) || processingNodeClicked)
        {
        return;
        }

      partyToken.CancelPartyMovement ();

      if (theNode == spotNodeSelected)
        {
        MasterAudio.PlaySound ("krl_sfx_mapGeneric_nodeConfirm");

        processingNodeClicked = true;
        partyToken.SetFlagVisibility (false);

        theNode.slot.ShowTargeted ();

        var removePoints = FindObjectsOfType<RemovePointIfTeamIsCloserThan> ();

        float sequenceDelay = 0f;
        // Each path dot pops to 1.2 and back, and each starts 0.05 s after the one before. With 10
        // dots the final delay is 0.5 s, and GoToNode runs after that delay.
        removePoints.Reverse ().ForEach (point =>
        {
          point.gameObject.transform
            .DOScale (1.2f, 0.1f)
            .SetDelay (sequenceDelay).OnComplete (delegate
            {
              point.gameObject.transform.DOScale (1f, 0.25f);
              });
          sequenceDelay += 0.05f;
        });

        DOTween
          .Sequence ()
          .PrependInterval (sequenceDelay).OnComplete (delegate
          {
            processingNodeClicked = false;
            gameLogic.GoToNode (theNode);
            });

        spotNodeSelected = null;
        return;
        }

      MasterAudio.PlaySound ("krl_sfx_mapGeneric_nodeSelect");
      partyToken.SetFlagVisibility (false);
      partyToken.PartyLookAt (theNode, gameLogic.CalculatePathToNode (theNode));

      spotNodeSelected = theNode;

      foreach (MapNodeDataComponent node in currentNeighbours)
        {
        if (gameLogic.CanClickNode (node) && node != theNode)
          {
          node.slot.ShowDefault ();
          }
        }

      theNode.slot.ShowConfirm ();

      ClearPathPoints ();
      DrawPathToNode(theNode);
      }

    /// <summary>
    /// Destroys every path dot in the scene, found through its RemovePointIfTeamIsCloserThan
    /// component.
    /// </summary>
    public void ClearPathPoints ()
      {
      FindObjectsOfType<RemovePointIfTeamIsCloserThan> ().ForEach<RemovePointIfTeamIsCloserThan> (point =>
      {
        Destroy (point.gameObject);
        });
      }

    /// <summary>
    /// Gets the path from the game logic and draws it as dots; the same array is returned to the
    /// caller.
    /// </summary>
    public Vector3[] DrawPathToNode (MapNodeDataComponent theNode)
      {
      Vector3[] currentPath = gameLogic.CalculatePathToNode (theNode);
      StringBuilder line = new StringBuilder ();

      Vector3 prevPoint = currentPath[0];
      line.AppendFormat ("StartPos: {0} - {1}\n", gameLogic.currentNode.transform.position.ToStringDetailed (), (prevPoint - gameLogic.currentNode.transform.position).magnitude);

      for (var i = 0; i < currentPath.Length; i++)
        {
        var point = currentPath[i];
        line.AppendFormat ("Point: {0} - {1} - {2}\n", 1, point.ToStringDetailed (), (point - prevPoint).magnitude);
        prevPoint = point;
        }

      line.AppendFormat ("EndPos:{0} - {1}\n", theNode.transform.position.ToStringDetailed (), (theNode.transform.position - prevPoint).magnitude);

      ShowGroupPath (currentPath, Color.white);

      return currentPath;
      }

    private void Update ()
      {
      if (debugToolbar != null)
        {
        // Shows the debug toolbar only while the ChallengeCheats option is on; this is checked
        // every frame.
        debugToolbar.gameObject.SetActive (SROptions.Current.DefaultContainer.ChallengeCheats);
        }
      }

    /// <summary>
    /// These lookups return the first matching node in map.nodes, or null if none matches.
    /// </summary>
    public MapNodeDataComponent FindNodeById (string nodeId)
      {
      return map.nodes.FirstOrDefault (node => node.nodeId == nodeId);
      }

    public MapNodeDataComponent FindNodeByQuestId (string questId)
      {
      return map.nodes.FirstOrDefault (node => node.runtime.questDefinition?.id == questId);
      }

    public MapNodeDataComponent FindNodeByQuestInstanceId (string questInstanceId)
      {
      return map.nodes.FirstOrDefault (node => node.runtime.questStatus.questInstanceId == questInstanceId);
      }

    public void RunCinematic (Cinematic cinematic, Action callbackMethod)
      {
      StartCoroutine (RunCinematicCoroutine (cinematic, callbackMethod));
      }

    /// <summary>
    /// Each MoveNext advances the cinematic one step, and this coroutine waits exactly one frame
    /// between steps whatever the step yielded. The callback runs before the counter drops, so
    /// IsCinematicRunning is still true during the callback.
    /// </summary>
    private IEnumerator RunCinematicCoroutine (Cinematic cinematic, Action callbackMethod)
      {
      cinematicsRunningCounter++;
      var routine = cinematic.run (null);

      while (routine.MoveNext ())
        {
        // make sure we call it in the next frame
        yield return null;
        }

      callbackMethod ();
      cinematicsRunningCounter--;
      }

    public bool IsCinematicRunning
      {
      // Also true while cinematics are only queued, so callers treat a pending cinematic the same
      // as one that is playing.
      get { return cinematicsRunningCounter > 0 || queuedCinematics.Count > 0; }
      }

    private IEnumerator QueuedCinematicPlayer ()
      {
      while (true)
        {
        // wait until there are no cinematics running.
        yield return new WaitUntil (() => cinematicsRunningCounter == 0);

        // then wait until one cinematic is queued
        yield return new WaitUntil (() => queuedCinematics.Count > 0);

        // The item is taken off the queue before it runs. During the run the counter is above
        // zero, so IsCinematicRunning stays true.
        Cinematic cinematic = queuedCinematics[0];
        queuedCinematics.RemoveAt (0);

        yield return RunCinematicCoroutine (cinematic, () =>
        {
          Debug.LogFormat ("Running Queued Cinematic");
          });
        }
      }

    /// <summary>
    /// Places the pop-up above the first party unit. With commentYOffset 0.3, the first live
    /// comment sits at +0, the second at +0.3 and the third at +0.6. It grows from 0.9 to 1.2 and
    /// drifts up 1 unit, and after time seconds it is destroyed and frees its stacking slot.
    /// </summary>
    public void ShowComment (Color color, Color outlineColor, string text, float time)
      {
      commentCounter++;
      var popup = Instantiate (mapCommentPopUpPrefab);
      popup.transform.position = partyToken.unitsOnMap[0].transform.position + new Vector3 (0, commentYOffset * (commentCounter - 1), 0f);

      var lpu = popup.GetComponent<LabelPopUp> ();
      lpu.textMeshProUGUI.color        = color;
      lpu.textMeshProUGUI.outlineColor = outlineColor;
      lpu.TextValue                    = text;

      DG.Tweening.Sequence sequence = DOTween.Sequence ();

      popup.transform.localScale = Vector3.one * 0.9f;
      popup.transform.DOScale (Vector3.one * 1.2f, 0.4f).SetEase (Ease.OutSine);
      popup.transform.DOLocalMoveY (popup.transform.localPosition.y + 1f, 1f);

      sequence.PrependInterval (time).OnComplete (delegate
      {
        commentCounter--;
        Destroy (popup.gameObject);
        });
      }

    /// <summary>
    /// Builds the debug toolbar under the hero bar's parent, with buttons for a clean restart,
    /// revealing encounters, opening a health buff store, forcing a re-entry and showing tutorials.
    /// It is shown or hidden in Update.
    /// </summary>
    private void AddButtonToolbar ()
      {
      var toolbarPrefab = AssetBundleManager.LoadAsset<GameObject> ("scenario", "MapDebugToolbar");

      if (toolbarPrefab == null)
        {
        return;
        }

      // This local hides the field; it is copied to the field only at the end. When the prefab is
      // missing, the field stays null.
      var debugToolbar = Instantiate (toolbarPrefab, heroBar.transform.parent).GetComponent<ButtonToolbar> ();
      debugToolbar.AddButton ("CleanStart", () =>
      {
        gameLogic.RestartCleanSave ();
        });

      debugToolbar.AddButton ("RevealEncounters", () =>
      {
        FindObjectsOfType<MapNodeVisual> ().ForEach (visual =>
        {
          visual.Reveal ();
          });
        });
      debugToolbar.AddButton ("BuffStore", () =>
      {
        var storeModel = new BuffStoreModelAdapter (AssetBundleManager.LoadAsset<BuffStoreAsset> ("scenario", "BuffStoreHealthAsset"),
                     MetagameManager.instance.HeroManager.PartySize);

        var uiBuffStorePanel = GameObject.Find ("BuffStoreManagePanel").GetComponentInChildren<UIBuffStorePanel> (true);
        uiBuffStorePanel.SetupStorePanel (storeModel, () => { });
        uiBuffStorePanel.OpenWindow (false);
        });

      debugToolbar.AddButton ("Force Reenter", () =>
      {
        gameLogic.Reenter ();
        });

      debugToolbar.AddButton ("Orbs tutorial", () =>
        {
          GameObject obj = AssetBundleManager.LoadAsset<GameObject>("scenario", "TutorialHighlightMap");
          var tut = Instantiate(obj).GetComponent<TutorialGuidedMap>();

          MapHeroBarPortraitComponent firstHeroPortrait = FindObjectOfType<MapHeroBarPortraitComponent>();
          tut.ShowOrbsBar(firstHeroPortrait.portraitContent);
        });
        
      debugToolbar.AddButton ("Pointer Tutorial", () =>
        {
          TutorialGuidedMap.ShowTutorialByName("PointerMode");
        });
        
      debugToolbar.AddButton ("Zoom Tutorial", () =>
        {
          TutorialGuidedMap.ShowTutorialByName("ZoomMode");
        });

      this.debugToolbar = debugToolbar;
      }

    public void ShowGroupPath (Vector3[] currentPath, Color color, bool drawFirstNode = true)
      {
      // Dots come out of the spline sampler about 0.25 units apart, and each appears 0.05 s after
      // the previous one.
      Vector2[] dotPositions = DrawPathSpline (currentPath);

      float sequenceDelay = 0f;
      for (int i = 0; i < dotPositions.Length; i++)
        {
        var point = dotPositions[i];
        var item = Instantiate (pathDot, point, Quaternion.identity);
        item.transform.localScale = Vector3.zero;
        item.transform
          .DOScale (1f, 0.3f)
          .SetEase (Ease.OutBack)
          .SetDelay (sequenceDelay);

        sequenceDelay += 0.05f;

        item.GetComponent<SpriteRenderer> ();
        }
      }

    /// <summary>
    /// Walks the path at a fixed step of 0.25 units. Distance left over from one segment carries
    /// into the next. For example, on a segment 0.6 long, samples fall at 0, 0.25 and 0.5 (t = 0,
    /// 0.417, 0.833), and the next segment starts at 0.15. End control points are clamped to the
    /// first and last waypoints.
    /// </summary>
    public Vector2[] DrawPathSpline (Vector3[] waypoints)
      {
      Vector3 prevPoint = waypoints[0];
      float maxSegmentsLength = 0.25f;

      List<Vector2> pointCoordinates = new List<Vector2> ();

      Vector3 currPoint = Vector3.zero;

      float elapsedDistance = 0f;

      for (var i = 0; i < waypoints.Length - 1; i++)
        {
        if (i == waypoints.Length - 2)
          {
          break;
          }

        Vector3 ptZero = waypoints[Mathf.Max (i - 1, 0)];
        Vector3 ptOne  = waypoints[i];
        Vector3 ptTwo  = waypoints[i + 1];
        Vector3 ptThree = waypoints[Mathf.Min (i + 2, waypoints.Length - 1)];

        float linePointsDistance = Vector3.Distance (ptOne, ptTwo);

        while (elapsedDistance < linePointsDistance)
          {
          currPoint = CatmullRom (ptZero, ptOne, ptTwo, ptThree, elapsedDistance / linePointsDistance);
          pointCoordinates.Add (currPoint);

          elapsedDistance += maxSegmentsLength;
          }

        elapsedDistance -= linePointsDistance;
        }

      return pointCoordinates.ToArray ();
      }

    /// <summary>
    /// Uniform Catmull-Rom with tension 0.5. At t = 0 the weights are 0, 1, 0, 0, so the result is
    /// start; at t = 1 they are 0, 0, 1, 0, so the result is end.
    /// </summary>
    private static Vector3 CatmullRom (Vector3 previous, Vector3 start, Vector3 end, Vector3 next, float elapsedTime)
      {
      float squaredTime = elapsedTime * elapsedTime;
      float cubedTime   = squaredTime * elapsedTime;

      return previous * (-0.5f * cubedTime + squaredTime - 0.5f * elapsedTime) +
             start * (1.5f * cubedTime + -2.5f * squaredTime + 1.0f) +
             end * (-1.5f * cubedTime + 2.0f * squaredTime + 0.5f * elapsedTime) +
             next * (0.5f * cubedTime - 0.5f * squaredTime);
      }

    public void LoadMapSceneFromCinematic ()
      {
      // Stops the tweens on the hero units so none of them touch objects after the scene unloads.
      // The HUD fades in 0.3 s, and the cleanup and scene change wait for the screen fade-out to
      // finish.
      partyToken.unitsOnMap.ForEach (heroUnit =>
      {
        heroUnit.DOKill ();
        });

      mainHUDCanvas.GetComponent<CanvasGroup> ().DOFade (0f, 0.3f);

      MonoSingleton<FadeScreen>.Instance.ShowFadeOut ().OnComplete (() =>
      {
        CleanupBeforeChangeScene ();

        TransitionSceneComponent.TransitionToNextScene ("scenes", SceneDB.GetScene ("map"));
        });
      }

    public void LoadAdventureMetagameSceneFromCinematic ()
      {
      partyToken.unitsOnMap.ForEach (heroUnit =>
      {
        heroUnit.DOKill ();
        });

      mainHUDCanvas.GetComponent<CanvasGroup> ().DOFade (0f, 0.3f);

      MonoSingleton<FadeScreen>.Instance.ShowFadeOut ().OnComplete (() =>
      {
        CleanupBeforeChangeScene ();

        TransitionSceneComponent.TransitionToNextScene ("scenes", SceneDB.GetScene ("adventureMetagame"));
        });
      }

    public void LoadQuestSceneFromCinematic ()
      {
      partyToken.unitsOnMap.ForEach (heroUnit =>
      {
        heroUnit.DOKill ();
        });

      mainHUDCanvas.GetComponent<CanvasGroup> ().DOFade (0f, 0.3f);

      MonoSingleton<FadeScreen>.Instance.ShowFadeOut ().OnComplete (() =>
      {
        CleanupBeforeChangeScene ();

        // The fight scene needs Stage.instance cleared before it loads.
        Stage.instance = null;
        TransitionSceneComponent.TransitionToNextScene ("scenes", SceneDB.GetScene ("fight"));
        });
      }


    public void LoadMetagameScene ()
      {
      MonoSingleton<FadeScreen>.Instance.ShowFadeOut ().OnComplete (() =>
      {
        // The return scene is read before MetagameManager.instance is set to null, because after
        // that the lookup can no longer run.
        string adventurerMetagameScene = MetagameManager.instance.Player.AdventureManager.GetReturnToMetagameScene ();
        MetagameManager.instance = null;
        TransitionSceneComponent.TransitionToNextScene ("scenes", SceneDB.GetScene (adventurerMetagameScene));
        });
      }

    /// <summary>
    /// Clears the pending emergent interrupt result and removes each hero's exoskeleton data asset
    /// before the scene changes.
    /// </summary>
    public void CleanupBeforeChangeScene ()
      {
      MetagameManager.instance.MapManager.EmergentInterruptResult = null;
      MetagameManager.instance.HeroManager.GetAllHeroes ().ForEach(hero =>
      {
        hero.exoSkeletonDataAsset = null;
        });
      }

    /// <param name="cinematic">Cinematic.</param>
    public void QueueCinematic (Cinematic cinematic)
      {
      queuedCinematics.Add (cinematic);
      }

    /// <returns>The quest.</returns>
    /// <param name="oldQuest">Old quest.</param>
    /// <param name="newQuestDefinition">New quest definition.</param>
    public MapQuestStatus ReplaceQuest (MapQuestStatus oldQuest, MapQuestDefinition newQuestDefinition)
      {
      // Changes the status in place and returns the same object, so any other holder of oldQuest
      // sees the new quest. Only the visited flag survives the Reset. The old visual is destroyed
      // and a new one is built if the new definition has one. The added hook runs before init.
      string nodeId = oldQuest.nodeId;

      // theNode is null when nodeId is null or matches no node, and no visual is then created.
      MapNodeDataComponent theNode = FindNodeById (nodeId);

      if (theNode != null)
        {
        theNode.runtime.questDefinition = newQuestDefinition;

        if (theNode.visual != null)
          {
          Destroy (theNode.visual.gameObject);
          }
        }

      bool visited = oldQuest.visited;

      // Restore MapQuestStatus to its default state
      oldQuest.quest = newQuestDefinition;
      oldQuest.questName = newQuestDefinition.id;
      oldQuest.Reset ();
      oldQuest.visited = visited;

      if (theNode != null && newQuestDefinition.visual != null)
        {
        var visual = Instantiate (AssetBundleManager.LoadAsset<GameObject> ("scenario", newQuestDefinition.visual), theNode.transform).GetComponent<MapNodeVisual> ();
        theNode.visual = visual;

        visual.transform.ResetLocal ();
        visual.node = theNode;
        visual.Init ();

        if (!theNode.isIntermediate && theNode.runtime.questStatus.visited)
          {
          theNode.slot.ShowVisitedNode ();
          }
        }

      if (newQuestDefinition.added != null)
        {
        newQuestDefinition.added (oldQuest);
        }

      newQuestDefinition.init (oldQuest);

      return oldQuest;
      }
    }
}
