using System.Collections.Generic;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Utils;
using UnityEngine;

/// <summary>
/// The rooms of one fight: a template per encounter room of the current quest (or the arena
/// combat), laid side by side from left to right. The seed also seeds the encounter generator, so
/// one seed gives the same rooms and the same picks inside them.
/// </summary>
public class LevelRoom
{
    public int generatorSeed;
    public List<EncounterTemplateDef> templateDefinitions = new List<EncounterTemplateDef>();

    public LevelRoom(int generatorSeed)
    {
        this.generatorSeed = generatorSeed;
        MonoSingleton<EncounterEntitiesGenerator>.Instance.randomGenerator = new System.Random(generatorSeed);

        Vector2 offset = Vector2.zero;
        List<string> rooms = MetagameManager.instance.EncounterManager.GetEncounterRooms();
        for (int i = 0; i < rooms.Count; i++)
        {
            GameObject prefab = SimpleDataAccess.instance.GetEncounterTemplatePrefab(rooms[i]);
            EncounterTemplateDef definition = EncounterUtils.GetTemplateDef(prefab.GetComponent<EncounterTemplate>());
            definition.wordGridPosOffset = offset;
            definition.encounterNumber = i;
            templateDefinitions.Add(definition);
            offset.x += definition.size.x;
        }
    }
}
