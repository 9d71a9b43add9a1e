/*
 * Keeps a unit's health and armor bars in step with its stats. While enabled it listens for
 * stat-change and fight-start events, and each matching event calls Refresh, which reads current
 * and maximum health and armor from the unit's stats and passes them to the two bar controllers.
 * SetColor tints the life bar with the ally or enemy entry of the initiative asset. The unit and
 * both bars must be assigned before any event arrives, because Refresh uses them without checks.
 */
using UnityEngine;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.View;

public class NewHealthBarOverUnit : MonoBehaviour
{
    public PointLifebarSplitControllerGame lifebar;
    public PointLifebarSplitControllerGame armorbar;
    public PortraitInitiativeAsset initiativeAsset;
    public Unit unit;
    
    public void Start()
    {
    }

    public void OnEnable()
    {
        // Each add is paired with a remove in OnDisable, so a disabled or destroyed bar stops
        // receiving events and is not registered twice when re-enabled.
        Events.instance.AddListener<UnitStatsChangedEvent>(UnitStatsChangedEventHandler);
        Events.instance.AddListener<FightStartedEvent>(FightStartedEventHandler);
    }

    public void OnDisable()
    {
        Events.instance.RemoveListener<UnitStatsChangedEvent>(UnitStatsChangedEventHandler);
        Events.instance.RemoveListener<FightStartedEvent>(FightStartedEventHandler);
    }

    private void FightStartedEventHandler(FightStartedEvent theEvent)
    {
        if (unit!=null)
        {
            Refresh();
        }
    }

    private void UnitStatsChangedEventHandler(UnitStatsChangedEvent e)
    {
        // Events for other units are ignored; the match is by reference.
        if (e.unit == this.unit)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        var maxHealth = (int) unit.stats.GetStatValue("health_max");
        var curHealth = (int) unit.stats.GetStatValue("health");
        var healthBuckets = 0;
        lifebar.Refresh(curHealth, maxHealth, healthBuckets);

        var maxArmor = (int) unit.stats.GetStatValue("armor_max");
        var curArmor = (int) unit.stats.GetStatValue("armor");
        var armorBuckets = 0;
        armorbar.Refresh(curArmor, maxArmor, armorBuckets);
    }
    
    public void SetColor(UnitGroup unitUnitGroup) {
        
        // Any group other than GoodSide gets the enemy colors, and only the life bar is recolored.
        if (unitUnitGroup == UnitGroup.GoodSide)
        {
            var config = initiativeAsset.GetPortraitInitiativeConfig(PortraitInitiativeType.Ally);
            lifebar.SetColors(config.lifeColor,config.buffColor,config.debuffColor);
        }
        else
        {
            var config = initiativeAsset.GetPortraitInitiativeConfig(PortraitInitiativeType.Enemy);
            lifebar.SetColors(config.lifeColor,config.buffColor,config.debuffColor);
        }
    }

    
}
