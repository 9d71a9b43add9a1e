/*
 * Builds one encounter's contents in two phases. Initialize stores the grid offset, finds the
 * sibling CinematicData transform and instantiates the template objects, remembering those that
 * carry a non-empty config. InitializeEncounter then spawns enemies and cinematic units as new
 * Unit objects on the Stage, places the supplied hero units on filtered spawn points, and finally
 * attaches cinematic identifier components to the remembered objects. Each spawn point passes
 * through CheckCanSpawn, which filters by quest state, a random chance, the map's darkness level
 * and a quest-context value.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

public class EncounterDefinition : MonoBehaviour
{
    public EncounterData encounterData;

    /// <summary>
    /// Filled by InitializeObjects and read by InitializeCustomObjectConfigs, so Initialize has to
    /// run before InitializeEncounter for these objects to get their cinematic ids.
    /// </summary>
    private List<GOConfigPair> customConfigs = new List<GOConfigPair>();

    [System.NonSerialized]
    public bool isFirstEncounter;
    private class GOConfigPair
    {
        public GameObject go;
        public LevelPieceConfig config;
    }

    //transform containing data about cinematics and is not disabled after encounter definition initialization
    public Transform transformWithData;
    public bool skipUnitTiledOffset;

    void Start()
    {
    }

    /// <summary>
    /// Offset added to every spawn position; it stays zero until Initialize sets it.
    /// </summary>
    public Vector2 gridPos = Vector2.zero;
    public void Initialize(Vector2 gridPos)
    {
        this.gridPos = gridPos;
        // Requires this object to have a parent; the result is null when no sibling named
        // CinematicData exists.
        transformWithData = transform.parent.Find("CinematicData");

        transform.localPosition = Vector3.zero;

        InitializeObjects();
    }

    private void InitializeObjects()
    {
        EncounterEntitiesGenerator gen = EncounterEntitiesGenerator.Instance;
        foreach (TemplateObjectData data in encounterData.encounterObjs)
        {
            GameObject go = gen.InstantiateObject(data, this.gridPos);
            // Only objects whose config exists and is non-empty are kept for the later
            // cinematic-id pass.
            if (data.config != null && !data.config.IsEmpty())
            {
                customConfigs.Add(new GOConfigPair()
                {
                    go = go,
                    config = data.config
                });
            }
        }
    }

    public void InitializeEncounter(List<Unit> heroes, bool isFirstEncounter)
    {
        this.isFirstEncounter = isFirstEncounter;

        // The tester override may rewrite this encounter, so it runs before anything is spawned.
        if (FightTesterOverride.IsInstanceValid)
        {
            // Test if this is a tester level and oerride enemy team
            FightTesterOverride.Instance.Override(this);
        }

        InstantiateEnemyTeam();

        // instantiate cinematic only monsters
        InstantiateCinematicUnits();

        // Defines initialization and increments the initiative order accordingly
        InitializeMetaGameUnits(heroes);
        // Runs after all units exist and gives the template objects kept during Initialize their
        // cinematic ids.
        InitializeCustomObjectConfigs();
    }

    public void StartEncounter(List<Unit> heroes)
    {
        // The heroes argument is not used; only the stage's initiative order is refreshed.
        Stage.instance.initiative.RefreshInitiativeOrder();
    }

    private void InstantiateEnemyTeam()
    {
        foreach (SpawnUnitData data in encounterData.spawnDataEnemies)
        {
            // Enemies are NOT being instantiated through LevelManager anymore due to the simulation having more heroes that than the ones in game
            CreateUnit(data, null, true);
        }
    }

    private void InstantiateCinematicUnits()
    {
        foreach (SpawnUnitData data in encounterData.spawnDataCinematicUnits)
        {
            // Enemies are NOT being instantiated through LevelManager anymore due to the simulation having more heroes that than the ones in game
            CreateUnit(data, null, true);
        }
    }

    public void InitializeMetaGameUnits(List<Unit> units)
    {
        // With no hero spawn points the hero list is left as is and no hero is placed or added to
        // the stage.
        if (encounterData.spawnDataHeroes.Count == 0)
        {
            return;
        }

        // CheckCanSpawn may roll a random chance, so the same spawn data can pass on one call and
        // fail on another; filtering happens once here.
        var finalSpawnList = encounterData.spawnDataHeroes
            .Where(data => CheckCanSpawn(data)).ToList();

        if (!MetagameManager.instance.Player.AdventureManager.IsPlayingArena)
        {
            // Shuffle the units so the middle one isn't always instantiated in middle position
            units = units
            .OrderBy(u => u.cinematicIds.Contains("Legend") ? -100 : Random.Range(0, 1f))
            .ToList();

            // The first spawn point whose isLegendSpawn config parses as true moves to the front,
            // pairing it with the legend hero sorted to index 0; a missing or unparsable value
            // counts as false.
            var legendSpawn = finalSpawnList
                .FirstOrDefault(data =>
                    {
                        var result = data.config.GetConfig("isLegendSpawn", null);
                        bool boolRes = false;
                        bool.TryParse(result, out boolRes);
                        return boolRes;
                    });

            if (legendSpawn != null)
            {
                finalSpawnList.Remove(legendSpawn);
                finalSpawnList.Insert(0, legendSpawn);
            }
        }

        // Spawn points rejected above are dropped from the stored data as well.
        encounterData.spawnDataHeroes = finalSpawnList;

        // Units and spawn points pair by index. Example: 4 heroes and 3 valid points place heroes
        // 0 to 2 and log an error for index 3, which this method neither places nor adds to the
        // stage; surplus spawn points stay unused.
        for (int i = 0; i < units.Count; i++)
        {
            Unit unit = units[i];
            if (i < finalSpawnList.Count)
            {
                SpawnUnitData spawnData = finalSpawnList[i];
                bool setSpawnPos = isFirstEncounter; // spawnPos are only set for the first encounter, next ones are continuation of the same level
                InitializeMetaGameUnit(unit, spawnData, setSpawnPos);
            }
            else
            {
                Debug.LogError(string.Format("LevelLoad: Could not find spawn position for party member {0}", i));
            }
        }
    }

    /// <summary>
    /// Inits a meta-game unit in game and also configure it's state
    /// </summary>
    public void InitializeMetaGameUnit(Unit unit, SpawnUnitData spawnUnitData, bool setSpawnPos)
    {
        if (setSpawnPos)
        {
            // GetPositionInRoom adds gridPos, so the stored position is in room space.
            unit.position = GetPositionInRoom(spawnUnitData.spawnPos);
            unit.isFlipped = spawnUnitData.flipped;
            if (unit.unitView != null)
            {
                unit.unitView.transform.localPosition = unit.position;
            }
        }

        // Only newly added units get the config's ids, the legacy cinematicId and HeroUnit;
        // unitView must already be set, since its gameObject is used.
        if (!Stage.instance.units.Contains(unit)) // if it's not in the scene, add it
        {
            Stage.instance.AddUnit(unit);
            var component = ConfigureCinematicIds(unit.unitView.gameObject, spawnUnitData.config, true);
            if (!string.IsNullOrEmpty(spawnUnitData.cinematicId)) // backwards compatibility
            {
                component.AddId(spawnUnitData.cinematicId);
            }
            component.AddId("HeroUnit"); //  all metagame units should receive this default cinematic identifier
        }

        //Set unit initiative mod
        var initiativeModifierCircumstance = spawnUnitData.config.GetFloat("initiativeModifierCircumstance", null, 0f);

        // Defaults to 0 when the config lacks the key and is written on every call, whether or not
        // the unit was just added.
        unit.stats.SetStatValue("initiativeModifierCircumstance", initiativeModifierCircumstance);
    }
    /// <summary>
    /// Spawns a monster in game
    /// </summary>
    private void CreateUnit(SpawnUnitData data, UnitViewComponent unitView = null, bool addOffset = true)
    {
        // Any exception below is logged with the unit id and config, then rethrown to the caller.
        try
        {
            // Rejected spawn data yields no unit and no error.
            if (!CheckCanSpawn(data))
            {
                return;
            }

            UnitDefinition unitDefinition = EncounterEntitiesGenerator.Instance.GetUnitDefinition(data.unitId);
            var unitGroup = data.config.GetEnum<UnitGroup>("unitGroup").Value;
            var isAi = data.config.GetBool("isAI") ?? false;
            // Enemy positions always include gridPos, whether or not this is the first encounter.
            Unit unit = new Unit(data.spawnPos + gridPos, data.flipped, "", UnitClass.Generic, unitGroup, unitDefinition);
            unit.isAI = isAi;

            // Cinematic units leave targeting and the initiative bar, and their configured
            // unitGroup is replaced with the cinematic side.
            if (data.config.GetBool("isCinematic") ?? false)
            {
                unit.states.Enable("NON_TARGETABLE"); // making the cinematic units untargetable for now
                unit.states.Enable("NOT_IN_INITIATIVE_BAR");
                unit.states.Enable("IS_CINEMATIC");
                unit.unitGroup = UnitGroup.CinematicSide;
                unit.isCinematic = true;
            }

            // A pipe-separated list of state names, each trimmed and enabled; e.g. " A | B "
            // enables A and B.
            var rawForcedStates = data.config.GetConfig("forcedStates", null);
            if (rawForcedStates != null)
            {
                rawForcedStates = rawForcedStates.Trim();
                var forcedStates = rawForcedStates.Split('|');
                foreach (var forcedState in forcedStates)
                {
                    unit.states.Enable(forcedState.Trim());
                }
            }

            //Set unit initiative mod
            var initiativeModifierCircumstance = data.config.GetFloat("initiativeModifierCircumstance", null, 0f);

            unit.stats.SetStatValue("initiativeModifierCircumstance", initiativeModifierCircumstance);


            unit.unitView = unitView;
            Stage.instance.AddUnit(unit);
            // Enemies and cinematic units alike get EnemyUnit besides any configured ids.
            ConfigureCinematicIds(unit.unitView.gameObject, data.config, true).AddId("EnemyUnit");
        }
        catch (System.Exception ex)
        {
            Debug.LogErrorFormat("Problem while creating unit with id:{0} - config:{1} - ex:{2}",
                data.unitId,
                LevelPieceConfig.ToString(data.config),
                ex.StackTrace);
            throw ex;
        }
    }

    public bool CheckCanSpawn(SpawnUnitData data)
    {
        // Checks run in order and the first failing one rejects the spawn; data whose config sets
        // none of these keys always spawns, as long as the map's darkness level is between 0 and
        // 1000.
        bool isQuest = MetagameManager.instance.EncounterManager.IsInQuest;

        var qm = data.config.GetBool("notInQuest");
        bool canBeInQuest = !(qm ?? false);
        if (isQuest && !canBeInQuest)
        {
            return false;
        }

        // The value is the chance of being skipped: with 0.3 the roll in [0,1] falls below it
        // about 30% of the time and the spawn is rejected; 0 never rejects.
        float? variant_chance = data.config.GetFloat("variant-chance");
        if (variant_chance.HasValue)
        {
            float chance = variant_chance.Value;
            if (UnityEngine.Random.Range(0, 1f) < chance)
                return false;
        }

        int darkness = MetagameManager.instance.MapManager.DarknessLevel;
        // Bounds are inclusive and default to 0 and 1000.
        int min = data.config.GetInt("variant-darkness-min", null, 0);
        int max = data.config.GetInt("variant-darkness-max", null, 1000);
        if (darkness < min || darkness > max)
        {
            return false;
        }

        var questContext = data.config.GetConfig("variant-quest-context", null);
        if (!string.IsNullOrEmpty(questContext))
        {
            // The format is key=value, or key=!value to require a mismatch; e.g. flag=!done spawns
            // only while the context's flag value is not "done".
            var pieces = questContext.Split('=');
            var key = pieces[0];
            var targetValue = pieces[1];
            bool negateTest = targetValue.StartsWith("!");
            if (negateTest)
                targetValue = targetValue.Substring(1, targetValue.Length - 1);

            var realValue = (string)MetagameManager.instance.EncounterManager.QuestStatus.context.GetObject(key);
            // Plain string equality, so a null context value never matches a non-null target.
            var match = realValue == targetValue;
            if ((negateTest && match))
                return false;
            else if (!negateTest && !match)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Translates the given position to global room position
    /// </summary>
    public Vector3 GetPositionInRoom(Vector2 pos)
    {
        // E.g. pos (2,3) with gridPos (10,0) gives (12,3,0); z is 0 from the Vector2-to-Vector3
        // conversion.
        Vector2 position = pos + gridPos;
        return position;
    }

    public void InitializeCustomObjectConfigs()
    {
        foreach (var e in customConfigs)
        {
            var go = e.go;
            var config = e.config;
            ConfigureCinematicIds(go, config, false);
        }
    }

    /// <summary>
    /// With a cinematicIds value, its pipe-separated ids go onto a simple component for objects or
    /// a unit component for units. Without it, units still get a unit component with no ids added,
    /// while objects get nothing and null is returned.
    /// </summary>
    public CinematicIdsComponent ConfigureCinematicIds(GameObject go, LevelPieceConfig config, bool isUnit)
    {
        var cinematicIdsRaw = config.GetConfig("cinematicIds", null);
        if (cinematicIdsRaw != null)
        {
            var cinematicIds = cinematicIdsRaw.Split('|');
            if (cinematicIds.Length > 0)
            {
                CinematicIdsComponent cinematicIdsComponent;
                if (!isUnit)
                {
                    cinematicIdsComponent = go.AddComponentIfMissing<CinematicIdsSimpleComponent>();
                }
                else
                {
                    cinematicIdsComponent = go.AddComponentIfMissing<CinematicIdsUnitComponent>();
                }
                cinematicIdsComponent.AddId(cinematicIds);
                return cinematicIdsComponent;
            }
        }
        else
        {
            if (isUnit)
            {
                return go.AddComponentIfMissing<CinematicIdsUnitComponent>();
            }
        }
        return null;
    }
}
