/*
 * StatsData holds the inspector settings for one unit to spawn. UnitSpawnerPlaceholder reads its
 * array of these in Start, builds each Unit from the parsed definition, applies any overrides, and
 * adds the units to the Stage. After spawning, the placeholder destroys its own GameObject.
 */
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;
using UnityEngine.Rendering;

namespace Elrizo.Legends.Controller.Game
{
    [System.Serializable]
    public class StatsData
    {
        public string UnitId;
        
        public Transform spawnPos;

        public bool isAI;

        public UnitGroup unitGroup;

        public bool flipped;

        public int initiativeOrder = 999;
    }

    public class UnitSpawnerPlaceholder : MonoBehaviour
    {     
        public StatsData[] units = new StatsData[1];

        public float spawnZoneRadius;

        public void Start()
        {

            foreach (var u in units)
            {
                // The offset is a random point within spawnZoneRadius of the placeholder. With a
                // radius of 2, each unit lands up to 2 units away.
                Vector3 spawnPos = Random.insideUnitCircle * spawnZoneRadius;

                UnitDefinition def = UnityDefinitionsParser.instance.GetDefinition(u.UnitId);

                // Both operands are cast to Vector2, so the offset's z is dropped and only x and y
                // are used.
                Unit unit = new Unit((Vector2)transform.localPosition + (Vector2)spawnPos, u.flipped, "", UnitClass.Generic, u.unitGroup, def);

                unit.isAI = u.isAI;

                // An assigned spawnPos replaces the random spot with that transform's world
                // position, not a local one.
                if (u.spawnPos != null)
                {
                    unit.position = u.spawnPos.position;

                }

                // A value of 999, the default, leaves the definition's initiative unchanged.
                if (u.initiativeOrder != 999)
                {
                    unit.stats.SetStatValue("initiative", u.initiativeOrder);
                }

                Stage.instance.AddUnit(unit);
    
                Destroy(gameObject);
            }
        }
    }
}
