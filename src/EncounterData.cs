/*
 * Serializable records for an encounter: which heroes, enemies and cinematic-only units spawn
 * where and with what per-piece config, which template objects to place, and the encounter's area
 * bounds. They hold no logic; EncounterDefinition reads them and rewrites the hero list during
 * setup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to store info for the encounters to be shown in the screen
/// </summary>
[System.Serializable]
public class EncounterData
{
	public bool isActive;
	public bool hasEnded;
	public List<SpawnUnitData> spawnDataHeroes = new List<SpawnUnitData>();
	public List<SpawnUnitData> spawnDataEnemies = new List<SpawnUnitData>();
	public List<SpawnUnitData> spawnDataCinematicUnits = new List<SpawnUnitData>();
	public List<TemplateObjectData> encounterObjs = new List<TemplateObjectData>();
	public Bounds encounterLimits;
}

[System.Serializable]
public class ScriptSequenceData
{
    public bool isDone;
    public string scriptName;

    public string scriptParam;
    public bool cameraFollows;
    public float pausedTimeAfterExecute = 1f;
}

[System.Serializable]
public class SpawnUnitData
{
    public string unitId;
	/// <summary>
	/// Local to the encounter grid; EncounterDefinition adds its gridPos to it.
	/// </summary>
	public Vector2 spawnPos;
	public bool flipped;
    public LevelPieceConfig config;
    public bool isLegendSpawn;

    [System.Obsolete]
    public bool hasInitiative;
    [System.Obsolete]
    public string cinematicId;
}
