/*
 * Fills the hero-management left panel from a Hero model: name, Legend or Companion styling, an
 * animated skeleton or a static portrait, modifier icons, four stat readouts with tooltips, the
 * health and armor bars, a level sprite and an optional banner. SetupHeroData does the one-time
 * setup for a newly shown hero and then calls UpdateHeroData. UpdateHeroData and RefreshModifiers
 * can then be called again for the same hero to redraw values. When UpdateHeroData is called with
 * updates on, a changed number pulses its parent transform. The flash tween is kept between calls
 * so that repeated flashes reuse it.
 */
using DG.Tweening;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Metagame.Screens.Helpers;
using Elrizo.Legends.View.Utils;
using Elrizo.Localization;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Util = Elrizo.Legends.Utils.Util;

public class UIHeroManageLeftPanel : MonoBehaviour
{
    /// <summary>
    /// Sprites indexed by the hero's level minus one, clamped at zero; UpdateHeroData reads only
    /// this companion list.
    /// </summary>
    public List<Sprite> shieldsImagesCompanion = new List<Sprite>(3);
    public List<Sprite> shieldsImagesLegend = new List<Sprite>(3);
    public TextMeshProUGUI heroName;
    public ExoSkeletonData heroExoData;
    public Image heroPortraitImage;
    public UIHeroManageStats stats;
    public MapHeroBarPortraitModifiers heroModifiers;
    public SpriteListAsset modifierIcons;
    public PointLifebarSplitControllerGame healthBar;
    public PointLifebarSplitControllerGame armorBar;
    public TextMeshProUGUI heroStars;
    public NamedSpriteListAsset attackTypeMapping;
    public Image stars;
    /// <summary>
    /// Switches child objects between the "Legend" and "Companion" variants, chosen by the unit's
    /// cinematic tags.
    /// </summary>
    [SerializeField] private VariantGOActivator kindVariantActivator;
    [SerializeField] private VariantGOActivator lifebarVariantActivator;
    [SerializeField] private Image bannerImage;

    /// <summary>
    /// Kept between flashes so a flash still in progress is restarted instead of stacking a second
    /// colour tween on the same image.
    /// </summary>
    private Tweener flashTween;
    [SerializeField] private Image flashImage;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// An assigned heroExoData takes precedence: the skeleton asset is swapped and the stand loop
    /// plays, and the portrait image and flash are then not touched. UpdateHeroData runs with
    /// change display off so the first fill of a new hero does not pulse every stat.
    /// </summary>
    public void SetupHeroData(Hero hero, MapHeroBarPortraitComponent heroPortrait, bool showFlashOverPortraitImage = false)
    {
        LocalizationComponent.SetFinalText(heroName, hero.Name, false);

        var isLegendHero = hero.unitDefinition.cinematicTags.Contains("Legend");
        this.kindVariantActivator.SetVariant(isLegendHero ? "Legend" : "Companion");

        if (this.heroExoData != null)
        {
            this.heroExoData.UpdateAsset(hero.exoSkeletonDataAsset);
            PlayStandAnimation();
        }
        else
        {
            this.heroPortraitImage.sprite = DataHelper.LoadBigPortrait(hero.unitDefinition.uniqueId);
            if (showFlashOverPortraitImage) FlashBigPortraitImage();
        }

        var cachedModifiers = this.heroModifiers;
        if (cachedModifiers != null)
        {
            cachedModifiers.hero = hero;
            cachedModifiers.RefreshModifiers();
        }

        this.UpdateHeroData(hero, heroPortrait, false);


        // Each stat text gets a tooltip with a localized title and description; damage uses the
        // "baseDamage" keys even though its value comes from "attackDamage".
        var old = this.stats.textArmor;
        old.CreateAndSetupTooltip();
        string descText = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("armor_max"));
        string titleText = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("armor_max"));
        old.tooltip.SetupTooltipContent(titleText, descText);

        old = this.stats.textDamage;
        old.CreateAndSetupTooltip();
        descText = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("baseDamage"));
        titleText = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("baseDamage"));
        old.tooltip.SetupTooltipContent(titleText, descText);

        old = this.stats.textLife;
        old.CreateAndSetupTooltip();
        descText = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("health_max"));
        titleText = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("health_max"));
        old.tooltip.SetupTooltipContent(titleText, descText);

        old = this.stats.textSpeed;
        old.CreateAndSetupTooltip();
        descText = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("walkSpeed"));
        titleText = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("walkSpeed"));
        old.tooltip.SetupTooltipContent(titleText, descText);

        var bannerSprite = DataHelper.LoadHeroBanner(hero.unitDefinition.uniqueId);
        // Without a banner sprite the banner object is deactivated; it is activated again when a
        // later hero has a banner.
        if (bannerSprite != null)
        {
            this.bannerImage.sprite = bannerSprite;
            this.bannerImage.gameObject.SetActive(true);
        }
        else
        {
            this.bannerImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Makes the overlay opaque white and fades its alpha to zero over 0.2 seconds, so the new
    /// portrait appears behind a short white flash.
    /// </summary>
    private void FlashBigPortraitImage()
    {
        this.flashImage.color = Color.white;
        // A finished or never-created tween is replaced by a new one; a tween still playing is
        // restarted from its start.
        if (flashTween == null || !this.flashTween.IsPlaying())
        {
            this.flashTween = flashImage.DOColor(Color.white.WithA(0), 0.2f);
        }
        else
        {
            flashTween.Restart();
        }
    }
    /// <summary>
    /// Shows a stat rounded to an int, tinted by comparison with its base: white when equal, one
    /// tint when above base and another when below. With dependentStats the base is derived instead
    /// of read: attackDamage 30 with extraDamage 5 gives base 30 - 5 = 25, so the value shows in
    /// the above-base tint. The offset is looked up under surrogateBase when given, else under
    /// statId.
    /// </summary>
    public void UpdateAttrib(
        Hero hero,
        string statId,
        string surrogateBase,
        List<string> dependentStats,
        TextMeshProUGUI textGUI,
        bool displayChanged,
        bool displayOffset)
    {
        int value = Mathf.RoundToInt(hero.stats.GetStatValue(statId));
        int baseValue = Mathf.RoundToInt(hero.stats.GetBaseStatValue(statId));
        var statBase = surrogateBase ?? statId;
        var offset = Mathf.RoundToInt(hero.GetStatOffset(statBase));
        if (dependentStats != null)
        {
            baseValue = 0;
            foreach (var dependency in dependentStats)
            {
                baseValue += Mathf.RoundToInt(hero.stats.GetStatValue(dependency));
            }
            baseValue = value - baseValue;
        }

        var color = value == baseValue ? Color.white : value > baseValue ?  Util.Color(193, 249, 35, 255): Util.Color(249, 75, 35, 255);
        var oldValue = textGUI.text;
        var newValue = value.ToString();

        // A non-zero offset is appended in half-size TextMeshPro rich text; 12 with offset -3
        // reads "12 <size=50%>(-3)</size>".
        if (offset != 0 && displayOffset)
            newValue += " <size=50%>" + "(" + offset.ToString() + ")" + "</size>";

        // The colour is set even when the text is unchanged, so a changed base alone still retints
        // the value.
        textGUI.color = color;
        if (oldValue != newValue)
        {
            textGUI.text = newValue;
            if (displayChanged)
            {
                // Completing any running tween on the parent first keeps repeated updates from
                // stacking punches and leaving the scale off.
                DOTween.Kill(textGUI.transform.parent, true);
                textGUI.transform.parent.DOPunchScale(new Vector3(0.35f, 0.35f, 1.0f), 1.0f, 10, 1);
            }
        }
    }


    /// <summary>
    /// Health is never shown with an offset; speed, damage and armor show theirs. Damage is
    /// compared against baseDamage through the extraDamage dependency.
    /// </summary>
    public void UpdateHeroData(Hero hero, MapHeroBarPortraitComponent heroPortrait, bool displayUpdates = true)
    {
        UpdateAttrib(hero, "health_max", null, null, this.stats.textLife.text, displayUpdates, false);
        UpdateAttrib(hero, "walkSpeed", null, null, this.stats.textSpeed.text, displayUpdates, true);
        UpdateAttrib(hero, "attackDamage", "baseDamage", new List<string>() { "extraDamage" }, this.stats.textDamage.text, displayUpdates, true);
        UpdateAttrib(hero, "armor_max", null, null, this.stats.textArmor.text, displayUpdates, true);
        
        var heroMaxHealth = (int)hero.stats.GetStatValue("health_max");
        var heroHealth = (int)hero.stats.GetStatValue("health");
        var healthOffset = (int)hero.GetStatOffset("health_max");
        this.healthBar.Refresh(heroHealth, heroMaxHealth, healthOffset);

        var heroMaxArmor = (int)hero.stats.GetStatValue("armor_max");
        var heroArmor = (int)hero.stats.GetStatValue("armor");
        var armorOffset = 0;
        // Here the armor bar is given max armor as both current and maximum values, so it reads
        // full; RefreshModifiers passes the current armor instead.
        this.armorBar.Refresh(heroMaxArmor, heroMaxArmor, armorOffset);
        this.armorBar.gameObject.SetActive(heroMaxArmor > 0);

        // The lifebar layout switches with the armor bar, so a hero with zero max armor gets the
        // layout without the armor bar.
        this.lifebarVariantActivator.SetVariant(heroMaxArmor > 0 ? "WithArmor" : "WithoutArmor");

        this.stats.textDamage.icon.sprite = this.attackTypeMapping.GetSpriteByName(hero.unitDefinition.attackType);

        // Level 1 or a missing level stat (default 0) both map to index 0 after the clamp below.
        var startsCount = (int)hero.stats.GetStatValue("level", 0) - 1;
        startsCount = startsCount < 0 ? 0 : startsCount; 
        stars.sprite = shieldsImagesCompanion[startsCount];

    }
    /// <summary>
    /// Merges a combat modifier's additive and multiplicative properties into one name-to-float
    /// dictionary; a key present in both keeps the multiplicative value because it is written
    /// second. Returns null when the instance has no combat modifier.
    /// </summary>
    private object ExtraModifierData(MapHeroModifierInstance mapHeroModifierInstance)
    {
        var data = (object)null;
        if (mapHeroModifierInstance.combatModifier != null)
        {
            var combatModifier = mapHeroModifierInstance.combatModifier;
            var modPayload = new Dictionary<string, float>();
            foreach (var kvp in combatModifier.propertiesAdditive)
            {
                modPayload[kvp.Key] = kvp.Value.GetFloat(null);
            }
            foreach (var kvp in combatModifier.propertiesMultiplicative)
            {
                modPayload[kvp.Key] = kvp.Value.GetFloat(null);
            }
            data = modPayload;
        }

        return data;
    }

    /// <summary>
    /// Lighter redraw than UpdateHeroData: only the bars and modifier icons. A null hero is
    /// ignored, and the bars are skipped when no health bar is assigned.
    /// </summary>
    public void RefreshModifiers(Hero hero)
    {
        if (hero == null)
            return;

        if (this.healthBar != null)
        {
            var heroMaxHealth = (int)hero.stats.GetStatValue("health_max");
            var heroHealth = (int)hero.stats.GetStatValue("health");
            var healthOffset = (int)hero.GetStatOffset("health_max");
            this.healthBar.Refresh(heroHealth, heroMaxHealth, healthOffset);

            var heroMaxArmor = (int)hero.stats.GetStatValue("armor_max");
            var heroArmor = (int)hero.stats.GetStatValue("armor");
            var armorOffset = 0;
            this.armorBar.Refresh(heroArmor, heroMaxArmor, armorOffset);
            this.armorBar.gameObject.SetActive(heroMaxArmor > 0);
        }
        if (this.heroModifiers != null)
        {
            heroModifiers.RefreshModifiers();
        }
    }

    /// <summary>
    /// Requires an ExoSkeletonAnimator on the same object as heroExoData; the stand loop is played
    /// whenever a hero is set up.
    /// </summary>
    public void PlayStandAnimation()
    {
        this.heroExoData.GetComponent<ExoSkeletonAnimator>().Play("Stand", true);
    }

    public void PlayVictoryAnimation()
    {
        this.heroExoData.GetComponent<ExoSkeletonAnimator>().Play("Victory", true);
    }
}
