/*
 * Drives one skill slot on the hero management screen. It sets the icon colouring, cost badge,
 * star row, lock animation and a tooltip built once, and passes clicks to whichever owner set
 * clickAction. Init must run before Unlock, because Unlock uses the cached Animator without a null
 * check. SetLocked works without it.
 */
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIHeroManageSkill : MonoBehaviour {

	[SerializeField]
	private Image flashImage;
	public Image icon;

	public Image frame;

	public Image locked;

	public Image cost;

	public TooltipContentAndVisibilityController tooltip;

	public SkillButtonAsset skillButtonAsset;

	public GameObject[] stars;

	public Material grayscaleMaterial;

	public Action<UIHeroManageSkill> clickAction;

	private Animator animator;

	public GameObject content;

	public Button button;

	private DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> flashTween;

	public void Init() {
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Costs 1 and 2 pick Yellow and Blue. Every other value, including 0 and negatives, falls back
	/// to Free. The badge is hidden whenever the chosen config has no sprite.
	/// </summary>
	public void SetupCost(int cost) {
		ConfirmButtonCostType confirmButtonCostType = ConfirmButtonCostType.Free;
		if (cost == 1) {
			confirmButtonCostType = ConfirmButtonCostType.Yellow;
		} else if (cost == 2) {
			confirmButtonCostType = ConfirmButtonCostType.Blue;
		}

		SkillButtonCostConfig buttonConfig = this.skillButtonAsset.GetButtonConfig(confirmButtonCostType);
		this.cost.sprite = buttonConfig.costImage;
		if (this.cost.sprite == null) {
			this.cost.enabled = false;
			return;
		} else {
			this.cost.enabled = true;
		}
	}

	/// <summary>
	/// The tooltip is created only once. The parent layout is rebuilt at once so the new child is
	/// placed in this frame.
	/// </summary>
	public void CreateAndSetupTooltip() {
		if (tooltip == null) {
			TooltipContentAndVisibilityController tooltip = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(transform, null);
			this.tooltip = tooltip;
			RectTransform rectTransform = transform.parent.GetComponent<RectTransform>();
			LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
		}
	}

	public void RemoveTooltip() {
		if (tooltip != null) {
			tooltip.enabled = false;
			UnityEngine.Object.Destroy(tooltip);
			// Clearing the field lets a later CreateAndSetupTooltip build a new tooltip instead of
			// holding the destroyed one.
			tooltip = null;
		}
	}

	/// <summary>
	/// All stars are hidden first, and -1 leaves them all hidden. A value from 1 to stars.Length
	/// lights only the star at that position, e.g. 3 shows stars[2].
	/// </summary>
	public void SetStars(int starsCount) {
		stars.ForEach((GameObject o) => o.gameObject.SetActive(false));
		if (starsCount == -1) {
			return;
		}

		stars[starsCount - 1].gameObject.SetActive(true);
	}

	public void SetGrayscale(bool b) {
		if (b) {
			icon.material = grayscaleMaterial;
			frame.material = grayscaleMaterial;
			if (locked != null) {
				locked.material = grayscaleMaterial;
			}
		} else {
			icon.material = null;
			frame.material = null;
			if (locked != null) {
				locked.material = null;
			}
		}
	}

	public void SetLocked(bool locked) {
		animator?.Play(locked ? "Locked" : "Unlocked");
	}

	public void Unlock() {
		animator.SetTrigger("Unlock");
		DarkTonic.MasterAudio.MasterAudio.PlaySound("krl_sfx_mapGeneric_skillUnlock_v2");
	}

	public void OnClick() {
		clickAction?.Invoke(this);
	}

	public void SetLockedImage(bool isLocked) {
		if (locked != null) {
			locked.gameObject.SetActive(isLocked);
		}
	}

	/// <summary>
	/// A new tween fades the flash image to white in 0.2 s and back, through two yoyo loops. A call
	/// while it is still playing restarts it instead of starting a second tween.
	/// </summary>
	public void Flash() {
		if (flashTween == null || !flashTween.IsPlaying()) {
			flashTween = flashImage.DOColor(Color.white, .2f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
			return;
		}

		flashTween.Restart();
	}

	public void SetActiveSkillIcon(bool isActive) {
		content.SetActive(isActive);
		button.interactable = isActive;
	}
}
