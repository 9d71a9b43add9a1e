/*
 * Tops up both sides of a fight after each damaging attack. When a side has fewer living,
 * targetable, non-summoned units than its minimum, 1 to randomSpawn units are picked at random
 * from that side's candidate list. They are placed at free random spots around the side's current
 * group. The bad side's spawns are AI-controlled. Optionally, every living targetable unit is then
 * cut to 1 health.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;

public class RandomPeriodicSpawner : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this component, so a
    /// newer spawner is not unset.
    /// </summary>
    public static RandomPeriodicSpawner instance;

    public float minRadius = 10;
    public int minGoods;
    public int minBads;
    public int randomSpawnGood;
    public int randomSpawnBad;

    public List<string> candidatesGood;
    public List<string> candidatesBad;
    public bool ensureWeakUnits;
    public bool LogEnabled;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if(instance == this)
        {
            instance = null;
        }
    }

    public void OnEnable()
    {
        Events.instance.AddListener<UnitAttackPostDamage>(UnitAttackPostDamageHandler);
    }
    public void OnDisable()
    {
        Events.instance.RemoveListener<UnitAttackPostDamage>(UnitAttackPostDamageHandler);
    }

    private void UnitAttackPostDamageHandler(UnitAttackPostDamage e)
    {
        var goods = GetUnitsInGroup(UnitGroup.GoodSide);
        var bads = GetUnitsInGroup(UnitGroup.BadSide);

        EnsureNumbers(goods, minGoods, randomSpawnGood, candidatesGood, UnitGroup.GoodSide, false);
        EnsureNumbers(bads, minBads, randomSpawnBad, candidatesBad, UnitGroup.BadSide, true);


        if(ensureWeakUnits)
        {
            EnsureIsWeak();
        }
    }
    
    /// <summary>
    /// Dead, non-targetable and summoned units do not count toward a side's minimum.
    /// </summary>
    static IEnumerable<Unit> GetUnitsInGroup(UnitGroup unitGroup)
    {
        return Stage.instance.units
                .Where(unit =>
                        unit.unitGroup == unitGroup &&
                        !unit.states.IsOn("DEAD") &&
                        !unit.states.IsOn("NON_TARGETABLE") &&
                        !unit.states.IsOn("SUMMONED")
                );
    }

    public void EnsureNumbers(IEnumerable<Unit> units, int min, int randomSpawn, List<string> candidates, UnitGroup unitGroup, bool isAI)
    {
        if(units.Count() < min)
        {
            // The integer Range excludes its maximum, so randomSpawn 3 yields 1, 2 or 3 units.
            var spawnAmount = UnityEngine.Random.Range(1, randomSpawn + 1);
            // Center is the mean position. For example, units at (0,0) and (4,2) give (2,1). With
            // no units it is the origin.
            var center = units.Any() ? units.Aggregate(UnityEngine.Vector2.zero, (arg1, arg2) => arg1 + arg2.position)
                        * 1f/units.Count() : UnityEngine.Vector2.zero;
            // The radius is the farthest unit's distance from the center, measured with the game
            // perspective undone. It is never below minRadius, so an empty side searches a
            // minRadius circle around the origin.
            var radius = units.Select(arg => (arg.position - center).UndoGamePerspective().magnitude).DefaultIfEmpty(0f).Max();
            radius = Mathf.Max(minRadius, radius);

            if (LogEnabled)
                Debug.LogFormat("RandomSpawner: {0}, existing:{1}, toSpawn:{2}, center:{3}, radius:{4}",
                    unitGroup, units.Count(), spawnAmount, center, radius);

            for(int i = 0; i < spawnAmount; i++)
            {
                bool foundPosition = false;
                UnityEngine.Vector2 position = Vector2.zero;

                int n;
                // Up to 5000 random points in the circle, mapped back into game perspective, are
                // tried for one at least 0.5 from every unit. If none is found, the last point
                // tried is used anyway.
                for(n=5000; !foundPosition && n > 0; n--)
                {
                    position = center + (UnityEngine.Random.insideUnitCircle * radius).ApplyGamePerspective();

                    foundPosition = !Stage.instance.IsCloserToUnitThan(position, 0.5f, true);
                }

                int candidateIndex = UnityEngine.Random.Range(0, candidates.Count);
                var candidateDefinitionId = candidates[candidateIndex];
                var unitDefinition = UnityDefinitionsParser.instance.GetDefinition(candidateDefinitionId);
                // A candidate id with no definition aborts the spawn with an exception.
                if(unitDefinition == null)
                    throw new System.Exception("Could not find unitDefinition: " + candidateDefinitionId);


                var newUnit = new Unit((UnityEngine.Vector3)position, false, "", UnitClass.Generic, unitGroup, unitDefinition);
                newUnit.isAI = isAI;
                Stage.instance.AddUnit(newUnit);
                if(LogEnabled)
                    Debug.LogFormat("RandomSpawner: Spawning unit:{0} - inPosition:{1}", newUnit, newUnit.position);
            }
        }
    }

    /// <summary>
    /// Unlike the counting query, this also includes summoned units.
    /// </summary>
    public void EnsureIsWeak()
    {
        Stage.instance.units.Where(unit =>
                                         !unit.states.IsOn("DEAD") &&
                                         !unit.states.IsOn("NON_TARGETABLE")
                                         )
        .ToList()
        .ForEach(obj => obj.stats.SetStatValue("health", 1));
    }
}
