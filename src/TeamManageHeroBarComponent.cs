/*
 * Fills a team-management bar with hero portraits. PopulateHeroBar clears the old portraits, adds
 * one per hero, and pads the bar with empty slots up to four. AddHero clones the portrait prefab,
 * fills its health and armor bars from the hero's stats, and flags it for team-manage mode.
 * OnSelectedPortrait shakes the portraits of heroes tagged "Legend" and passes every other
 * selection to UITeamManage.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.TeamManage;
using UnityEngine;
using System.Linq;

public class TeamManageHeroBarComponent : MonoBehaviour
{
    public MapHeroBarPortraitComponent portraitPrefab;
    public Transform contentTransform;

    public UITeamManage teamManage;
    public Transform selector;

    public Transform highlightByShadow;

    public void PopulateHeroBar(List<Hero> heroes)
    {
        foreach (var hero in  contentTransform.GetChildren())
        {
            // These two fixed children are kept so each repopulation reuses them, while every
            // other child is removed.
            if (hero.gameObject.name != "Selector" && hero.gameObject.name != "HighlightTargetPortraitBackdrop")
            {
                Destroy(hero.gameObject);
            }
        }

        for (int i = 0; i < heroes.Count; i++)
        {
            AddHero(heroes[i]);
        }

        // Pads the bar to four slots; two heroes give two empty slots, and four or more heroes add
        // none.
        for (int i = 0; i < 4 - heroes.Count; i++)
        {
            AddHero(null);
        }
    }

    public MapHeroBarPortraitComponent AddHero(Hero hero, bool isAlreadyTeamUnit = true)
    {
        MapHeroBarPortraitComponent heroPortrait = Instantiate(portraitPrefab, contentTransform);
        heroPortrait.vfxForLifebar = null;
        heroPortrait.gameObject.SetActive(true);

        // A null hero makes an empty slot.
        heroPortrait.SetHero(hero, true);

        // The zero defaults make an empty slot show empty health and armor bars.
        int maxHealth = 0;
        int health = 0;
        int maxHealthModificator = 0;
        if (hero != null)
        {
            maxHealth = (int)hero.stats.GetStatValue("health_max");
            health = (int)hero.stats.GetStatValue("health");
            // The offset is passed separately so the bar can show how far the maximum is modified.
            maxHealthModificator = (int)hero.GetStatOffset("health_max");
        }

        heroPortrait.HealthBar.Refresh(health, maxHealth, maxHealthModificator, false);

        int maxArmor = 0;
        int armor = 0;
        int maxArmorModificator = 0;
        if (hero != null)
        {
            maxArmor = (int)hero.stats.GetStatValue("armor_max");
            armor = (int)hero.stats.GetStatValue("armor");
            maxArmorModificator = (int)hero.GetStatOffset("armor_max");
        }

        heroPortrait.armorBar.Refresh(maxArmor, maxArmor, maxArmorModificator, false);

        var portraitComponent = heroPortrait.GetComponent<MapHeroBarPortraitComponent>();
        portraitComponent.inTeamManage = true;
        portraitComponent.isAlreadyTeamUnit = isAlreadyTeamUnit;
        portraitComponent.inTeamManagerWindow = true;
        
        // Only non-Legend heroes get the swap image, which matches OnSelectedPortrait refusing to
        // select Legend heroes.
        if (hero != null && !hero.unitDefinition.cinematicTags.Contains("Legend"))
        {
            portraitComponent.SetVisibilitySwapImage(true);
        }

        return portraitComponent;
    }

    public void OnSelectedPortrait(Hero hero, MapHeroBarPortraitComponent heroPortrait, bool isAlreadyTeamUnit)
    {
        // Legend heroes are locked in place: selecting one only shakes its portrait.
        if (hero != null && hero.unitDefinition.cinematicTags.Contains("Legend"))
        {
            heroPortrait.ShakePortrait(heroPortrait);
        }
        else
        {
            teamManage.SelectedHeroPortrait(hero, heroPortrait, isAlreadyTeamUnit);
        }
    }

    public MapHeroBarPortraitComponent GetLastHeroPortraitInHeroBar()
    {
        // GetComponentsInChildren returns active portraits in hierarchy order, so this is the last
        // one added, which may be an empty slot; it returns null when there are none.
        return contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>().LastOrDefault();
    }

    public MapHeroBarPortraitComponent GetFirstHeroPortraitInHeroBar()
    {
        return contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>().FirstOrDefault();
    }
}
