/*
 * Shows a hero trait slot with an icon, frame, mask, lock image, cost badge, optional debug text
 * and a star row, plus a tooltip created the first time one is requested. SetAsEmpty hides or
 * shows all of these parts together and skips any that are not assigned.
 */
using Elrizo.Legends.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHeroManageTrait : MonoBehaviour {

	public Image icon;

	public Image locked;

	public Image cost;

	public Image frame;

	public Image mask;

	public TooltipContentAndVisibilityController tooltip;

	public SkillButtonAsset skillButtonAsset;

	public TextMeshProUGUI debugText;

	public GameObject[] stars;

	void Start() {

	}

	public void SetupCost(int cost) {
		// The integer is cast straight to the enum, so the badge follows the enum's numeric values
		// rather than the 1 and 2 mapping in UIHeroManageSkill.SetupCost. A config without a
		// sprite hides the badge.
		var costType = (ConfirmButtonCostType)cost;
		SkillButtonCostConfig buttonConfig = this.skillButtonAsset.GetButtonConfig(costType);
		if (buttonConfig.costImage != null) {
			this.cost.enabled = true;
			this.cost.sprite = buttonConfig.costImage;
		} else {
			this.cost.enabled = false;
		}
	}

	public void CreateAndSetupTooltip() {
		if (tooltip == null) {
			TooltipContentAndVisibilityController tooltip = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(transform, null);
			this.tooltip = tooltip;

			RectTransform rectTransform = transform.parent.GetComponent<RectTransform>();
			LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
		}
	}

	public void SetStars(int starsCount) {
		// Takes a value from 1 to stars.Length and lights only the star at that position. Unlike
		// the skill slot, no value leaves all stars hidden.
		stars.ForEach((o) => o.gameObject.SetActive(false));

		stars[starsCount - 1].gameObject.SetActive(true);
	}

	public void SetAsEmpty(bool isEmpty) {
		if (frame != null) {
			frame.gameObject.SetActive(!isEmpty);
		}

		if (mask != null) {
			mask.gameObject.SetActive(!isEmpty);
		}

		if (icon != null) {
			icon.gameObject.SetActive(!isEmpty);
		}

		if (locked != null) {
			locked.gameObject.SetActive(!isEmpty);
		}

		if (cost != null) {
			cost.gameObject.SetActive(!isEmpty);
		}

		if (debugText != null) {
			debugText.gameObject.SetActive(!isEmpty);
		}
	}
}
