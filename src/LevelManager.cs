/*
 * Runs a fight scene made from a chain of encounter templates placed side by side on one shared
 * hex board. Start instantiates the templates, sizes one board for all of them, marks walkable
 * hexes for each, adds a turn-marker unit, sets up the camera, parallax, audio and encounter
 * logic, and then starts the first fight. Each FightEnded event either moves currEncounterIndex to
 * the next template and starts that fight, or runs the victory or defeat sequence, which records
 * the result and changes scene. When runCinematics is set, cinematics go through the cinematic
 * manager and are polled until its isCinematicRunning flag clears. The encounters list and
 * currEncounterIndex are the state that most methods share.
 */
using UnityEngine;
using Elrizo.Battlechest.Client.View;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using DarkTonic.MasterAudio;
using UnityEngine.Events;
using Elrizo.Legends;
using Elrizo.Legends.Controller;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Model;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using static Elrizo.Legends.Model.Game.Units.States;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Encounters;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Services;
using Elrizo.Legends.Services.UserReports;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Paralax;
using Elrizo.Legends.View.Screens.Transition;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elrizo.Legends.View.Metagame.Screens.Arena;
using Elrizo.Legends.View.Achievements;
using Stopwatch = System.Diagnostics.Stopwatch;

/// <summary>
/// Scene-level controller that other code reaches through
/// MonoSingleton&lt;LevelManager&gt;.Instance, in the same way this class reaches the other
/// singletons.
/// </summary>
public class LevelManager : MonoSingleton<LevelManager>
{
    [Header("Encounter Team Settings")]
    List<EncounterTemplate> encounters = new List<EncounterTemplate>();
    /// <summary>
    /// When false, every cinematic lookup is skipped and StartEncounterFight sets the camera limits
    /// directly instead of growing them.
    /// </summary>
    public bool runCinematics = false;

    /// <summary>
    /// Found by path in Start, which throws if it is missing. Every instantiated template is
    /// parented under it.
    /// </summary>
    GameObject enviromentGO;

    /// <summary>
    /// Index into encounters. It is set to 0 when the level is built and only advanced after a won
    /// fight that still has a template after it, so it stays below encounters.Count.
    /// </summary>
    [HideInInspector] public int currEncounterIndex;

    [Serializable]
    public struct LevelEncountersData
    {
        [HideInInspector] public bool hasEnded;
        public List<StatsData> spawnData;
        public List<StatsData> spawnDataPlayer;
        [Tooltip("Reference to encounters that must be drawed as static for cinematic intro")]
        public int[] encounterStaticRefs;
        /// <summary>
        /// Minimum and maximum camera limits on each axis for this encounter's data.
        /// </summary>
        public float cameraLimitXMax;
        public float cameraLimitXMin;
        public float cameraLimitYMax;
        public float cameraLimitYMin;
    }

    [HideInInspector]
    public List<GameObject> dummyUnits = new List<GameObject>();

    /// <summary>
    /// Rows of padding above and below the combined board. CreateLevelFromFile adds twice this to
    /// the height and starts every origin at row 2.
    /// </summary>
    public const int hexVerticalOffset = 2;
    /// <summary>
    /// Columns of padding on each side of the combined board; width gets 8 extra, and the first
    /// origin is at column 4. UpdateHexGridEncounterBlocks also uses it as the distance of its
    /// blocking columns from the current encounter.
    /// </summary>
    public const int hexHorizontalOffset = 4;

    public ParalaxPropDefinition defaultParalaxDefinition;
    /// <summary>
    /// -1 means a random seed is drawn for the LevelRoom; any other value gives a repeatable room.
    /// </summary>
    public int generatorSeed = -1;

    /// <summary>
    /// Counts turns for the "OnEndTurn" + number cinematic lookup. It is only ever incremented in
    /// this class, so numbering carries on across the encounters of one scene.
    /// </summary>
    private int turnCount = 0;

    public FadeScreen fadePrefab;

    /// <summary>
    /// Created in CreateLevelFromFile; its templateDefinitions decide which templates are loaded.
    /// </summary>
    private LevelRoom room;

    /// <summary>
    /// Paired with OnDisable so that only an enabled manager reacts to FightEnded.
    /// </summary>
    public void OnEnable()
    {
        Events.instance.AddListener<FightEnded>(FightEndedHandler);
    }

    public void OnDisable()
    {
        Events.instance.RemoveListener<FightEnded>(FightEndedHandler);
    }

    /// <summary>
    /// Turns of units flagged NOT_IN_INITIATIVE_BAR never trigger end-turn cinematics. Such a turn
    /// is counted only when the next unit is a normal one, so a run of flagged units counts once at
    /// its end. A normal unit's turn always counts and starts the cinematic check.
    /// </summary>
    public void FightEndTurn()
    {
        if (Stage.instance.initiative.ActiveUnit.states.IsOn("NOT_IN_INITIATIVE_BAR"))
        {
            if (!Stage.instance.initiative.NextActiveUnit.states.IsOn("NOT_IN_INITIATIVE_BAR"))
                turnCount++;

            return;
        }

        turnCount++;

        StartCoroutine(FightEndTurnCorutine());
    }

    /// <summary>
    /// Runs at most two cinematics in order: first whatever cinematic name the encounter logic
    /// queued, then the one keyed by turn. For example, with turnCount 3 it looks up "OnEndTurn3".
    /// </summary>
    public IEnumerator FightEndTurnCorutine()
    {
        if (runCinematics == false)
            yield break;

        EncounterLogic currentEncounter = MetagameManager.instance.EncounterManager.EncounterLogic;

        Cinematic queuedCinematic = currentEncounter.GetCinematic(currentEncounter.queueCinematic);
        // Cleared before running, so a queued cinematic plays only once even if the turn ends
        // again while it runs.
        currentEncounter.queueCinematic = null;

        if (queuedCinematic != null)
        {
            yield return StartCoroutine(RunCinematicCoroutine(queuedCinematic, false, true));
        }

        Cinematic onEndCinematic = currentEncounter.GetCinematic("OnEndTurn" + turnCount.ToString());
        if (onEndCinematic != null)
        {
            // turnNumber is written into the encounter context only when a matching turn cinematic
            // exists.
            currentEncounter.encounterContext.SetInt("turnNumber", turnCount);
            yield return StartCoroutine(RunCinematicCoroutine(onEndCinematic, true, true));
        }
    }

    /// <summary>
    /// Drives a cinematic to completion from a coroutine. Each frame until the manager clears
    /// isCinematicRunning, it ticks the turn action controller with a CameraIgnore tick.
    /// </summary>
    public IEnumerator RunCinematicCoroutine(Cinematic cinematic, bool isEndTurnCinematic = false, bool hideCinematicBars = true)
    {
        // The flag is raised before the cinematic starts, so the wait loop below cannot read a
        // false value on its first pass.
        MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning = true;
        MonoSingleton<CinematicManagerComponent>.Instance.RunCinematic(cinematic, hideCinematicBars);

        while (MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning)
        {
            Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo()
            {
                position = Vector2.zero,
                type = TurnActionController.TickInfoType.CameraIgnore,
                infoOnly = false,
                referenceGameobject = gameObject,
            });
            yield return null;
        }

        // Only end-of-turn cinematics hand control back to the power bars' end-turn handling.
        if (isEndTurnCinematic)
        {
            MonoSingleton<PowerBarsVisibility>.Instance.FightEndTurn();
        }
    }

    public void FightEndedHandler(FightEnded theEvent)
    {
        StartCoroutine(FightEndCorutine(theEvent));
    }

    /// <summary>
    /// Waits for the initiative bar tween to finish, lowers music, hides the HUD and pauses one
    /// second. A good-side win then revives heroes and either moves to the next template or shows
    /// victory; any other winner leads to defeat. For example, with 3 templates: at index 1, 2 &lt;
    /// 3 starts the next fight; at index 2, 3 &lt; 3 fails and victory is shown.
    /// </summary>
    IEnumerator FightEndCorutine(FightEnded theEvent)
    {
        while (InitiativeBar.initiativeInst.tweening)
        {
            yield return new WaitForEndOfFrame();
        }

        // MasterAudio fades every playlist to 0.3 volume over 1 second.
        MasterAudio.FadeAllPlaylistsToVolume(0.3f, 1.0f);
        yield return MonoSingleton<PowerBarsVisibility>.Instance.HideHud().WaitForCompletion();


        yield return new WaitForSeconds(1);

        if (theEvent.group == UnitGroup.GoodSide)
        {
            Stage.instance.ReviveHeroes();
            if (currEncounterIndex + 1 < encounters.Count)
            {
                StartCoroutine(FightEndedHandlerCoroutine());
            }
            else
            {
                StartCoroutine(ShowVictoryCoroutine());
            }
        }
        else
        {
            StartCoroutine(ShowDefeatedCoroutine());
        }
    }

    private void CreateHexaGrid(Vector2 offset)
    {
    }

    /// <summary>
    /// Re-syncs unit hex positions and obstacle flags, then raises UnitTargettingChanged so
    /// targeting is recomputed.
    /// </summary>
    private void OffsetHexaGrid(float xOffset)
    {
        SetUnitsObstacleStatus();
        Events.instance.Raise(new UnitTargettingChanged());
    }

    public void RecreateHexaGrid()
    {
        SetUnitsObstacleStatus();
        Events.instance.Raise(new UnitTargettingChanged());
    }

    /// <summary>
    /// Returns the largest orthographic size (half the visible height) that keeps the view inside
    /// bounds. Taller-than-wide bounds are fitted by width. Otherwise it uses half the bound
    /// height, shrunk when the screen would be wider than the bounds. At a 16:9 ratio, bounds of
    /// 20x10 give 5, since the width 17.78 is under 20. Bounds of 16x10 give 0.5*16/1.778 = 4.5.
    /// </summary>
    public float SetMaxOrthosizeCamera(UnityEngine.Bounds bounds)
    {
        float screenRatio = (float)Screen.width / (float)Screen.height;

        if (bounds.size.x < bounds.size.y)
            return bounds.size.x / (2.0f * Camera.main.aspect);

        float cameraHeight = bounds.size.y / 2;
        float cameraWidth = screenRatio * cameraHeight;

        float finalValue = cameraHeight;

        float totalCameraWidth = 2f * cameraWidth;

        if (totalCameraWidth > bounds.size.x)
            finalValue = (0.5f * (bounds.size.x / screenRatio));

        return (finalValue);
    }

    /// <summary>
    /// Order matters here. CreateLevelFromFile must run first, because it fills encounters and
    /// builds the board that AddTurnMarker, the camera code, the obstacle sync and the hidden-hex
    /// setup all read.
    /// </summary>
    void Start()
    {
        // The fade screen is created here only when the scene has none, and it is then set to
        // update.
        if (MonoSingleton<FadeScreen>.Instance == null)
        {
            Instantiate(fadePrefab);
            MonoSingleton<FadeScreen>.Instance.updating = true;
        }

        Debug.Log("Start");
        if (CombatLog.instance != null)
            CombatLog.instance = null;

        enviromentGO = GameObject.Find("World/Enviroment");

        if (enviromentGO == null)
            throw new Exception("Error: GameObject World/Enviroment required.");

        CreateLevelFromFile();
        AddTurnMarker();

        MonoSingleton<CameraBase>.Instance.inGameMaxOrthoSize = SetMaxOrthosizeCamera(encounters[currEncounterIndex].selectedEncounterDef.encounterData.encounterLimits);

        float defaultOrthosize = MonoSingleton<CameraBase>.Instance.GetComponent<Camera>().orthographicSize;
        // The min and max arguments are the current size and the in-game maximum, so the result is
        // the smaller of the two. A default of 6 with a maximum of 4.5 becomes 4.5.
        MonoSingleton<CameraBase>.Instance.GetComponent<Camera>().orthographicSize = Mathf.Clamp(defaultOrthosize, defaultOrthosize, MonoSingleton<CameraBase>.Instance.inGameMaxOrthoSize);

        // Logic is loaded by the GameObject name that LoadLevelTemplates gave the first template,
        // so renaming there changes which logic is found.
        MetagameManager.instance.EncounterManager.LoadEncounterLogic(encounters[0].name);
        MetagameManager.instance.EncounterManager.EncounterLogic.encounterContext.SetInt("turnNumber", 1);

        var paralaxes = FindObjectOfType<ParalaxEditorManager>();
        // Parallax layers are sized from each template's background limits, in template order.
        paralaxes.SetSizes(encounters.Select(template => template.selectedEncounterBkg.backgroundLimits.size).ToList());
        // Templates without their own prop definition fall back to defaultParalaxDefinition.
        var propsDefinitions     = encounters.Select(template => template.paralaxPropDefinition != null ? template.paralaxPropDefinition : defaultParalaxDefinition).ToList();
        FindObjectOfType<ParalaxPropConfigurerStatic>().Generate(propsDefinitions, paralaxes.layersConfig.Select((config) => config.go.transform).ToList());

        SetUnitsObstacleStatus();

        foreach (Unit u in Stage.instance.units)
        {
            // Sound groups are loaded only for units whose sound config names an asset.
            if (u.unitDefinition.soundConfig.assetId != null)
            {
                AudioController.Instance.LoadDynamicGroupAsset(u.unitDefinition.soundConfig.assetId);
            }
        }

        SetupHexasBeingHiddenByProps();

        EncounterLogic encounterLogic = MetagameManager.instance.EncounterManager.EncounterLogic;
        // init is an optional delegate and is skipped when the logic doesn't provide one.
        if (encounterLogic.init != null) encounterLogic.init();

        // A default music group is loaded only when no playlists exist, so StartPlaylist below has
        // something to play.
        if (MasterAudio.Instance.musicPlaylists.Count <= 0)
        {
            MonoSingleton<AudioController>.Instance.LoadDynamicGroupAsset("DynamicSoundGroupHUDMusicForestFightOutside");
        }
        MasterAudio.StartPlaylist("Music");
        // The coroutine's first step waits for end of frame, so the reporting and arena setup
        // lines below run before the fight actually starts.
        StartCoroutine(StartEncounterFight());
        
        MetagameManager.instance.MorgueManager.ReportStartedFight(MetagameManager.instance.EncounterManager.QuestStatus);
        MetagameManager.instance.Player.AchievementManager.ClearCurrentsForScope(AchievementScope.Combat);

        // Arena runs list each active diversifier in the on-screen bar.
        if (MetagameManager.instance.Player.AdventureManager.IsPlayingArena)
        {
            var bar = GameObject.FindObjectOfType<UIArenaDiversifierBar>();
            foreach (var diversifier in MetagameManager.instance.ArenaManager.ActiveDiversifiersConfigs)
            {
                bar.AddDiversifier(diversifier);
            }
        }

        MetagameManager.instance.EncounterManager.FinishedStartEncounter();
    }

    public LevelRoom CurrentRoom => room;

    /// <summary>
    /// Builds the whole board. Only the first template is initialised as active and started with
    /// the party; the rest are only prepared and marked inactive. The board width is the sum of
    /// template widths plus 8, and the height is the tallest template plus 4. For example, widths
    /// 10 and 12 with heights 7 and 8 give a 30x12 board, with origins at columns 4 and 14 on row
    /// 2.
    /// </summary>
    private void CreateLevelFromFile()
    {
        MetagameManager.instance.EncounterManager.StartEncounters();

        // Random.Range with int arguments excludes the maximum, so a random seed is in 0 to
        // int.MaxValue-1.
        room = new LevelRoom(generatorSeed == -1 ? UnityEngine.Random.Range(0, int.MaxValue) : generatorSeed);

        encounters.Clear();
        encounters.AddRange(LoadLevelTemplates(room.templateDefinitions));

        var heroesList = MetagameManager.instance.EncounterManager.GetPartyUnits();

        currEncounterIndex = 0;
        
        encounters[currEncounterIndex].InitializeEncounterTemplate();
        encounters[currEncounterIndex].selectedEncounterDef.encounterData.isActive = true;
        // true marks this as the first encounter of the level; FightEndedHandlerCoroutine passes
        // false for the ones that follow.
        encounters[currEncounterIndex].selectedEncounterDef.InitializeEncounter(heroesList, true);
        encounters[currEncounterIndex].selectedEncounterDef.StartEncounter(heroesList);

        for (int i = 1; i < encounters.Count; i++)
        {
            encounters[i].InitializeEncounterTemplate();
            encounters[i].selectedEncounterDef.encounterData.isActive = false;
        }

        PreloadExoSkeletons(heroesList);

        Vector2 hexSize = new Vector2(0.55f, -0.332750f);
        UnityEngine.Debug.LogFormat("HexSize: {0}", hexSize.ToStringDetailed());
        int boardWidth = 0;
        int height = 0;
        foreach (EncounterTemplate et in encounters)
        {
            LevelEditorSave.LevelBoardSave boardSave = et.selectedEncounterBkg.boardMetadata;
            boardWidth += boardSave.hexWidth;
            height = Math.Max(boardSave.hexHeight, height);
        }
        height += 4;
        boardWidth += 8;
        // With this hexSize, x = -0.55*4*2 + 0.55 = -3.85 and y = 0.33275*2*1.5 - 0.33275 =
        // 0.6655. This shifts the board so the padding hexes sit outside the templates.
        var offset = new Vector2(-hexSize.x * hexHorizontalOffset * 2, -hexSize.y * hexVerticalOffset * 1.5f) + hexSize;
        UnityEngine.Debug.LogFormat("Size: {0} - {1}", boardWidth, height);
        UnityEngine.Debug.LogFormat("offset: {0}", offset.ToStringDetailed());

        Stage.instance.CreateBoard(hexSize, offset, boardWidth, height);

        int originOffsetCol = 4;
        int originOffsetRow = 2;

        HexBoard board = Stage.instance.board;

        foreach (var encounterTemplate in encounters)
        {
            LevelEditorSave.LevelBoardSave levelBoardSave = encounterTemplate.selectedEncounterBkg.boardMetadata;
            // Each template's saved coords are relative to its own origin. The origin is stored in
            // boardRuntimeStatus, where UpdateHexGridEncounterBlocks later reads it.
            HexCoord origin = board.HexGrid.OffsetToCube(new OffsetCoord(originOffsetCol, originOffsetRow));
            encounterTemplate.selectedEncounterBkg.boardRuntimeStatus.origin = origin;
            foreach (LevelEditorSave.LevelBoardSaveItem item in levelBoardSave.boardState)
            {
                HexCoord suppliedCoord = HexCoord.Add(item.coord, origin);
                var hex = board.GetHexItem(suppliedCoord);
                hex.data.isPassable = item.walkable;
                // A hex that isn't walkable is always flagged as an obstacle, so the two flags
                // stay opposite.
                hex.data.hasObstacle = !hex.data.isPassable;
            }
            // The next template starts right after this one's columns; rows always start at 2.
            originOffsetCol += levelBoardSave.hexWidth;
        }

        MonoSingleton<HexBoardViewComponent>.Instance.SetBoard(Stage.instance.board);
    }

    /// <summary>
    /// Adds an AI-controlled TURNMARKER unit in the TurnMaker group at the origin, with a large
    /// initiativeModifierCircumstance value. It also gives the unit's view a
    /// CinematicIdsUnitComponent if it doesn't already have one.
    /// </summary>
    private void AddTurnMarker()
    {
        var unitDefinition = MonoSingleton<EncounterEntitiesGenerator>.Instance.GetUnitDefinition("TURNMARKER");
        var unitGroup = UnitGroup.TurnMaker;
        var isAI = true;
        var turnMarkerUnit = new Unit(new Vector3(0.0f,0.0f,0.0f), false, "", UnitClass.Generic, unitGroup, unitDefinition);
        turnMarkerUnit.isAI = isAI;
        turnMarkerUnit.stats.SetStatValue("initiativeModifierCircumstance", 999999);
        Stage.instance.AddUnit(turnMarkerUnit);
        turnMarkerUnit.unitView.gameObject.AddComponentIfMissing<CinematicIdsUnitComponent>();
    }
    
    /// <summary>
    /// Gathers the unit kinds of the enemy and cinematic spawns of every template, plus the heroes'
    /// kinds. It then calls UnitViewManager.FindPrefab once for each distinct kind, so prefab
    /// lookup happens while the level is built.
    /// </summary>
    public void PreloadExoSkeletons(List<Unit> heroesList)
    {
        var list = new List<string>();
        foreach (EncounterTemplate encounterTemplate in encounters)
        {
            var definition = encounterTemplate.selectedEncounterDef;
            list.AddRange(definition.encounterData.spawnDataEnemies
                .Concat(definition.encounterData.spawnDataCinematicUnits)
                .Select(data => data.unitId)
                .Select(unitId => MonoSingleton<EncounterEntitiesGenerator>.Instance.GetUnitDefinition(unitId).kind)
                .Distinct());
        }
        list.AddRange(heroesList.Select(unit => unit.kind));
        foreach (var unit in list.Distinct())
        {
            UnitViewManager.FindPrefab(unit);
        }
    }

    /// <summary>
    /// Calls FindPrefab for every distinct non-null kind among all definitions and logs one line
    /// per unit as "index - id - seconds", then a TOTAL line. The per-unit stopwatch is reset
    /// before each lookup, so each line times only that lookup.
    /// </summary>
    public void PreloadAllUnits()
    {
        var units = UnityDefinitionsParser.instance.Definitions.Values
                                .Select(definition => definition.kind)
                                .Where(s => s != null)
                                .Distinct()
                                .ToList();

        var preloadInfo = new StringBuilder();
        
        fullPreloadUnitStopwatch = Stopwatch.StartNew();
        
        preloadUnitStopwatch = Stopwatch.StartNew();
        for (var i = 0; i < units.Count; i++)
        {
            var unitId = units[i];
            
            preloadUnitStopwatch.Stop();
            preloadUnitStopwatch.Reset();
            
            preloadUnitStopwatch.Start();
            UnitViewManager.FindPrefab(unitId);
            preloadUnitStopwatch.Stop();
            
            preloadInfo.AppendFormat("{0} - {1} - {2}\n", i, unitId, preloadUnitStopwatch.Elapsed.TotalSeconds);
        }

        fullPreloadUnitStopwatch.Stop();
        preloadInfo.AppendFormat("TOTAL - {0}\n", fullPreloadUnitStopwatch.Elapsed.TotalSeconds);

        Debug.LogFormat("PRELOAD INFO\n{0}", preloadInfo);
    }

    Stopwatch preloadUnitStopwatch;
    Stopwatch fullPreloadUnitStopwatch;
    
    /// <summary>
    /// Instantiates each definition's prefab under the environment object at its world grid offset
    /// and copies the definition and encounter number onto the template. Naming priority: the fight
    /// tester's encounter id (or "FightTesterEncounter" when that id is empty) comes first, then
    /// nameAlias, then the prefab name. This name is what encounter logic is loaded by.
    /// </summary>
    private List<EncounterTemplate> LoadLevelTemplates(List<EncounterTemplateDef> prefabTemplateDefinitions)
    {
        List<EncounterTemplate> fightTemplate = new List<EncounterTemplate>();

        foreach (var def in prefabTemplateDefinitions)
        {
            GameObject go = Instantiate(def.templatePrefab, enviromentGO.transform);
            go.transform.localPosition = def.wordGridPosOffset;

            var template = go.GetComponent<EncounterTemplate>();

            if (string.IsNullOrEmpty(template.nameAlias))
            {
                go.name = def.templatePrefab.name;
            }
            else
            {
                go.name = template.nameAlias;
            }

            if (FightTesterOverride.IsInstanceValid)
            {
                var data = MonoSingleton<FightTesterOverride>.Instance.fightCase;
                var encounterId = data.encounterId;
                if (string.IsNullOrEmpty(encounterId))
                {
                    go.name = "FightTesterEncounter";
                }
                else
                {
                    go.name = encounterId;
                }
            }

            if (template == null)
            {
                throw new Exception("Error: Component EncounterTemplate required.");
            }

            template.templateDefinition = def;
            template.encounterNumber = def.encounterNumber;

            fightTemplate.Add(template);
        }

        return fightTemplate;
    }

    /// <summary>
    /// Takes each unit model's position from its view's local position and finds the hex item under
    /// that point, then refreshes the unit's obstacle status in DynamicGridObstacle2D.
    /// </summary>
    public void SetUnitsObstacleStatus()
    {
        var units = GameObject.FindObjectsOfType<UnitViewComponent>();
        foreach (var unitView in units)
        {
            Unit unitModel = unitView.GetUnit();

            if(unitModel != null)
            {
                unitModel.position = unitView.transform.localPosition;
                unitModel.HexGridItem = Stage.instance.board.PointToHexItem(unitModel.position);
            }

            MonoSingleton<DynamicGridObstacle2D>.Instance.UpdateUnitObstacleStatus(unitView.GetUnit(), false);
        }
    }

    /// <summary>
    /// Moves from a won fight to the next template. It lifts the grid blocks, plays "OnEnd",
    /// removes dead units, deactivates the current encounter, then loads, initialises and starts
    /// the next one with the surviving heroes.
    /// </summary>
    private IEnumerator FightEndedHandlerCoroutine()
    {
        UpdateHexGridEncounterBlocks(false);

        if (runCinematics)
        {
            EncounterLogic currentEncounter = MetagameManager.instance.EncounterManager.EncounterLogic;
            Cinematic cinematic = currentEncounter.GetCinematic("OnEnd");
            MonoSingleton<CinematicManagerComponent>.Instance.RunCinematic(cinematic, true);

            while (MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning)
                yield return new WaitForEndOfFrame();
        }

        Stage.instance.CleanDeadUnits();

        // The finished encounter is deactivated before the index moves, so only one encounter is
        // active at a time.
        encounters[currEncounterIndex].selectedEncounterDef.encounterData.isActive = false;

        currEncounterIndex += 1;

        if (currEncounterIndex < encounters.Count)
        {
            MetagameManager.instance.EncounterManager.LoadEncounterLogic(encounters[currEncounterIndex].name);

            encounters[currEncounterIndex].selectedEncounterDef.encounterData.isActive = true;

            var heroesList = Stage.instance.GetHeroes();

            encounters[currEncounterIndex].selectedEncounterDef.InitializeEncounter(heroesList, false);
            encounters[currEncounterIndex].selectedEncounterDef.StartEncounter(heroesList);
            StartCoroutine(StartEncounterFight());
        }
    }

    /// <summary>
    /// Passes the current template's world grid x offset to OffsetHexaGrid.
    /// </summary>
    public IEnumerator UpgradeGridGraphPosition()
    {
        OffsetHexaGrid(encounters[currEncounterIndex].templateDefinition.wordGridPosOffset.x);
        yield return null;
    }

    bool updatingGraph;

    Vector3 position;
    
    /// <summary>
    /// Starts the fight for currEncounterIndex. If heroes exist, it waits until the initiative has
    /// an active unit with a view. It then runs any fight-tester customisation two frames later,
    /// broadcasts OnStartFight, and handles the "OnStart" cinematic or camera limits. It then
    /// disables input and either leaves for the map, when a cinematic set exitToMap, or blocks the
    /// grid and starts the fight.
    /// </summary>
    IEnumerator StartEncounterFight()
    {
        yield return new WaitForEndOfFrame();
        if (Stage.instance.GetHeroes().Count > 0)
        {
            while (Stage.instance.initiative.ActiveUnit == null || Stage.instance.initiative.ActiveUnit.unitView == null)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (FightTesterOverride.IsInstanceValid)
        {
            yield return null;
            yield return null;
            MonoSingleton<FightTesterOverride>.Instance.ExecuteStartCustomization();
        }
        
        var abilityContext = new AbilityContext();
        Stage.instance.BroadcastEvent("OnStartFight", abilityContext);

        if (runCinematics == true)
        {
            // With cinematics on, the camera limits are grown to the encounter limits rather than
            // set outright.
            MonoSingleton<CameraBase>.Instance.GrowCameraLimits(encounters[currEncounterIndex].selectedEncounterDef.encounterData.encounterLimits);

            EncounterLogic currentEncounter = MetagameManager.instance.EncounterManager.EncounterLogic;
            Cinematic cinematic = currentEncounter.GetCinematic("OnStart");
            MonoSingleton<CinematicManagerComponent>.Instance.RunCinematic(cinematic, true);

            while (updatingGraph)
                yield return 0;
        
            while (MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning)
                yield return new WaitForEndOfFrame();
        }
        else
        {
            MonoSingleton<CameraBase>.Instance.SetCameraLimits(encounters[currEncounterIndex].selectedEncounterDef.encounterData.encounterLimits);
        }

        if(!runCinematics)
            UpgradeGridGraphPosition();

        SetUnitsObstacleStatus();

        FindObjectOfType<UnitController>().DisableUserInteraction();     // disables all current ready units

        if (MonoSingleton<CinematicManagerComponent>.Instance.exitToMap == true)
        {
            ExitToMap();
        }
        else
        {
            UpdateHexGridEncounterBlocks(true);
            MonoSingleton<StageControllerComponent>.Instance.StartFight();   // enables stage again
        }
    }

    /// <summary>
    /// Resets the stage singletons first, then reloads the fight scene.
    /// </summary>
    public void RestartEncounter()
    {
        MonoSingleton<StageControllerComponent>.Instance.ResetSingletonsState();
        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("fight"));
    }

    public void RestartQuest()
    {
        Debug.LogErrorFormat("//META: FIX ME PLEASE NOT WORKING JORDAN FAULT 2.0");
    }

    private void ExitToMap()
    {
        // Invoke finds the method by its string name after one second, so these names must match
        // the Internal methods below.
        Invoke("InternalExitToMap", 1.0f);
    }

    private void ExitToDefeat()
    {
        Invoke("InternalExitToDefeat", 1.0f);
    }

    private void ExitToQuestAssigners()
    {
        Invoke("InternalExitToQuestAssigner", 1.0f);
    }

    /// <summary>
    /// Disables input, then runs a cinematic whose only item never finishes, so cinematic mode
    /// stays on until the scene changes. It resets time scale to 1 so the HUD and fade tweens run
    /// at normal speed. After the HUD hides and the fade ends, it records LEAVE and leaves through
    /// the defeat exit, which goes to "defeat" or to "victoryArena" in the arena.
    /// </summary>
    public void QuitToMap()
    {
        FindObjectOfType<UnitController>().DisableUserInteraction();

        MonoSingleton<CinematicManagerComponent>.Instance.RunCinematic(new Cinematic
        {
            items = new List<CinematicItem>
            {
                new CinematicItemWaitUntil(() => false)
            }
        }, true); // hides cinematic bars on quit to map
        Time.timeScale = 1;

        MonoSingleton<PowerBarsVisibility>.Instance.HideHud()
            .OnComplete(() => MonoSingleton<FadeScreen>.Instance.ShowFadeOut().OnComplete(()=>
                {
                    MetagameManager.instance.MapManager.RegisterFightResult(FightResult.LEAVE);
                    InternalExitToDefeat();
                }
            )
        );
    }

    /// <summary>
    /// Each exit reports the ended fight to the morgue and resets the map scene before the
    /// transition. Arena runs go to "victoryArena" instead of the named scene.
    /// </summary>
    private void InternalExitToMap()
    {
        MetagameManager.instance.MorgueManager.ReportEndedFight(MetagameManager.instance.EncounterManager.QuestStatus);
        MonoSingleton<StageControllerComponent>.Instance.MapSceneReset();

        string targetScene = "map";
        if (MetagameManager.instance.Player.AdventureManager.IsPlayingArena)
        {
            targetScene = "victoryArena";
        }

        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene(targetScene));
    }

    private void InternalExitToDefeat()
    {
        MetagameManager.instance.MorgueManager.ReportEndedFight(MetagameManager.instance.EncounterManager.QuestStatus);
        MonoSingleton<StageControllerComponent>.Instance.MapSceneReset();

        string targetScene = "defeat";
        if (MetagameManager.instance.Player.AdventureManager.IsPlayingArena)
        {
            targetScene = "victoryArena";
        }

        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene(targetScene));

    }

    private void InternalExitToQuestAssigner()
    {
        MetagameManager.instance.MorgueManager.ReportEndedFight(MetagameManager.instance.EncounterManager.QuestStatus);
        MonoSingleton<StageControllerComponent>.Instance.MapSceneReset();
        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("questAssigners"));
    }

    private void ExitToNextQuest()
    {
        Invoke("InternalExitToNextQuest", 1.0f);
    }

    /// <summary>
    /// Reloads the fight scene directly; here the quest to load is whatever ShowVictoryCoroutine
    /// stored in LastQuestVisited.
    /// </summary>
    private void InternalExitToNextQuest()
    {
        MonoSingleton<StageControllerComponent>.Instance.MapSceneReset();
        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("fight"));
    }

    /// <summary>
    /// Broadcasts OnFightFinished with WON set from true, then OnVictory. It waits at least 0.1 s
    /// and until no achievement is showing, records WIN and sends a play report. Only then does it
    /// play "OnEnd", fade out and exit.
    /// </summary>
    IEnumerator ShowVictoryCoroutine()
    {
        var abilityContext = new AbilityContext();
        abilityContext.SetFloat("WON", Util.BoolToFloat(true));
        Stage.instance.BroadcastEvent("OnFightFinished", abilityContext);

        var abilityContext2 = new AbilityContext();
        Stage.instance.BroadcastEvent("OnVictory", abilityContext2);

        var achievementNotification = MonoSingleton<AchievementNotificationManager>.Instance;

        yield return new WaitForSeconds(0.1f);
        yield return new WaitUntil(() => !achievementNotification.IsShowingAchievements);

        MetagameManager.instance.MapManager.RegisterFightResult(FightResult.WIN);
        QPAUserReport.SendPlayReport(FightResult.WIN);

        if (runCinematics)
        {
            EncounterLogic currentEncounter = MetagameManager.instance.EncounterManager.EncounterLogic;
            Cinematic cinematic = currentEncounter.GetCinematic("OnEnd");
            MonoSingleton<CinematicManagerComponent>.Instance.RunCinematic(cinematic, true);

            while (MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning)
                yield return new WaitForEndOfFrame();
        }

        if (MonoSingleton<FadeScreen>.IsInstanceValid)
        {
            MonoSingleton<FadeScreen>.Instance.ShowFadeOut();
        }

        // A chained quest is stored as the last visited quest and cleared from the cinematic
        // manager, so it is not chained again, before the fight scene reloads.
        if (MonoSingleton<CinematicManagerComponent>.Instance.ChainNextQuest == null)
        {
            ExitToMap();
        }
        else
        {
            MetagameManager.instance.MapManager.LastQuestVisited = MonoSingleton<CinematicManagerComponent>.Instance.ChainNextQuest;
            MonoSingleton<CinematicManagerComponent>.Instance.ChainNextQuest = null;
            ExitToNextQuest();
        }
    }

    /// <summary>
    /// Mirrors the victory flow with WON set from false and OnDefeat. The "OnLose" cinematic is
    /// optional here and skipped when missing. LOSE is recorded after the cinematic and fade have
    /// started.
    /// </summary>
    IEnumerator ShowDefeatedCoroutine()
    {
        var abilityContext = new AbilityContext();
        abilityContext.SetFloat("WON", Util.BoolToFloat(false));
        Stage.instance.BroadcastEvent("OnFightFinished", abilityContext);

        var abilityContext2 = new AbilityContext();
        Stage.instance.BroadcastEvent("OnDefeat", abilityContext2);

        var achievementNotification = MonoSingleton<AchievementNotificationManager>.Instance;

        yield return new WaitForSeconds(0.1f);
        yield return new WaitUntil(() => !achievementNotification.IsShowingAchievements);

        if(runCinematics){
            EncounterLogic currentEncounter = MetagameManager.instance.EncounterManager.EncounterLogic;
            Cinematic cinematic = currentEncounter.GetCinematic("OnLose");
            if(cinematic != null)
            {
                MonoSingleton<CinematicManagerComponent>.Instance.RunCinematic(cinematic, true);
                while(MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning)
                    yield return new WaitForEndOfFrame();
            }
        }

        MonoSingleton<FadeScreen>.Instance.ShowFadeOut();

        MetagameManager.instance.MapManager.RegisterFightResult(FightResult.LOSE);
        QPAUserReport.SendPlayReport(FightResult.LOSE);
        ExitToDefeat();
    }
    
    /// <summary>
    /// Returns null rather than throwing when the index is outside the list.
    /// </summary>
    public EncounterTemplate GetCurrEncounter()
    {
        if (currEncounterIndex >= 0 && currEncounterIndex < encounters.Count) {
            var encounterTemplate = encounters[currEncounterIndex];
            return encounterTemplate;
        } else {
            return null;
        }
    }
    
    /// <summary>
    /// Only acts when the DijkstraEncounterBlockOptimization debug option is on. false reactivates
    /// every hex. true deactivates one full column four hexes left of the current encounter's
    /// origin column and one four hexes right of its last column. For the first of templates 10
    /// wide, the origin column 4 blocks columns 0 and 18.
    /// </summary>
    public void UpdateHexGridEncounterBlocks(bool status)
    {
        if (!SROptions.Current.DefaultContainer.DijkstraEncounterBlockOptimization)
            return;

        if (!status)
        {
            foreach(var gridItem in Stage.instance.board.HexGrid.mapData)
                gridItem.isActive = true;
            return;
        }

        HexBoard board = Stage.instance.board;
        var encounterTemplate = GetCurrEncounter();
        var origin = encounterTemplate.selectedEncounterBkg.boardRuntimeStatus.origin;
        var width = encounterTemplate.selectedEncounterBkg.boardMetadata.hexWidth;

        // Live Load Block
        var originOffset = board.HexGrid.CubeToOffset(origin);

        var leftBlock = new OffsetCoord(originOffset.col - hexHorizontalOffset, 0);
        var rightBlock = new OffsetCoord(originOffset.col + width + hexHorizontalOffset, board.height);

        for (int i = 0; i < board.height; i++)
        {
            HexCoord coord =
                board.HexGrid.OffsetToCube(new OffsetCoord(leftBlock.col, i));
            board.GetHexItem(coord).isActive = false;
        } 
        for (int i = 0; i < board.height; i++)
        {
            HexCoord coord =
                board.HexGrid.OffsetToCube(new OffsetCoord(rightBlock.col, i));
            board.GetHexItem(coord).isActive = false;
        }
    }

    /// <summary>
    /// Maps each hex item to the sprites drawn over it. It is filled once by
    /// SetupHexasBeingHiddenByProps and read by FadePropsHiddingUnit.
    /// </summary>
    Dictionary<HexGridItem<GameHexGridItemData>, List<tk2dSprite>> hidden = new Dictionary<HexGridItem<GameHexGridItemData>, List<tk2dSprite>>();
    /// <summary>
    /// Only sprites with no LayerBehaviour parent, or in the Entities layer, are considered. A hex
    /// counts as hidden by a sprite when the hex position, taken relative to the sprite's position,
    /// falls inside the sprite's bounds. A hex can collect several sprites.
    /// </summary>
    public void SetupHexasBeingHiddenByProps()
    {
        var sprites = FindObjectsOfType<tk2dSprite>()
            .Where((sprite) =>
            {
                var layer = sprite.GetComponentInParent<LayerBehaviour>();
                if (layer == null)
                    return true;
                return layer.LayerName == Layer.LayerName.Entities;
            }).ToArray();


        var hexs = Stage.instance.board.HexGrid.mapData;

        foreach (var item in hexs)
        {
            foreach (var spr in sprites)
            {
                var hexOffset = item.data.position - (Vector2)spr.transform.position;
                if (spr.GetBounds().Contains(hexOffset))
                {
                    if (!hidden.ContainsKey(item))
                        hidden.Add(item, new List<tk2dSprite>() {spr});
                    else
                        hidden[item].Add(spr);
                }
            }
        }
    }

    List<tk2dSprite> fadedOut = new List<tk2dSprite>();

    /// <summary>
    /// First restores full alpha on everything faded last time, then fades to 0.7 alpha every
    /// sprite covering the hex of a unit that is not DEAD, not NOT_IN_INITIATIVE_BAR, not DISABLED
    /// and not NO_PROP_TRANSPARENCY. Calling it again therefore updates which props are faded
    /// rather than stacking fades.
    /// </summary>
    public void FadePropsHiddingUnit()
    {
        foreach (var spr in fadedOut)
            spr.color = spr.color.WithA(1);
        fadedOut.Clear();
        foreach (var u in Stage.instance.units)
        {
            if (!u.states.IsOn("DEAD") && !u.states.IsOn("NOT_IN_INITIATIVE_BAR") && !u.states.IsOn("DISABLED") && !u.states.IsOn("NO_PROP_TRANSPARENCY"))
            {
                var sprites = hidden.GetValueOrDefault(u.HexGridItem);
                if (sprites != null)
                {
                    foreach (var spr in sprites)
                    {
                        spr.color = spr.color.WithA(0.7f);
                        fadedOut.Add(spr);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Inside the fade callback, the return scene is read before the run is deleted and
    /// MetagameManager.instance is set to null, since nothing can be read from it afterwards.
    /// </summary>
    public void AbandonCurrentRun()
    {
        MonoSingleton<FadeScreen>.Instance.ShowFadeOut().OnComplete(() =>
        {
            var returnToMetagameScene = MetagameManager.instance.Player.AdventureManager.GetReturnToMetagameScene();
            MetagameManager.instance.SaveGameManager.DeleteRun(true);
            MetagameManager.instance = null;
            TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene(returnToMetagameScene));
        });
    }
    
    /// <summary>
    /// The LEAVE report is sent at once, before the fade; the scene change to "atlasGame" waits for
    /// the fade to finish.
    /// </summary>
    public void AbandonArena()
    {
        QPAUserReport.SendPlayReport(FightResult.LEAVE);
        MonoSingleton<FadeScreen>.Instance.ShowFadeOut().OnComplete(() =>
        {
            TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("atlasGame"));
        });
    }
}
