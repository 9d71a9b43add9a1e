/*
 * Drives one skill button of a unit in the skills bar. Any UnitStartedActivity greys it and sets
 * showDisabled until a UnitEndedActivity, without checking which unit acts. While its unit is the
 * active initiative unit, LateUpdate picks each frame between the cost-coloured frame and the
 * disabled frame with cooldown text. Selecting an executable skill hands it to
 * SkillsBar.InstSkill; otherwise the button shakes. The info panel is reparented beside the button
 * and raised above it, and in focus mode a pulse on frameSelected is started and stopped like the
 * initiative portraits'.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Events = Elrizo.Legends.Events;

/// <summary>
/// Plain bundle of a unit's skill fields; nothing in this class reads or writes it.
/// </summary>
public class SkillData
{
  public UnitViewComponent unit;
  public SkillActivityPointer skillPointer;
  public int apCost;
  public Sprite IconSprite;
  public Sprite IconSpriteConfirmButton;
  public bool isSelectable;
  public bool isSelected;
  public string skillId;
  public SkillInfo skillInfo;
}

public class PortraitSkill : Portrait
{
  public bool showTooltipTitle = true;
  public bool showHighliting = true;
  public SkillActivityPointer skillPointer;
  public SkillInfo skillInfo;
  public string skillId;
  public bool isDefaultSkill = false;
  public SkillButtonAsset skillButtonAsset;

  /// <summary>
  /// frame and highLight are looked up by child name in Start, so SetSkillCost and SetSkillDisabled
  /// must not run before it.
  /// </summary>
  Image frame, mask, highLight;
  public TextMeshProUGUI cooldown;
  public Image cooldownIcon;
  public Image cost;
  public Material uiGrayscale;
  public Image frameSelected;


  private List<Vector3> positions = new List<Vector3>();
  [SoundGroup] public string submitSound;
  private DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> _heartbeat = null;

  public void OnEnable()
  {
    Events.instance.AddListener<UnitStartedActivity>(UnitStartedSkillHandler);
    Events.instance.AddListener<UnitEndedActivity>(UnitEndedSkillHandler);
  }


  public void OnDisable()
  {
    Events.instance.RemoveListener<UnitStartedActivity>(UnitStartedSkillHandler);
    Events.instance.RemoveListener<UnitEndedActivity>(UnitEndedSkillHandler);
  }


  /// <summary>
  /// Fades to 60% grey over 0.4 s, ignoring time scale. showDisabled then blocks selection, the
  /// info panel and the LateUpdate refresh.
  /// </summary>
  public void UnitStartedSkillHandler(UnitStartedActivity theEvent)
  {
    image.CrossFadeColor(new Color(0.6f, 0.6F, 0.6f, 1f), 0.4f, true, true);
    showDisabled = true;

  }


  void UnitEndedSkillHandler(UnitEndedActivity theEvent)
  {
    image.CrossFadeColor(Color.white, 0.4F, true, false);
    showDisabled = false;

  }


  /// <summary>
  /// AP cost 1 maps to Yellow and 2 to Blue; any other cost, such as 0 or 3, uses the Free config.
  /// The cost image is hidden when the config has no cost sprite.
  /// </summary>
  public void SetSkillCost()
  {
    ConfirmButtonCostType costType = ConfirmButtonCostType.Free;
    if (skillPointer.APCost == 1)
    {
      costType = ConfirmButtonCostType.Yellow;
    }
    else if (skillPointer.APCost == 2)
    {
      costType = ConfirmButtonCostType.Blue;
    }

    SkillButtonCostConfig costConfig = skillButtonAsset.GetButtonConfig(costType);
    frame.sprite = costConfig.frame;
    highLight.sprite = costConfig.highlight;
    this.cost.sprite = costConfig.costImage;

    if (this.cost.sprite == null)
    {
      this.cost.enabled = false;
      return;
    }

    this.cost.enabled = true;
  }

  /// <summary>
  /// Same cost mapping as SetSkillCost, but uses the disabled frame and leaves highLight and the
  /// cost image's enabled state unchanged.
  /// </summary>
  public void SetSkillDisabled()
  {
    ConfirmButtonCostType costType = ConfirmButtonCostType.Free;
    if (skillPointer.APCost == 1)
    {
      costType = ConfirmButtonCostType.Yellow;
    }
    else if (skillPointer.APCost == 2)
    {
      costType = ConfirmButtonCostType.Blue;
    }

    SkillButtonCostConfig costConfig = skillButtonAsset.GetButtonConfig(costType);
    frame.sprite = costConfig.disabled;
    this.cost.sprite = costConfig.costImage;
  }

  public override void Start()
  {
    base.Start();

    // The cooldown icon is hidden only when cooldown text exists.
    if (cooldown != null)
    {
      cooldown.enabled = false;

      if (cooldownIcon != null)
      {
        cooldownIcon.enabled = false;
      }
    }

    frame = transform.Find("Frame").GetComponent<Image>();
    highLight = transform.Find("HighLight").GetComponent<Image>();
  }

  private void LateUpdate()
  {
    var newActive = AppleTVFocusModeUtils.useFocusModeNavigation || forceFocusMode;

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

    // The refresh runs only when the button is not disabled, the HUD is not hidden, a pointer is
    // set and this unit is the active one; otherwise the button keeps its last look.
    if (!showDisabled && !MonoSingleton<PowerBarsVisibility>.Instance.hidingHUD && skillPointer != null && unit.GetUnit() == Elrizo.Legends.Model.Game.Stage.instance.initiative.ActiveUnit)
    {
      if (!skillPointer.CanExecute)
      {
        SetSkillDisabled();
        isSelectable = false;
        // A skill that can't execute shows greyscale plus cooldown text, so cooldown must be
        // assigned. Two turns remaining shows "2" with the icon; zero turns shows empty text, and
        // the icon keeps whatever state it had.
        if (!skillPointer.CanExecute)
        {
          cooldown.enabled = true;
          image.material = uiGrayscale;
          if (skillPointer.TurnsRemainingInCooldown > 0)
          {
            if (cooldownIcon != null)
            {
              cooldownIcon.enabled = true;
            }
            LocalizationComponent.SetFinalText(cooldown, skillPointer.TurnsRemainingInCooldown.ToString());
            return;
          }
          LocalizationComponent.SetFinalText(cooldown, "");
          return;
        }
        cooldown.enabled = false;
        if (cooldownIcon != null)
        {
          cooldownIcon.enabled = false;
        }
        SetSkillCost();
      }
      else
      {
        // An executable skill clears the cooldown display, restores the default material and takes
        // its cost-coloured frame.
        cooldown.enabled = false;
        image.material = null;
        if (cooldownIcon != null)
        {
          cooldownIcon.enabled = false;
        }
        SetSkillCost();
      }
    }
  }

  protected override void OnPressedPrimary()
  {
    base.OnPressedPrimary();
    // Primary press hides the info panel.
    if (skillInfo != null)
    {
      skillInfo.gameObject.SetActive(false);
    }
  }

  protected override void OnReleasedSecondary()
  {
    base.OnReleasedSecondary();
    ShowSkillInfo();
  }


  public void OnDeselect()
  {
    if (skillInfo != null)
      skillInfo.gameObject.SetActive(false);
  }


  public void OnSelected()
  {
    // Shares its guard with ShowSkillInfo: nothing happens while disabled or while the unit
    // controller rejects input.
    if (showDisabled || !Elrizo.Legends.Model.Game.Stage.instance.unitController.CanAcceptInput)
      return;

    if (skillInfo != null & showTooltipTitle)
    {
      skillInfo.transform.SetParent(transform.parent, false);
      // Raises the panel by two thirds of the button height: a 90-unit-high button puts it 60
      // units above.
      skillInfo.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + transform.GetComponent<RectTransform>().rect.height / 1.5f, transform.localPosition.z);
    }

    if (skillPointer != null && skillPointer.CanExecute == false)
    {
      if (rectTransform != null)
      {
        // Killing with completion ends any running scale or shake at its final value, so the
        // return to oriLocalScale and the next shake start from a settled state.
        rectTransform.DOKill(true);

        rectTransform.DOScale(oriLocalScale, 0.1f).OnComplete(() =>
        {
          rectTransform.DOShakeAnchorPos(0.2f, 4f, 20);
        });
      }
      else
      {
        transform.DOKill(true);
        transform.DOScale(oriLocalScale, 0.1f).OnComplete(() =>
        {
          transform.DOShakePosition(0.2f, 4f, 20);
        });
      }
    }
    else
      SkillsBar.InstSkill.SetSelectedSkill(unit, skillPointer.activity, isDefaultSkill);
  }

  public void OnPressAndHold()
  {
    ShowSkillInfo();

    // For the default skill, holding toggles highlighting on the first skillsList entry: it is
    // switched off if already highlighted, otherwise switched on and the skill is selected.
    if (isDefaultSkill && SkillsBar.InstSkill.IsDefaulSkillHighlighted())
    {
      SkillsBar.InstSkill.skillsList[0].GetComponent<PortraitSkill>().showHighliting = false;
    }
    else if (isDefaultSkill)
    {
      SkillsBar.InstSkill.skillsList[0].GetComponent<PortraitSkill>().showHighliting = true;
      SkillsBar.InstSkill.SetSelectedSkill(unit, skillPointer.activity, isDefaultSkill);
    }

    // An executable skill that is not selected yet is selected as well.
    if (!isSelected && skillPointer != null && skillPointer.CanExecute)
      SkillsBar.InstSkill.SetSelectedSkill(unit, skillPointer.activity, isDefaultSkill);
  }

  private void ShowSkillInfo()
  {
    if (showDisabled || !Elrizo.Legends.Model.Game.Stage.instance.unitController.CanAcceptInput)
      return;

    if (skillInfo != null)
    {
      // Reparenting without keeping world position puts the panel in the button's own local space,
      // so the offset below matches the button's coordinates.
      skillInfo.transform.SetParent(transform.parent, false);
      skillInfo.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + transform.GetComponent<RectTransform>().rect.height / 1.5f, transform.localPosition.z);
      skillInfo.ShowAllInfo(skillPointer);
    }
  }

  public void OnUISelect(BaseEventData eventData)
  {
    StartHeartbeat();
    AppleTVFocusModeUtils.PlaySelectedSound(gameObject);
  }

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

  public void OnUIDeselect(BaseEventData eventData)
  {
    StopHeartbeat();
  }

  private void StopHeartbeat()
  {
    if (_heartbeat != null)
    {
      _heartbeat.Kill();
      _heartbeat = null;
    }
    AppleTVFocusModeUtils.HeartbeatDisable(frameSelected);
  }

  public void OnUISubmit()
  {
    // Plays the submit sound and selects the skill, then moves EventSystem selection to the
    // UIFightNavProxy so focus leaves the button.
    MasterAudio.PlaySound(submitSound);

    OnSelected();

    // Hide portrait highlight
    var uiFightNavProxy = FindObjectOfType<UIFightNavProxy>();
    if (uiFightNavProxy != null)
      EventSystem.current.SetSelectedGameObject(uiFightNavProxy.gameObject);
  }

  public override void OnPointerEnter(BaseEventData eventData)
  {
    base.OnPointerEnter(eventData);
    // The info panel opens on hover only when the tooltip manager is set to open on mouse over.
    if (MonoSingleton<TooltipManager>.Instance.IsOpenOnMouseOver())
    {
      ShowSkillInfo();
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
