/*
 * Shows a portrait panel for the selected player unit, with health bar, armor bar and encounter
 * modifier icons. Awake runs InitializeActionBar, which creates the shared bar parent and portrait
 * from asset bundle prefabs. AddActionPointsBar then registers one MatchAPsBarUnit per unit view.
 * That entry holds the bar components found under the parent. SetSelectedUnit and stat-change
 * events lead to RefreshBar, which copies the unit's health, armor and modifiers into its entry.
 * AI units and units in the NOT_IN_INITIATIVE_BAR state are skipped at every entry point.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.AssetBundles;
using Elrizo.ExoSkeleton;
using Elrizo.Legends;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Map;
using TMPro;
using UnityEngine;
using Elrizo.Legends.View;


/// <summary>
/// Pairs a unit view with the bar widgets it updates, all looked up once under the given parent
/// transform.
/// </summary>
public class MatchAPsBarUnit
{
    public UnitViewComponent unitView;
    public List<ActionPoint> aps;
    public Transform parentBar;
    public MapHeroBarPortraitModifierBar modifierBar;
    public PointLifebarSplitControllerGame healthBar;
    public PointLifebarSplitControllerGame armorBar;
    public PortraitInitiativeEncounterModifiers encounterModifiers;

    public MatchAPsBarUnit(UnitViewComponent unit, List<ActionPoint> aps, Transform parent)
    {
        unitView = unit;
        this.aps = aps;
        this.parentBar = parent;
        // Without includeInactive, GetComponentInChildren finds only active components, so an
        // inactive modifier bar yields null here.
        this.modifierBar = parentBar.GetComponentInChildren<MapHeroBarPortraitModifierBar>();

        // Inactive children are included so an armor bar hidden by RefreshBar is still found; the
        // bars are told apart only by GameObject name, and a field stays null if no child has that
        // name.
        var pointLifebars = parentBar.GetComponentsInChildren<PointLifebarSplitControllerGame>(true);
        foreach (var pointLifebar in pointLifebars)
        {
            if (pointLifebar.gameObject.name == "Lifebar")
            {
                healthBar = pointLifebar;
                continue;
            }
            if (pointLifebar.gameObject.name == "Armorbar")
            {
                armorBar = pointLifebar;
                continue;
            }
        }

        encounterModifiers = parentBar.GetComponentInChildren<PortraitInitiativeEncounterModifiers>();
    }
}

public class ActionPointsBar : MonoBehaviour
{
    const int MAX_NUM_APS = 2;

    private List<MatchAPsBarUnit> apPerUnits = new List<MatchAPsBarUnit>();

    public TextMeshProUGUI apNumber;

    public static ActionPointsBar Inst;

    [HideInInspector]
    public ExoSkeletonData exoSkeletonData;
    public BigPortraitSetExoPositionByHero portraitSetExoPositionData;
    private List<ActionPoint> aps;
    private GameObject apBarParent;
    public PortraitInitiativeAsset portraitInitiativeAsset;

    void Awake()
    {
        // Inst is taken from the scene object named "ActionPoints", not from this instance; if no
        // such object exists, GetComponent is called on null and throws.
        Inst = GameObject.Find("ActionPoints").GetComponent<ActionPointsBar>();

        // Must run before AddActionPointsBar, because it creates the apBarParent every entry
        // searches.
        InitializeActionBar();
    }

    void Start()
    {
    }

    public void OnEnable()
    {
        // Paired with OnDisable so a disabled bar stops receiving stat changes.
        Elrizo.Legends.Events.instance.AddListener<UnitStatsChangedEvent>(this.UnitStatsChangedEventHandler);
    }

    public void OnDisable()
    {
        Elrizo.Legends.Events.instance.RemoveListener<UnitStatsChangedEvent>(this.UnitStatsChangedEventHandler);
    }

    void UnitStatsChangedEventHandler(UnitStatsChangedEvent theEvent)
    {
        var unitInInitiativeBar = Stage.instance.initiative.ActiveUnit;
        var unitView = unitInInitiativeBar.unitView;

        if (theEvent.unit.states.IsOn("NOT_IN_INITIATIVE_BAR"))
        {
            return;
        }

        // Only a stat change on the unit currently active in initiative refreshes the bar, and the
        // pending activity cost is then reset to 0.
        if (theEvent.unit == unitInInitiativeBar)
        {
            RefreshBar(unitView);

            InterfaceDataRepository.instance.currActivityCost = 0;
        }
    }

    public void SetSelectedUnit(Unit unit)
    {
        var unitView = unit.unitView;
        // SetSelected already ends with RefreshBar, so this second call repeats the same update.
        SetSelected(unitView);
        RefreshBar(unitView);
    }

    public void InitializeActionBar()
    {
        aps = new List<ActionPoint>();

        // SetParent keeps world position by default, so scale and position are reset afterwards to
        // place the bar at the parent's origin.
        this.apBarParent = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "ActionPointsBar"));
        this.apBarParent.transform.SetParent(this.transform);
        this.apBarParent.transform.localScale = Vector3.one;
        this.apBarParent.transform.localPosition = Vector3.zero;
        this.apBarParent.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);

        var portraitPrefab = AssetBundleManager.LoadAsset<GameObject>("scenario", "ActionPointsPortrait");
        var portraitUI = Instantiate(portraitPrefab.transform);
        portraitUI.SetParent(this.apBarParent.transform);
        portraitUI.transform.localScale = Vector3.one;
        portraitUI.transform.localPosition = Vector3.zero;
        // Offsets the portrait by (-2.5, 23.5) from its anchors inside the bar.
        portraitUI.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(-2.5f, 23.5f, 0);
        var actionPoints = portraitUI.Find("Actionpoints");
        // Transform.Find takes a child path; if it finds nothing, GetComponent is called on null
        // and throws.
        this.exoSkeletonData = portraitUI.Find("IconMask/ExoSkeletonPortrait").GetComponent<ExoSkeletonData>();
        this.portraitSetExoPositionData = portraitUI.Find("IconMask/ExoSkeletonPortrait").GetComponent<BigPortraitSetExoPositionByHero>();
    }

    public void AddActionPointsBar(UnitViewComponent unitView)
    {
        // Every entry gets the same aps list and the same parent, and no duplicate check is made,
        // so adding a view twice creates two entries.
        this.apPerUnits.Add(new MatchAPsBarUnit(unitView, aps, this.apBarParent.transform));
    }

    /// <summary>
    /// Hides by moving the transform to y = 7000 instead of deactivating it; showing restores y to
    /// visibleYPos (default 0). A null transform is ignored.
    /// </summary>
    public void SetVisibility(Transform gameObject, bool isVisible, float visibleYPos = 0f)
    {
        if (gameObject != null)
        {
            if (isVisible)
            {
                gameObject.localPosition = new Vector3(gameObject.localPosition.x, visibleYPos, gameObject.localPosition.z);
            }
            else
            {
                gameObject.localPosition = new Vector3(gameObject.localPosition.x, 7000, gameObject.localPosition.z);
            }
        }
    }

    public void RemoveActionPointsBar(UnitViewComponent unit)
    {
        MatchAPsBarUnit actionPointsBar = null;

        // The loop keeps the last matching entry, so at most one entry is removed per call; with
        // no match nothing changes.
        for (int i = 0; i < apPerUnits.Count; i++)
        {
            if (apPerUnits[i].unitView == unit)
            {
                actionPointsBar = apPerUnits[i];
            }
        }

        if (actionPointsBar != null)
        {
            apPerUnits.Remove(actionPointsBar);
        }
    }

    private void SetSelected(UnitViewComponent unitView)
    {
        if (unitView.GetUnit().isAI || unitView.GetUnit().states.IsOn("NOT_IN_INITIATIVE_BAR"))
            return;

        for (int i = 0; i < apPerUnits.Count; i++)
        {
            if (apPerUnits[i].unitView == unitView)
            {
                // The portrait takes the exo-skeleton asset from the unit view's own child and the
                // offsets for the unit definition's kind.
                this.SetExoSkeletonPortrait(unitView.GetComponentInChildren<ExoSkeletonData>().asset);
                this.SetExoPositionByHero(unitView.GetUnit().unitDefinition.kind);
                var config = portraitInitiativeAsset.GetPortraitInitiativeConfig(PortraitInitiativeType.Ally);
                apPerUnits[i].healthBar.SetColors(config.lifeColor, config.buffColor, config.debuffColor);
                break;
            }
        }

        // Runs even when no entry matched; RefreshBar then finds nothing and does nothing.
        RefreshBar(unitView);
    }

    private void SetExoPositionByHero(string heroDefinitionName)
    {
        if (this.portraitSetExoPositionData != null)
        {
            this.portraitSetExoPositionData.SetPositionByHero(heroDefinitionName);
        }
    }

    public void SetExoSkeletonPortrait(ExoSkeletonDataAsset exoSkeletonDataAsset)
    {
        // A null asset clears the portrait; otherwise frame 0 of "StandStatic" in the "Portrait"
        // animation is shown.
        if (exoSkeletonDataAsset != null)
        {
            this.exoSkeletonData.UpdateAsset(exoSkeletonDataAsset);
            this.exoSkeletonData.SetAnimFrame("Portrait", "StandStatic", 0);
        }
        else this.exoSkeletonData.UpdateAsset(null);
    }

    public void RefreshBar(UnitViewComponent unitView)
    {
        if (unitView == null || unitView.GetUnit().isAI || unitView.GetUnit().states.IsOn("NOT_IN_INITIATIVE_BAR"))
            return;

        for (int i = 0; i < apPerUnits.Count; i++)
        {
            if (apPerUnits[i].unitView == unitView)
            {
                // Stats are cast to int, so fractions are dropped: health 7.9 of 10 becomes
                // Refresh(7, 10, 0); the previous value is always passed as 0.
                var unit = unitView.GetUnit();
                var maxHealth = (int)unit.stats.GetStatValue("health_max");
                var health = (int)unit.stats.GetStatValue("health");
                var prevHealth = 0;
                this.apPerUnits[i].healthBar.Refresh(health, maxHealth, prevHealth);

                var maxArmor = (int)unit.stats.GetStatValue("armor_max");
                var armor = (int)unit.stats.GetStatValue("armor");
                var prevArmor = 0;
                this.apPerUnits[i].armorBar.Refresh(armor, maxArmor, prevArmor);
                // The armor bar shows only when armor_max is above 0, so a unit with armor_max 0
                // has no armor bar.
                this.apPerUnits[i].armorBar.gameObject.SetActive(maxArmor > 0);

                // Modifiers without an icon are dropped and the rest are sorted by ascending
                // IconPriority; OrderBy is stable, so equal priorities keep their original order.
                this.apPerUnits[i].encounterModifiers.UpdateModifiers(
                    unit.modifiers
                        .Where(instance => instance.Icon != null)
                        .OrderBy(instance => instance.IconPriority)
                        .ToList()
                );
                break;
            }
        }
    }    
}
