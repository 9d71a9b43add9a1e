using UnityEngine;
using Tiled2Unity;

/// <summary>
/// This is a definition class  with all the relevant info for an Encounter room, like encounter Id, templat reference on its prefab,
/// when it'll have monsters and etc
/// </summary>
public class EncounterTemplateDef
{
    public GameObject templatePrefab;
    /// <summary>
    /// Added to every encounter position so the room sits at its place on the world grid.
    /// </summary>
    public Vector2 wordGridPosOffset;
    public TiledMap tileMap;
    public Vector2 size;
    public int encounterNumber;
}
