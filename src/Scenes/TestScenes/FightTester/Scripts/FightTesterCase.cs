/*
 * Describes one fight test case through child marker components. LoadData must run first: it reads
 * the children into spawn data, extender links, cinematic marker positions and an optional
 * save-game override. Override then writes that data into an EncounterDefinition, keeping the
 * encounter's own data wherever the case has no markers. ExecuteStartCustomization applies the
 * collected unit extenders and then the scene's custom action. OverrideSavegame applies the
 * save-game override when one was found.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Cheats;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FightTester.Scripts
{
    public class FightTesterCase : MonoBehaviour
    {
        public string encounterId;
        public UnityEvent startCustomizationAction;

        /// <summary>
        /// Filled as a side effect inside the Select lambdas. ToList forces them, so the list is
        /// complete when LoadData returns.
        /// </summary>
        private List<FightTesterUnitExtender> unitExtenders = new List<FightTesterUnitExtender>();
        /// <summary>
        /// These stay null when there are no matching children, which tells Override to keep the
        /// encounter's own spawn data.
        /// </summary>
        private List<SpawnUnitData> spawnDataHeroes;
        private List<SpawnUnitData> spawnDataUnits;
        private List<GameObject> cinematicPositions = new List<GameObject>();
        private SaveGameOverrideNew saveGameOverride; 
        public void LoadData()
        {
            FightTesterStartPositions[] spawnPositionss = GetComponentsInChildren<FightTesterStartPositions>();
            if (spawnPositionss.Length > 0)
            {
                spawnDataHeroes = spawnPositionss.Select(spawnPos =>
                {
                    var newConfig = new LevelPieceConfig();
                    // The id string is name, GUID, then any extra ids, joined by "|". A start
                    // position named Hero1 with instance id 5000 gives "Hero1|Hero15000", plus "|"
                    // and the extra ids when cinematicIds is set.
                    string cinematicIds = spawnPos.gameObject.name + "|" + spawnPos.GUID;
                    if (!string.IsNullOrEmpty(spawnPos.cinematicIds))
                    {
                        cinematicIds = cinematicIds + "|" + spawnPos.cinematicIds;
                    }
                    newConfig.SetConfig("cinematicIds", cinematicIds);
                    newConfig.SetFloat("initiativeModifierCircumstance", spawnPos.initiativeModifierCircumstance);

                    FightTesterUnitExtender extender = spawnPos.GetComponentInChildren<FightTesterUnitExtender>();
                    if(extender != null)
                    {
                        // Pointing the extender at the GUID matches the id placed in this spawn's
                        // cinematicIds, so the extender's lookup finds the unit spawned here.
                        extender.cinematicId = spawnPos.GUID;
                        unitExtenders.Add(extender);
                    }
                    return new SpawnUnitData()
                    {
                        spawnPos = spawnPos.transform.position,
                        flipped = spawnPos.transform.localScale.x < 0,
                        config = newConfig
                    };
                }).ToList();
            }

            FightTesterUnitPosition[] unitsPosition = GetComponentsInChildren<FightTesterUnitPosition>();
            if (unitsPosition.Length > 0)
            {
                spawnDataUnits = unitsPosition.Select(spawnPos =>
                {
                    var newConfig = new LevelPieceConfig();
                    // Unit positions also carry group, AI flag and unitId, which hero start
                    // positions do not.
                    newConfig.SetEnum("unitGroup", spawnPos.unitGroup);
                    string cinematicIds = spawnPos.gameObject.name + "|" + spawnPos.GUID;
                    if (!string.IsNullOrEmpty(spawnPos.cinematicIds))
                    {
                        cinematicIds = cinematicIds + "|" + spawnPos.cinematicIds;
                    }
                    newConfig.SetConfig("cinematicIds", cinematicIds);
                    newConfig.SetBool("isAI", spawnPos.isAI);
                    newConfig.SetFloat("initiativeModifierCircumstance", spawnPos.initiativeModifierCircumstance);

                    FightTesterUnitExtender extender = spawnPos.GetComponentInChildren<FightTesterUnitExtender>();
                    if (extender != null)
                    {
                        extender.cinematicId = spawnPos.GUID;
                        unitExtenders.Add(extender);
                    }

                    return new SpawnUnitData()
                    {
                        spawnPos = spawnPos.transform.position,
                        flipped = spawnPos.transform.localScale.x < 0,
                        config = newConfig,
                        unitId = spawnPos.unitId
                    };
                }).ToList();
            }

            // Only these objects' names and world positions are used later, by Override.
            cinematicPositions = GetComponentsInChildren<FightTesterCinematicPosition>()
                .Select(cinematicPosition => cinematicPosition.gameObject).ToList();

            saveGameOverride = GetComponentInChildren<SaveGameOverrideNew>();
        }

        /// <summary>
        /// Requires LoadData first, because cinematicPositions starts empty and the spawn lists
        /// start null.
        /// </summary>
        public void Override(EncounterDefinition encounterDefinition)
        {
            if (spawnDataHeroes != null)
            {
                encounterDefinition.encounterData.spawnDataHeroes = spawnDataHeroes;
            }
            if (spawnDataUnits != null)
            {
                // The case's unit positions become the encounter's enemies.
                encounterDefinition.encounterData.spawnDataEnemies = spawnDataUnits;
            }

            // The cinematic unit list is emptied only when the case defines its own units.
            if (spawnDataUnits != null)
            {
                encounterDefinition.encounterData.spawnDataCinematicUnits.Clear();
            }


            // Each marker replaces a child with the same name under transformWithData, matched
            // through Transform.Find, by a new empty object at the marker's world position.
            cinematicPositions.ForEach((o) =>
            {
                Transform originalObject = encounterDefinition.transformWithData.Find(o.name);
                if (originalObject != null)
                {
                    GameObject.Destroy(originalObject.gameObject);
                }
                GameObject copyObject = new GameObject(o.name);
                copyObject.transform.SetParent(encounterDefinition.transformWithData);
                copyObject.transform.position = o.transform.position;
            });
        }

        /// <summary>
        /// Extenders run before startCustomizationAction, so the custom action sees the extended
        /// units.
        /// </summary>
        public void ExecuteStartCustomization()
        {
            unitExtenders.ForEach(extender =>
            {
                extender.Execute();
            });

            startCustomizationAction.Invoke();
        }

        /// <summary>
        /// Does nothing when LoadData found no SaveGameOverrideNew. Otherwise the overrides run in
        /// this fixed order, ending with the custom event.
        /// </summary>
        public void OverrideSavegame()
        {
            if (saveGameOverride == null)
            {
                return;
            }

            saveGameOverride.OverrideHeroes();
            saveGameOverride.OverrideDarkness();
            saveGameOverride.OverrideQuestContext();
            saveGameOverride.OverrideUpgradeLevels();
            saveGameOverride.TriggerCustomEvent();
        }
    }
}
