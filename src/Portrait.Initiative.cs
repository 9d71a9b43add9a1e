/*
 * Drives one portrait in the initiative bar. It styles the portrait for its initiative type from a
 * PortraitInitiativeAsset, and SetExoSkeletonPortrait loads the unit's skeleton portrait and first
 * bar values. After that, every Update polls the unit to refresh the health and armor bars and
 * rebuilds the modifier icons whenever the unit's modifier version changes. Selecting the portrait
 * of a unit outside the active unit's group highlights and selects it through InitiativeBar; for
 * the active unit's own group it only punches the unit view's scale. In focus-mode navigation a
 * selection frame is shown, and the select and pointer callbacks start and stop its heartbeat
 * pulse.
 */
using DG.Tweening;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Visuals;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Stage = Elrizo.Legends.Model.Game.Stage;

public class PortraitInitiative : Portrait
{
  public PortraitInitiativeType initiativeType;
  public InitiativeInfo initiativeInfo;
  public PointLifebarSplitControllerGame healthBar;
  public PointLifebarSplitControllerGame armorBar;
  public PortraitInitiativeAsset initiativeButtonAsset;
  public UnitDetailWindow unitDetail;

  [HideInInspector]
  public bool movedToLeft = false;

  public ExoSkeletonData portraitData;

  [FormerlySerializedAs("bottomModifiers")]
  public PortraitInitiativeEncounterModifiers encounterModifiers;

  public PortraitInitiativeMapModifiers mapModifiers;

  private Image frameSelected;
  /// <summary>
  /// The pulse tween running on frameSelected, or null when none runs; it is kept so it can be
  /// killed before a new pulse starts or when focus leaves.
  /// </summary>
  private DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> _heartbeat = null;
  /// <summary>
  /// Last ModifiersVersion applied to the icons; Update rebuilds them on any mismatch, and
  /// SetExoSkeletonPortrait sets -1 to force a rebuild for any non-negative unit version.
  /// </summary>
  private int modifierVersion;
  private List<Vector3> positions = new List<Vector3>();

  protected override void OnPressedPrimary()
  {
    base.OnPressedPrimary();
    MonoSingleton<UnitsDebugKillDestroy>.Instance.UnitPortraitSelected(unit);
  }

  protected override void OnReleasedSecondary()
  {
    base.OnReleasedSecondary();
    ShowUnitDetail();
  }

  public override void OnDeselect()
  {

  }

  /// <summary>
  /// Ignored while showDisabled or while the unit has CANT_SELECT_IN_INITIATIVE_BAR. A unit outside
  /// the active unit's group is skipped when dead or already selected; otherwise it becomes the
  /// only highlighted unit and the selected one.
  /// </summary>
  public override void OnSelected()
  {
    if (showDisabled)
      return;

    if (unit.GetUnit().states.IsOn("CANT_SELECT_IN_INITIATIVE_BAR")) return;
    if (Stage.instance.initiative.ActiveUnit.unitGroup != unit.GetUnit().unitGroup)
    {
      if (unit.GetUnit().states.IsOn("DEAD")) return;
      if (Elrizo.Legends.Controller.Game.Activities.InterfaceDataRepository.instance.selectedUnit == unit.GetUnit()) return;

      // Completes any running tween on the portrait so a half-done scale lands on its end value
      // before the highlight changes it.
      transform.DOComplete();

      var initiativeInst = InitiativeBar.initiativeInst;
      var units = new List<Unit>();
      units.Add(unit.GetUnit());
      initiativeInst.Highlight(units, true);
      InitiativeBar.initiativeInst.SelectUnit(unit);

    } else
    {
      // Completing first keeps repeated presses from stacking punches on top of an already punched
      // scale.
      unit.transform.DOComplete();
      unit.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.3f, 10, 1f);
    }
  }

  public override void OnPressAndHold()
  {
    ShowUnitDetail();
  }

  /// <summary>
  /// Opens only while TimeSinceLastAction is above zero, at the portrait's local x and a fixed y of
  /// -210, then fills the window with this unit.
  /// </summary>
  private void ShowUnitDetail()
  {
    if (Stage.instance.turnActionController.TimeSinceLastAction > 0f)
    {
      unitDetail.Show(transform.localPosition.x, -210F);
      unitDetail.ShowUnit(unit.GetUnit());
    }
  }

  public void OnUISelect(BaseEventData eventData)
  {
    StartHeartbeat();
    AppleTVFocusModeUtils.PlaySelectedSound(gameObject);
  }

  /// <summary>
  /// Kills the previous pulse so two never run on the same image; a new one starts only when the
  /// frame exists and focus mode has enabled it.
  /// </summary>
  private void StartHeartbeat()
  {
    if (_heartbeat != null)
    {
      _heartbeat.Kill();
    }
    if (frameSelected != null && frameSelected.enabled)
    {
      _heartbeat = AppleTVFocusModeUtils.HeartbeatImage(frameSelected) as DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions>;
    }
  }

  /// <summary>
  /// Clears the stored tween and resets the frame through HeartbeatDisable even when no pulse was
  /// running.
  /// </summary>
  private void StopHeartbeat()
  {
    if (_heartbeat != null)
    {
      _heartbeat.Kill();
      _heartbeat = null;
    }
    AppleTVFocusModeUtils.HeartbeatDisable(frameSelected);
  }

  public void OnUIDeselect(BaseEventData eventData)
  {
    StopHeartbeat();
  }

  /// <summary>
  /// Back to full size, and last sibling so it draws over neighbouring portraits.
  /// </summary>
  public void HighlightActiveUnitPortrait()
  {
    transform.DOScale(Vector3.one, 0.15f);
    transform.GetComponent<RectTransform>().SetAsLastSibling();
  }

  /// <summary>
  /// Shrinks to 90% in x and y and paints the frame background black, which also undoes a target
  /// colour.
  /// </summary>
  public void UnHighlightPortrait()
  {
    transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.15f);
    var color = transform.Find("Content/FrameBackground").GetComponent<Image>().color = Color.black;
  }

  /// <summary>
  /// Blue background for a positive skill, red otherwise; with scaleUp it also tweens to 90% scale
  /// and moves to last sibling so it draws in front.
  /// </summary>
  public void HighlightTargetedUnitPortrait(bool isSkillPositive, bool scaleUp, bool mostRightPos)
  {
    Color color;

    if (isSkillPositive) color = Color.blue;
    else color = Color.red;

    transform.Find("Content/FrameBackground").GetComponent<Image>().color = color;

    if (scaleUp)
    {
      transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.15f);
      var rectTransform = transform.GetComponent<RectTransform>();
      var index = rectTransform.GetSiblingIndex();
      rectTransform.SetAsLastSibling();
    }
  }

  /// <summary>
  /// The movedToLeft flag keeps repeated calls from adding up: x of 100 goes to 90 once, and
  /// ResetActiveUnitPortraitPosition brings it back to 100; both also set z to 0.35.
  /// </summary>
  public void MoveToLeftActiveUnitPortraitPosition()
  {
    if (!movedToLeft)
    {
      transform.localPosition = new Vector3(transform.localPosition.x - 10f, transform.localPosition.y, 0.35f);
      movedToLeft = true;
    }
  }

  public void ResetActiveUnitPortraitPosition()
  {
    if (movedToLeft)
    {
      transform.localPosition = new Vector3(transform.localPosition.x + 10f, transform.localPosition.y, 0.35f);
      movedToLeft = false;
    }
  }

  /// <summary>
  /// The asset must hold exactly one config for the type: with none, config is null and the first
  /// read from it fails; with duplicates, SingleOrDefault throws.
  /// </summary>
  public void SetInitiativeType(PortraitInitiativeType type, Unit thisUnit = null)
  {
    initiativeType = type;
    var config = initiativeButtonAsset.GetPortraitInitiativeConfig(type);

    transform.Find("Content/BackgroundColor").GetComponent<Image>().color = config.backgroundColor;
    // The legend frame is used only when a unit is passed and has LEGEND; a null unit gets the
    // companion frame.
    transform.Find("Content/Frame").GetComponent<Image>().sprite = thisUnit != null && thisUnit.states.IsOn("LEGEND") ? config.legendFrame : config.companionFrame;
    transform.Find("Banner").GetComponent<Image>().sprite = config.banner;

    healthBar.SetColors(config.lifeColor, config.buffColor, config.debuffColor);

    // The turn marker shows only its banner and cannot be pressed, held or selected;
    // GetComponentInParent finds the input components on the marker or its parents. The other
    // branch only hides the marker and restores interactable, leaving Content, Banner and those
    // components as they are.
    if (type == PortraitInitiativeType.TurnMaker)
    {
      transform.Find("Content").gameObject.SetActive(false);
      transform.Find("Banner").gameObject.SetActive(false);
      transform.Find("BannerTurnMarker").gameObject.SetActive(true);
      transform.Find("BannerTurnMarker").GetComponentInParent<PressAndHold>().enabled = false;
      transform.Find("BannerTurnMarker").GetComponentInParent<EventTrigger>().enabled = false;
      GetComponent<Selectable>().interactable = false;
    }
    else
    {
      transform.Find("BannerTurnMarker").gameObject.SetActive(false);
      GetComponent<Selectable>().interactable = true;
    }
  }

  /// <summary>
  /// Shows frame 0 of the named animation, only once a skeleton asset is loaded.
  /// </summary>
  public void OverrideExoSkeletonPortrait(string animation)
  {
    if (portraitData.asset != null)
    {
      portraitData.SetAnimFrame(animation, 0);
    }
  }

  /// <summary>
  /// Passing a null asset clears the portrait image. Stats are truncated by the int casts (12.7
  /// health shows as 12), the previews are zero, and the armor bar is visible only when armor_max
  /// is above zero.
  /// </summary>
  public void SetExoSkeletonPortrait(ExoSkeletonDataAsset exoSkeletonDataAsset, Unit unit)
  {
    if (exoSkeletonDataAsset != null)
    {
      portraitData.UpdateAsset(exoSkeletonDataAsset);
      if (portraitData.HasAnimation("Portrait") || portraitData.HasAnimation("StandStatic"))
      {
        portraitData.SetAnimFrame("Portrait", "StandStatic", 0);
      }
    }
    else
    {
      portraitData.UpdateAsset(null);
    }

    if (unit.states.IsOn("NO_LIFEBAR"))
    {
      healthBar.gameObject.SetActive(false);
      armorBar.gameObject.SetActive(false);
    }
    else
    {
      var health_max = (int)unit.stats.GetStatValue("health_max");
      var health = (int)unit.stats.GetStatValue("health");
      var preview = 0;
      healthBar.Refresh(health, health_max, preview);

      var armor_max = (int)unit.stats.GetStatValue("armor_max");
      var armor = (int)unit.stats.GetStatValue("armor");
      var armorPreview = 0;
      armorBar.Refresh(armor, armor_max, armorPreview);

      armorBar.gameObject.SetActive(armor_max > 0);
    }

    this.modifierVersion = -1;
    // Map modifiers are filled here only for heroes; Update refreshes them for any unit once the
    // forced version mismatch triggers.
    if (unit.isHero)
    {
      mapModifiers.UpdateModifiers(unit);
    }

    // Replaces any window assigned in the inspector with the first UnitDetailWindow found in the
    // scene.
    unitDetail = FindObjectOfType<UnitDetailWindow>();
  }

  /// <summary>
  /// Caches the Image of the Selectable's target graphic as the focus frame; without a Selectable
  /// or target graphic it stays null and the frame logic in Update and StartHeartbeat is skipped.
  /// </summary>
  public override void Start()
  {
    base.Start();

    Selectable selectable = GetComponent<Selectable>();
    if (selectable != null && selectable.targetGraphic != null)
    {
      frameSelected = selectable.targetGraphic.GetComponent<Image>();
    }
  }

  private void Update()
  {
    var newActive = AppleTVFocusModeUtils.useFocusModeNavigation || forceFocusMode;

    // Acts only when focus mode flips, so the pulse is not restarted every frame; it pulses only
    // if this object is the EventSystem's current selection.
    if (frameSelected != null && newActive != frameSelected.enabled)
    {
      frameSelected.enabled = newActive;
      if (frameSelected.enabled)
      {
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
          StartHeartbeat();
        }
        else
        {
          StopHeartbeat();
        }
      }
      else
      {
        StopHeartbeat();
      }
    }

    if (!unit.GetUnit().states.IsOn("NO_LIFEBAR"))
    {
      var hp_max = (int)unit.GetUnit().stats.GetStatValue("health_max");
      var hp = (int)unit.GetUnit().stats.GetStatValue("health");
      var previewhp = 0;
      healthBar.Refresh(hp, hp_max, previewhp);

      var armor_max = (int)unit.GetUnit().stats.GetStatValue("armor_max");
      var armor = (int)unit.GetUnit().stats.GetStatValue("armor");
      var previewarmor = 0;
      armorBar.Refresh(armor, armor_max, previewarmor);
      // Update can only show the armor bar, once armor_max turns positive; it never hides it
      // again.
      if (armorBar.gameObject.activeSelf == false && armor_max > 0)
      {
        armorBar.gameObject.SetActive(true);
      }
    }
    if (unit.GetUnit().ModifiersVersion != this.modifierVersion)
    {
      // Modifiers without an icon are dropped, and the rest are sorted by ascending IconPriority,
      // with ties keeping their list order.
      encounterModifiers.UpdateModifiers(unit.GetUnit().modifiers.Where(instance => instance.Icon != null).OrderBy(instance => instance.IconPriority).ToList());
      encounterModifiers.RefreshModiferIconsSpacing();

      this.modifierVersion = unit.GetUnit().ModifiersVersion;

      mapModifiers.UpdateModifiers(unit.GetUnit());
    }
  }

  public override void OnPointerEnter(BaseEventData eventData)
  {
    base.OnPointerEnter(eventData);
    // The detail opens on hover only when the tooltip manager is set to open on mouse over.
    if (MonoSingleton<TooltipManager>.Instance.IsOpenOnMouseOver())
    {
      ShowUnitDetail();
    }
  }

  protected override void OnPointerEnterSelect()
  {
    StartHeartbeat();
  }

  protected override void OnPointerExitDeselect()
  {
    StopHeartbeat();
  }
}
