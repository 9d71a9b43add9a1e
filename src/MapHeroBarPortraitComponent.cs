using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Tutorial;
using Elrizo.Legends.View.Map;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One hero of the map hero bar (and of the team manage bars): mini portrait, health and armor
/// bars and the modifier orbs. A tap opens the hero's management window, runs the item waiting for
/// a target hero, or, in team manage, selects the hero for a swap.
/// </summary>
public class MapHeroBarPortraitComponent : MonoBehaviour
{
    public Image portraitImage;
    public RectTransform portraitContent;
    public PointLifebarController healthBar;
    public PointLifebarController armorBar;
    public MapHeroBarPortraitModifierBar modifierBar;
    public MapHeroBarPortraitModifiers heroModifiers;
    public VFXManagerForLifebar vfxForLifebar;
    public Image arrowImage;
    public Image flashImage;
    public GameObject swapImage;

    public bool inTeamManage;
    public bool isAlreadyTeamUnit;
    public bool inTeamManagerWindow;

    /// <summary>
    /// Set while the bar waits for a hero to use an item on; a tap hands the hero to it.
    /// </summary>
    public System.Action<object> onSelectPortraitExecuteThisItem;

    private Hero hero;
    private int shownHealth;
    private int shownMaxHealth;
    private int shownArmor;
    private int shownMaxArmor;
    private Vector2 arrowRestPosition;
    private Tween arrowTween;
    private Tween flashTween;

    public Hero Hero => hero;

    public PointLifebarController HealthBar => healthBar;

    private void Awake()
    {
        if (arrowImage != null)
        {
            arrowRestPosition = arrowImage.rectTransform.anchoredPosition;
            arrowImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A null hero leaves an empty slot. skipBarsRefresh leaves the bars to the caller, which
    /// fills them with its own values.
    /// </summary>
    public void SetHero(Hero hero, bool skipBarsRefresh = false)
    {
        this.hero = hero;
        if (portraitImage != null)
        {
            portraitImage.enabled = hero != null;
            if (hero != null)
            {
                portraitImage.sprite = DataHelper.LoadMiniPortrait(hero.UniqueId);
            }
        }
        if (modifierBar != null)
        {
            modifierBar.SetHero(hero);
        }
        if (heroModifiers != null)
        {
            heroModifiers.hero = hero;
            heroModifiers.InitTooltipsContent();
            heroModifiers.RefreshModifiers();
        }
        ReadStats();
        if (!skipBarsRefresh)
        {
            RefreshBars(false);
        }
    }

    /// <summary>
    /// Map events change the hero's stats directly, so the bars follow them here; a health change
    /// also plays the heal or damage effect.
    /// </summary>
    private void Update()
    {
        if (hero == null || inTeamManage)
        {
            return;
        }
        int oldHealth = shownHealth;
        int oldMaxHealth = shownMaxHealth;
        int oldArmor = shownArmor;
        int oldMaxArmor = shownMaxArmor;
        ReadStats();
        if (oldHealth == shownHealth && oldMaxHealth == shownMaxHealth && oldArmor == shownArmor && oldMaxArmor == shownMaxArmor)
        {
            return;
        }
        RefreshBars(true);
        if (vfxForLifebar != null && shownHealth != oldHealth)
        {
            vfxForLifebar.ShowParticleOverPortrait(shownHealth > oldHealth
                ? VFXManagerForLifebar.MapPortraitParticleType.GAIN_LIFE
                : VFXManagerForLifebar.MapPortraitParticleType.LOSE_LIFE, this);
        }
    }

    private void ReadStats()
    {
        if (hero == null)
        {
            shownHealth = shownMaxHealth = shownArmor = shownMaxArmor = 0;
            return;
        }
        shownHealth = (int)hero.stats.GetStatValue("health");
        shownMaxHealth = (int)hero.stats.GetStatValue("health_max");
        shownArmor = (int)hero.stats.GetStatValue("armor");
        shownMaxArmor = (int)hero.stats.GetStatValue("armor_max");
    }

    private void RefreshBars(bool animate)
    {
        int healthOffset = hero != null ? (int)hero.GetStatOffset("health_max") : 0;
        int armorOffset = hero != null ? (int)hero.GetStatOffset("armor_max") : 0;
        if (healthBar != null)
        {
            healthBar.Refresh(shownHealth, shownMaxHealth, healthOffset, animate);
        }
        if (armorBar != null)
        {
            armorBar.Refresh(shownArmor, shownMaxArmor, armorOffset, animate);
        }
    }

    /// <summary>
    /// Button handler. A waiting item takes the hero first; a legend in team manage only shakes.
    /// </summary>
    public void OnSelectedPortrait()
    {
        if (onSelectPortraitExecuteThisItem != null)
        {
            onSelectPortraitExecuteThisItem(hero);
            return;
        }
        if (inTeamManage)
        {
            var teamBar = GetComponentInParent<TeamManageHeroBarComponent>();
            if (teamBar != null)
            {
                teamBar.OnSelectedPortrait(hero, this, isAlreadyTeamUnit);
            }
            return;
        }
        if (hero == null)
        {
            return;
        }
        var heroBar = GetComponentInParent<MapHeroBarComponent>();
        if (heroBar != null && heroBar.uiHeroManageAdmin != null)
        {
            heroBar.uiHeroManageAdmin.HeroPortraitSelected(hero, this);
        }
    }

    /// <summary>
    /// The party carries too much to go on: the legend's portrait shakes and flashes.
    /// </summary>
    public void OnSelectedPortraitWhenOverencumbered()
    {
        ShakePortrait(this);
        Flash();
    }

    /// <summary>
    /// Completes any running tween first so repeated shakes start from the rest position.
    /// </summary>
    public void ShakePortrait(MapHeroBarPortraitComponent portrait)
    {
        Transform target = portrait.portraitContent != null ? portrait.portraitContent : portrait.transform;
        target.DOKill(true);
        target.DOShakePosition(.37f, new Vector3(2, 0, 0), 20, 0, false, false);
    }

    public void Flash()
    {
        if (flashImage == null)
        {
            return;
        }
        // A running flash restarts instead of stacking a second tween.
        if (flashTween == null || !flashTween.IsPlaying())
        {
            flashTween = flashImage.DOColor(Color.white, .2f).SetLoops(2, LoopType.Yoyo);
        }
        else
        {
            flashTween.Restart();
        }
    }

    /// <summary>
    /// Shows a bobbing arrow over the portrait; offset shifts the bob phase so the arrows of a bar
    /// do not move in step.
    /// </summary>
    public void ShowArrowImage(bool visible, float offset)
    {
        if (arrowImage == null)
        {
            return;
        }
        if (arrowTween != null)
        {
            arrowTween.Kill();
            arrowTween = null;
        }
        arrowImage.rectTransform.anchoredPosition = arrowRestPosition;
        arrowImage.gameObject.SetActive(visible);
        if (visible)
        {
            arrowTween = arrowImage.rectTransform.DOAnchorPosY(arrowRestPosition.y + 10f, 0.5f)
                .SetLoops(-1, LoopType.Yoyo).SetDelay(offset);
        }
    }

    /// <summary>
    /// The swap icon marks a hero that can be exchanged in team manage.
    /// </summary>
    public void SetVisibilitySwapImage(bool visible)
    {
        if (swapImage != null)
        {
            swapImage.SetActive(visible);
        }
    }

    /// <summary>
    /// The orbs tutorial is shown only in the tutorial run, until the tutorial is completed.
    /// </summary>
    public void ShowMapTutorial()
    {
        var adventureManager = MetagameManager.instance.Player.AdventureManager;
        if (!adventureManager.IsCurrentRunTutorial() || !adventureManager.NeedsToPlayTutorial() || portraitContent == null)
        {
            return;
        }
        GameObject obj = AssetBundleManager.LoadAsset<GameObject>("scenario", "TutorialHighlightMap");
        Instantiate(obj).GetComponent<TutorialGuidedMap>().ShowOrbsBar(portraitContent);
    }
}
