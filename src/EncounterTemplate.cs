using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller class for managing various Encounter prefabs
/// </summary>
public class EncounterTemplate : MonoBehaviour
{
    //It will allow us to have multiple combat foregrounds
    public List<EncounterDefinition> encounterDefinitions = new List<EncounterDefinition>();

    //It will allow us to have multiple walls
    public List<EncounterWallDefinition> encounterWallDefinitions = new List<EncounterWallDefinition>();

    //It will allow us to have multiple combat backgrounds
    public List<EncounterBkgDefinition> encounterBkgDefinitions = new List<EncounterBkgDefinition>();

    public EncounterTemplateDef templateDefinition;
    public EncounterDefinition selectedEncounterDef;
    public EncounterWallDefinition selectedEncounterWall;
    public EncounterBkgDefinition selectedEncounterBkg;

    public bool skipPreload;

    public int encounterNumber;

    public string nameAlias;
    public Elrizo.Legends.View.Paralax.ParalaxPropDefinition paralaxPropDefinition;

    void Start()
    {
    }

    /// <summary>
    /// Picks one encounter, an optional wall and one background, and places all of them with the
    /// same template offset.
    /// </summary>
    public void InitializeEncounterTemplate()
    {
        int seed = LevelManager.Instance.CurrentRoom.generatorSeed;
        int numEncounters = this.encounterNumber;
        // The upper bound is exclusive, so the index is always valid; the list must not be empty.
        int encounterIndex = EncounterEntitiesGenerator.Instance.GetNumberInRange(0, encounterDefinitions.Count);

        selectedEncounterDef = encounterDefinitions[encounterIndex];

        if (encounterWallDefinitions.Count > 0)
        {
            //this means that we have a wall definition only on sections that dont have their entrance onthe same plane as their exit
            selectedEncounterWall = encounterWallDefinitions[EncounterEntitiesGenerator.Instance.GetNumberInRange(0, encounterWallDefinitions.Count)];
        }

        // A background is required; there is no count check as there is for walls.
        selectedEncounterBkg = encounterBkgDefinitions[EncounterEntitiesGenerator.Instance.GetNumberInRange(0, encounterBkgDefinitions.Count)];

        selectedEncounterDef.Initialize(templateDefinition.wordGridPosOffset);
        selectedEncounterDef.gameObject.SetActive(true);

        if (selectedEncounterWall != null)
        {
            // Wall Initialize always throws, so templates must list no wall definitions.
            selectedEncounterWall.Initialize(templateDefinition.wordGridPosOffset);
            selectedEncounterWall.gameObject.SetActive(true);
        }

        selectedEncounterBkg.Initialize(templateDefinition.wordGridPosOffset);
        selectedEncounterBkg.gameObject.SetActive(true);
        // Must come after the background is initialized and activated, because Initialize creates
        // the collider and a disabled collider reports empty bounds.
        selectedEncounterDef.encounterData.encounterLimits = selectedEncounterBkg.backgroundLimits.bounds;
    }
}
