/*
 * Adds a level-up flash to HealthBar. CheckLevelUp starts an endless punch tween on the flash
 * image once the star count reaches the requirement. CancelFlash stops it and restores the flash's
 * position and pivot.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class XPBar : HealthBar
{
	[HideInInspector]
	public int currLevel = 1;

	public TextMeshProUGUI xpLevelText;

	public Image flash;
	public Image flashBackground;

	private Tweener flashFade;

	public void CheckLevelUp(float currStarsNum, float starsNeeded)
	{
		if (currStarsNum >= starsNeeded)
		{
			// Prevents a second tween while one is still active.
			if (flashFade == null || !flashFade.IsActive())
			{
				// jump up the change the position of the flash highlight bar
				flash.rectTransform.DOKill(true);
				flash.enabled = true;
				flashBackground.enabled = true;

				// SetLoops(-1) repeats forever until DOKill stops it.
				flashFade = flash.rectTransform.DOPunchPosition(new Vector3(0, 9, 0), .6f, 0).SetLoops(-1);
			}

		}
	}

	public void CancelFlash()
	{
		if (flashFade != null && DOTween.IsTweening(flash.rectTransform, true))
		{
			flash.rectTransform.DOKill(true);
			flash.enabled = false;
			flashBackground.enabled = false;
			flash.rectTransform.anchoredPosition = Vector2.zero;
			flash.rectTransform.pivot = new Vector2(-0.24f, -0.3f);
		}

	}
}
