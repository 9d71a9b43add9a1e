/*
 * Manages one hero skill position that can offer up to three variants. Init must run first: it
 * creates the variants list by cloning mainIcon three times into variantHolder. SetupSkills fills
 * those clones from configs and shows the choice icon. Clicking the choice icon toggles the
 * variant panel, and clicking a variant reports its config through skillSelectedAction.
 * SetSelectedSkill then shows that config on mainIcon and hides the variants, and LateUpdate
 * closes an open panel on any click outside the background.
 */
using Elrizo.Legends.Model.Game.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIHeroManageSkillVariant : MonoBehaviour {

	public UIHeroManageSkill mainIcon;

	public UIHeroManageSkill choiceIcon;

	public Transform variantHolder;

	public Transform variantCenter;

	public RectTransform background;

	public Vector2 backgroundGrowth;

	public Vector2 variantOffset;

	public Camera camera;

	private Vector2 baseBackgroundSize;

	public struct SkillConfig {

		public SkillActivityPointer skillPointer;

		public bool locked;

		public Vector3 position;
	}

	private List<UIHeroManageSkill> variants;

	private List<UIHeroManageSkillVariant.SkillConfig> configs;

	public Action<UIHeroManageSkillVariant.SkillConfig> skillSelectedAction;

	public Action<UIHeroManageSkillVariant> closedAction;

	/// <summary>
	/// False after SetSelectedSkill, which hides every variant, until SetupSkills runs again.
	/// </summary>
	public bool HasChoices => variants.Any(skill => skill.gameObject.activeSelf);

	public void Init(int stars) {
		variants = new List<UIHeroManageSkill>();
		for (int i = 0; i < 3; i++) {
			// Clones are made while mainIcon is still active, so they start active. Each sits one
			// variantOffset further along, e.g. offset (0,-90) gives y of 0, -90 and -180.
			var variant = Instantiate(mainIcon, variantHolder);
			variant.GetComponent<RectTransform>().anchoredPosition = variantOffset * i;
			variants.Add(variant);
		}

		// Stored once so SetupSkills grows the background from the original size each time instead
		// of adding to the last result.
		baseBackgroundSize = background.sizeDelta;

		choiceIcon.gameObject.SetActive(false);
		mainIcon.gameObject.SetActive(false);

		SetupChoiceIcon(stars);
		Hide(true);
	}

	private void ClickOptions(UIHeroManageSkill button) {
		if (variantCenter.gameObject.activeSelf) {
			Hide(false);
		} else {
			Show(true);
		}
	}

	public void SetSelectedSkill(UIHeroManageSkillVariant.SkillConfig skillConfig) {
		SetupSkill(mainIcon, skillConfig);

		foreach (var icon in variants) {

			SetupSkillDisabled(icon);
		}

		ShowChoiceIcon(false);
		Hide(true);
	}

	public void SetupSkills(List<UIHeroManageSkillVariant.SkillConfig> configs) {
		this.configs = configs;
		var total = variants.Count;
		for (int i = 0; i < total; i++) {
			var variant = variants[i];
			// Configs beyond the three slots get no slot, and slots beyond the configs are hidden.
			if (i < configs.Count) {
				var skillData = configs[i];
				SetupSkill(variant, skillData);

			} else {
				SetupSkillDisabled(variant);
			}
		}

		ShowChoiceIcon(true);

		// For example, base (200,100), growth (0,80) and two configs give (200,260).
		background.sizeDelta = baseBackgroundSize + new Vector2(backgroundGrowth.x * configs.Count, backgroundGrowth.y * configs.Count);
	}

	private void SetupSkill(UIHeroManageSkill skill, UIHeroManageSkillVariant.SkillConfig skillConfig) {
		var icon = DataHelper.LoadSkillIcon(skillConfig.skillPointer.abilityInstance.Ability.Icon);
		skill.icon.sprite = icon;
		var skillInfo = Elrizo.Localization.LocalizationHelper.SkillTooltipInfo(skillConfig.skillPointer);
		string skillName = skillInfo.name;
		string skillDescription = skillInfo.description;
		skill.CreateAndSetupTooltip();

		Tuple<Sprite, string> fluff = new Tuple<Sprite, string>(null, Elrizo.Localization.LocalizationManager.instance.LocalizeString("skill_COOLDOWN", skillConfig.skillPointer));
		skill.tooltip.SetupTooltipContent(skillName, skillDescription, null, fluff, null);
		skill.SetupCost(skillConfig.skillPointer.APCost);
		skill.SetStars(-1);

		skill.clickAction = SkillSelected;
		skill.gameObject.SetActive(true);
	}

	private void SetupSkillDisabled(UIHeroManageSkill skill) {
		skill.gameObject.SetActive(false);
	}

	private void SetupChoiceIcon(int stars) {
		choiceIcon.icon.sprite = null;
		// In UIHeroManageSkill.SetupCost a cost of 1 selects the yellow badge.
		choiceIcon.SetupCost(1);
		choiceIcon.SetStars(stars);
		choiceIcon.clickAction = ClickOptions;
	}

	private void ShowChoiceIcon(bool showChoiceIcon) {
		choiceIcon.gameObject.SetActive(showChoiceIcon);
		mainIcon.gameObject.SetActive(!showChoiceIcon);
	}

	private void LateUpdate() {
		var input = EventSystem.current.currentInputModule.input;
		if (input.GetMouseButtonDown(0)) {
			if (variantCenter.gameObject.activeInHierarchy) {
				// The test runs only while the panel is open. A press inside the background
				// rectangle is left to the slots, and a press outside it closes the panel.
				bool isInside = RectTransformUtility.RectangleContainsScreenPoint(background, input.mousePosition, camera);
				if (!isInside) {
					Hide(false);
				}
			}
		}
	}

	public void Show(bool grayscaleLEGACY) {

		for (int i = 0; i < variants.Count; i++) {
			UIHeroManageSkill skill = variants[i];
			if (skill.gameObject.activeSelf) {
				// Variant i shows configs[i], so the same index gives its lock state. Only active
				// slots are touched, and a slot is active only when SetupSkills gave it a config.
				var locked = configs[i].locked;
				skill.SetGrayscale(locked);
			}
		}

		variantCenter.gameObject.SetActive(true);
	}

	public void Hide(bool instant) {
		variantCenter.gameObject.SetActive(false);
		closedAction?.Invoke(this);
	}

	public void SkillSelected(UIHeroManageSkill button) {
		int num = variants.IndexOf(button);
		// Buttons that are not variant slots, such as the choice icon, are ignored.
		if (num < 0) {
			return;
		}
		SkillConfig config = configs[num];
		skillSelectedAction?.Invoke(config);
	}

	public List<SkillConfig> Configs => configs;
}
