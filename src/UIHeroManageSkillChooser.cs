/*
 * Shows a modal picker of skills. Show builds one clickable slot for each unlocked config, placed
 * at the config's position, and Hide clears the tooltips, the pulse sound and the dark backdrop.
 * The skills list holds the slots in the same order as the unlocked entries of data.
 * DataIndexForSlot relies on that order to map a clicked slot back to its config. SkillClicked
 * keeps selectedSkill as the slot that is waiting for a confirming second click.
 */
using DG.Tweening;
using Elrizo.Legends.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using static AppleTVFocusModeUtils;

public class UIHeroManageSkillChooser : MonoBehaviour, ICancelHandler {

	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private Transform skillContainer;

	[SerializeField]
	private UIHeroManageSkill skillPrefab;

	[SerializeField]
	private Camera camera;

	private List<UIHeroManageSkillVariant.SkillConfig> data;

	public Action<UIHeroManageSkillVariant.SkillConfig> skillSelectedAction;

	public Action closedAction;

	private UIHeroManageSkill selectedSkill;

	public CanvasGroup darkBackgroundCanvasGroup;

	private void Awake() {
		content.gameObject.SetActive(false);
		skillPrefab.gameObject.SetActive(false);
		darkBackgroundCanvasGroup.alpha = 0;
	}
	public bool IsWindowOpen() {
		return content.gameObject.activeSelf;
	}
	private List<UIHeroManageSkill> skills = new List<UIHeroManageSkill>();

	public void Show(List<UIHeroManageSkillVariant.SkillConfig> data) {
		// Hide resets the container to scale 0.75 at the origin, so each opening animates it up to
		// 0.8 over 0.23 s.
		skillContainer.DOScale(new Vector3(0.8f, 0.8f), 0.23f);
		skillContainer.DOLocalMove(new Vector3(0, 0), 0.23f);

		DarkTonic.MasterAudio.MasterAudio.PlaySound("krl_sfx_mapGeneric_skillPulsePH");

		darkBackgroundCanvasGroup.DOFade(1, 0.3f);

		this.data = data;

		content.gameObject.SetActive(true);
		// Slots from an earlier Show are destroyed before new ones are built, so opening the
		// picker again does not pile them up.
		skills.ForEach((skill) => Destroy(skill.gameObject));
		skills.Clear();
		foreach (UIHeroManageSkillVariant.SkillConfig d in data) {
			if (!d.locked) {
				UIHeroManageSkill s = Instantiate(skillPrefab, skillContainer);
				s.gameObject.SetActive(true);
				s.transform.position = d.position;
				skills.Add(s);

				s.icon.sprite = DataHelper.LoadSkillIcon(d.skillPointer.Icon);
				s.SetGrayscale(d.locked);

				var skillInfo = Elrizo.Localization.LocalizationHelper.SkillTooltipInfo(d.skillPointer);
				string skillName = skillInfo.name;
				string skillDescription = skillInfo.description;
				s.CreateAndSetupTooltip();

				Tuple<Sprite, string> fluff = new Tuple<Sprite, string>(null, Elrizo.Localization.LocalizationManager.instance.LocalizeString("skill_COOLDOWN", d.skillPointer));
				s.tooltip.SetupTooltipContent(skillName, skillDescription, null, fluff, null);
				s.SetupCost(d.skillPointer.APCost);
				// -1 hides every star on the slot.
				s.SetStars(-1);
				SetAsConfirm(s, false);
				s.clickAction = SkillClicked;
			}
		}
	}

	/// <summary>
	/// The first click on a slot moves the confirm mark to it. A second click on the same slot
	/// removes its tooltip and reports the config shown in that slot.
	/// </summary>
	private void SkillClicked(UIHeroManageSkill skillSlot) {
		bool convertIndexToCoopCharacterIndexAppTV = false;
		if (selectedSkill == skillSlot || convertIndexToCoopCharacterIndexAppTV) {
			skillSlot.GetComponentInChildren<TooltipContentAndVisibilityController>().tooltipContent.GetComponent<TooltipHandler>().HideTooltip();
			skillSlot.RemoveTooltip();
			// The slot index is mapped to its data index, skipping locked entries that have no slot.
			var index = DataIndexForSlot(skillSlot);
			var options = data[index];
            skillSelectedAction?.Invoke(options);
			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("krl_sfx_mapGeneric_skillPulsePH");

		} else {
			SetAsConfirm(selectedSkill, false);
			var index = DataIndexForSlot(skillSlot);
			if (!data[index].locked) {
				selectedSkill = skillSlot;
				SetAsConfirm(selectedSkill, true);
			} else {
				selectedSkill = null;
			}
		}
	}

	/// <summary>
	/// Counts through unlocked entries only. With data [A unlocked, B locked, C unlocked] the slots
	/// are [A, C]. Slot C has index 1: it drops to 0 at A, B is skipped, and 2 is returned. A slot
	/// not in the list gives IndexOf -1, which never reaches 0, so -1 is returned.
	/// </summary>
	private int DataIndexForSlot(UIHeroManageSkill skillSlot) {
		int slotIndex = skills.IndexOf(skillSlot);
		for (int i = 0; i < data.Count; i++) {
			if (data[i].locked) {
				continue;
			}
			if (slotIndex == 0) {
				return i;
			}
			slotIndex--;
		}
		return -1;
	}

	private void SetAsConfirm(UIHeroManageSkill skillSlot, bool enabled) {
		// This also returns for a selected slot that a later Show destroyed, since Unity's
		// equality treats destroyed objects as null.
		if (skillSlot == null) {
			return;
		}

		skillSlot.transform.FindDeepChild("ConfirmMark").gameObject.SetActive(enabled);

		// Under focus-mode navigation the marked slot also becomes the event system's selection
		// and the stored first selection.
		if (AppleTVFocusModeUtils.useFocusModeNavigation) {
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(skillSlot.gameObject);
			firstSelected = skillSlot.gameObject;
		}
	}

	public void Hide() {

		// Running tweens are completed first, so a late scale or move tween cannot overwrite the
		// reset values below.
		skillContainer.DOKill(true);
		skillContainer.localScale = new Vector3(0.75f, 0.75f, 1);
		skillContainer.localPosition = Vector3.zero;

		skills.ForEach((skill) => {

			skill.GetComponentInChildren<TooltipContentAndVisibilityController>().tooltipContent.GetComponent<TooltipHandler>().HideTooltip();
		});

		DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("krl_sfx_mapGeneric_skillPulsePH");

		darkBackgroundCanvasGroup.alpha = 0;

		content.gameObject.SetActive(false);

		closedAction?.Invoke();
	}

	/// <summary>
	/// Cancel input sent by the event system closes the chooser the same way Hide does.
	/// </summary>
	public void OnCancel(BaseEventData eventData) {
		Hide();
	}

	public GameObject firstSelected;
	public GameObject FirstSelected { get => firstSelected; set => firstSelected = value; }
}
