/*
 * Debug-only controls, active only while the debug panel is enabled. Holding Space changes the
 * game speed, and portrait clicks with modifier keys deal cheat hits from the active unit to the
 * clicked unit.
 */
using System.Collections.Generic;
using Elrizo.Legends;
using Elrizo.Legends.Utils;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

public class UnitsDebugKillDestroy : MonoSingleton<UnitsDebugKillDestroy>
{
    public void Update()
    {
        if(!CheatDebugController.DEBUG_PANEL_ENABLED)
            return;

        if(Input.GetKeyDown(KeyCode.Space))
        {
            var fast = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            var slow = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.AltGr) || Input.GetKey(KeyCode.RightAlt);
            // The scale is chosen when Space goes down, so changing modifiers while holding it has
            // no effect. Shift plus Alt gives 100, Shift alone 10, Alt alone 0.3 and no modifier
            // 3. Releasing Space restores 1.
            if (fast && slow)
                Time.timeScale = 100.0f;
            else if (fast)
                Time.timeScale = 10.0f;
            else if (slow)
                Time.timeScale = 0.3f;
            else
                Time.timeScale = 3.0f;
        }
        if(Input.GetKeyUp(KeyCode.Space))
        {
            Time.timeScale = 1.0f;
        }
    }
    

    public void UnitPortraitSelected(UnitViewComponent unit)
    {
        if(!CheatDebugController.DEBUG_PANEL_ENABLED)
            return;
        
        var active = Stage.instance.initiative.ActiveUnit;
        var clicked = unit.GetUnit();
        // These checks are independent, so holding Shift, D and F together deals all three hits in
        // that order. Shift deals 10000, D deals 1, and F deals the debug options' damage amount
        // and type.
        if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
        {
            Stage.instance.DoHit(CheatHitExecution(clicked,  active, 10000, DamageType.DAMAGE_PHYSICAL, null));
        }
        if (Input.GetKey(KeyCode.D))
        {
            Stage.instance.DoHit(CheatHitExecution(clicked, active, 1, DamageType.DAMAGE_PHYSICAL, null));
        }
        if (Input.GetKey(KeyCode.F))
        {
            Stage.instance.DoHit(CheatHitExecution(clicked, active, Mathf.RoundToInt(SROptions.Current.DefaultContainer.damageToDo), SROptions.Current.DefaultContainer.damageToDoType, null));
        }
    }


    /// <summary>
    /// Builds a hit with a single damage entry. The default ENVIRONMENTAL and AOE tags are replaced
    /// wholesale when tagOverrides is given.
    /// </summary>
    public static HitExecution CheatHitExecution(Unit target, Unit source, int damage, DamageType damageType = DamageType.DAMAGE_PHYSICAL, List<string> tagOverrides = null)
    {
        var hitExecution = new HitExecution();
        hitExecution.hitData = new HitData();
        hitExecution.hitData.source = source;
        hitExecution.hitData.target = target;
        hitExecution.hitData.tags = new List<string>
        {
            "ENVIRONMENTAL",
            "AOE",
        };
        if(tagOverrides != null)
        {
            hitExecution.hitData.tags = tagOverrides;
        }
        hitExecution.hitData.damages.Add(new HitDamage
        {
            damage = damage,
            damageType = damageType
        });
        return hitExecution;
    }
}
