/*
 * Pops up a detail panel for a unit chosen from the initiative bar. ShowUnit fills the stat, trait
 * and skill, map modifier and modifier bars and remembers the unit. Show places the panel and
 * slides it in, and Close hides it and restores its height. Both ShowUnit and Show are skipped
 * while the initiative bar is tweening, and Update closes the panel during such a tween or on a
 * click outside it.
 */
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Localization;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

public class UnitDetailWindow : MonoBehaviour, ICancelHandler, IEventSystemHandler
{
	public UnitDetailModifierBar modifierBar;
	public UnitDetailStatBar statBar;
	public UnitDetailTraitAndSkillBar traitAndSkillBar;
	public Elrizo.Legends.View.Map.UnitDetailMapModifiers mapModifiers;
	public new TMPro.TextMeshProUGUI name;
	public Transform content;
	public Unit unitToShow;
	private Unit unitShowing;
	public RectTransform tooltipContent;
	private float oriPosY;
	public InitiativeBar initiativeBar;
	public GameObject firstSelected;

	public void ShowUnit(Unit unit)
	{
		if (!initiativeBar.tweening)
		{
			LocalizationComponent.SetLocalizableText(name, unit.NameKey, false, null);
			statBar.UpdateStats(unit);
			traitAndSkillBar.SetupUnitTraitAndSkills(unit);
			mapModifiers.separator.SetActive(false);
			mapModifiers.SetMapModifiers(unit);
			modifierBar.Init();
			// Only modifiers with an icon are listed, lowest IconPriority first.
			modifierBar.UpdateModifiers(unit.modifiers.Where((ModifierInstance instance) => instance.Icon != null).OrderBy((ModifierInstance instance) => instance.IconPriority).ToList());
			unitShowing = unit;
		}
	}

	public void Show(float xPos, float yPos)
	{
		if (!initiativeBar.tweening)
		{
			// oriPosY keeps the requested height so that Close can undo the 10-unit drop tweened
			// below.
			oriPosY = yPos;
			base.transform.localPosition = new Vector3(xPos, yPos);
			content.gameObject.SetActive(true);
			base.transform.DOLocalMoveY(oriPosY - 10f, 0.3f).SetEase(Ease.InOutQuint);
		}
	}

	public void Close()
	{
		content.gameObject.SetActive(false);
		base.transform.localPosition = new Vector3(base.transform.localPosition.x, oriPosY);
	}

	public void Start()
	{
	}

	private void Update()
	{
		BaseInput input = EventSystem.current.currentInputModule.input;
		if (content.gameObject.activeSelf && (input.GetMouseButtonDown(0) || input.GetMouseButtonDown(1) || input.GetMouseButtonDown(3)))
		{
			RectTransform backgroundCanvas = tooltipContent;
			Canvas component = GetComponent<Canvas>();
			Camera tooltipCamera = MonoSingleton<TooltipManager>.Instance.tooltipCamera;
			// A click with mouse button 0, 1 or 3 closes the panel only when it lands outside
			// tooltipContent, tested in the tooltip camera's screen space.
			if (!RectTransformUtility.RectangleContainsScreenPoint(backgroundCanvas, input.mousePosition, tooltipCamera))
			{
				Close();
			}
		}
		if (initiativeBar.tweening)
		{
			Close();
		}
	}

	public GameObject FirstSelected
	{
		get
		{
			return firstSelected;
		}
		set
		{
			firstSelected = value;
		}
	}

	public void OnCancel(BaseEventData eventData)
	{
		Close();
		// unitShowing is kept after Close, so cancelling returns focus to the matching portrait in
		// the initiative bar.
		if (unitShowing != null)
		{
			foreach (PortraitInitiative portrait in initiativeBar.portraits)
			{
				if (portrait.unit != null && (object)portrait.unit.GetUnit() == unitShowing)
				{
					portrait.GetComponent<UnityEngine.UI.Selectable>().Select();
					break;
				}
			}
		}
	}
}
