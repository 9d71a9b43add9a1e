/*
 * Shows guild stars and XP progress toward the next star as a filling bar with a localized
 * tooltip. Start snapshots XP and stars and draws the bar. Each Update compares the current values
 * with those snapshots and picks one reaction: a punch when stars drop, the level-up coroutine
 * when stars rise, or a tweened refill and gain particle when only XP changed. While the coroutine
 * runs, a flag makes Update just keep the star snapshot in sync instead of starting more
 * animations.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Darkness
{
	public class StarsBar : MonoBehaviour
	{
		public Image bar;
		public TooltipContentAndVisibilityController tooltip;
		public TextMeshProUGUI text;
		[SerializeField] private GameObject gainXP;
		[SerializeField] private GameObject loseXP;

		private Tween flashTween;
		[SerializeField] private Image flashImage;

		/// <summary>
		/// The last XP and star values reflected on screen; Update reacts only to differences from
		/// these.
		/// </summary>
		private float xpOldValue;
		private int oldLevelValue;

		/// <summary>
		/// True from the first line of ShowWhenGainedExtraOrb until its final punch tween
		/// completes.
		/// </summary>
		private bool whenGainedExtraOrbRunning = false;

		private void FlashBar()
		{
			flashImage.color = flashImage.color.WithA(0);
			// A missing or finished tween is replaced by a new fade of the alpha up and back over
			// five 0.17 s yoyo loops; a running one restarts from its start values.
			if (flashTween == null || flashTween.IsPlaying() == false)
			{
				flashTween = flashImage.DOColor(flashImage.color.WithA(255), 0.17f).SetLoops(5, LoopType.Yoyo);
			}
			else
			{
				flashTween.Restart();
			}
		}
		
		private void Start()
		{
			CreateAndSetupTooltip();
			
			string description = LocalizationManager.instance.LocalizeString(LocalizationHelper.XPDescriptionKey());
            string title = LocalizationManager.instance.LocalizeString(LocalizationHelper.XPTitleKey());
			tooltip.SetupTooltipContent(title, description, null, null, null);
			
			// Update old value
			xpOldValue = MetagameManager.instance.GuildManager.Xp;
			oldLevelValue = MetagameManager.instance.GuildManager.Stars;

			// Set visuals
			int stars = MetagameManager.instance.GuildManager.Stars;
			int p = MetagameManager.instance.GuildManager.Xp;
			int count = MetagameManager.instance.GuildManager.XpPerStar;
			// Example: 30 XP with 100 per star fills the bar to 0.3.
			float percentage = (float) p / (float) count;
			bar.fillAmount = percentage;
			text.SetFinalText(stars.ToString());
		}

		public void Update()
		{
			// Set visuals
			int p = MetagameManager.instance.GuildManager.Xp;
			int count = MetagameManager.instance.GuildManager.XpPerStar;
			int stars = MetagameManager.instance.GuildManager.Stars;


			// First, check if we lost xp
			if (oldLevelValue - stars > 0)
			{
				var rectTransform = GetComponent<RectTransform>();
				rectTransform.DOKill(true);
				rectTransform.DOPunchScale(new Vector3(0.5f, 0.5f, 1), 0.3f, 5, 0.5f);
				
				text.SetFinalText(stars.ToString());
				oldLevelValue = stars;

				return;
			}
			
			// Then check whether we leveled up
			if (oldLevelValue != stars && whenGainedExtraOrbRunning == false)
			{
				StartCoroutine(ShowWhenGainedExtraOrb());
				
				oldLevelValue = stars;
			}
			
			// Then check if we still animating something
			else if (whenGainedExtraOrbRunning)
			{
				oldLevelValue = stars;
			}
			
			// Last, check if we gain some xp only
			else if (xpOldValue != p)
			{
				// Tween duration scales with the target fill: 40 XP of 100 fills to 0.4 over 0.4
				// s, and OnComplete pins the exact value.
				float percent = (float) p / (float) count;
				MasterAudio.PlaySound("krl_sfx_mapGeneric_charging");
				DOTween.To(x => bar.fillAmount = x, bar.fillAmount, percent, 1f * percent).OnComplete(() =>
				{
					bar.fillAmount = percent;
				});
				
				// Display a nice green arrow near the bar
				ShowGainXP();

				// Update last known value
				xpOldValue = p;
			}
		}

		private IEnumerator ShowWhenGainedExtraOrb()
		{
			whenGainedExtraOrbRunning = true;
			
			// Animate filling the bar up to its limit
			bool filling = true;
			MasterAudio.PlaySound("krl_sfx_mapGeneric_charging");
			// Duration is the remaining fraction, so a bar at 0.75 fills in 0.25 s; the completion
			// callback ends the wait loop below.
			DOTween.To(x => bar.fillAmount = x, bar.fillAmount, 1f, 1f * (1 - bar.fillAmount)).OnComplete(() => filling = false);
			
			// Wait for animation
			while (filling)
			{
				// Yielding 0 resumes on the next frame.
				yield return 0;
			}

			// Flash bar
			FlashBar();
			
			// Wait for animation
			while (flashTween.IsPlaying())
			{
				yield return 0;
			}
			
			// Wait something small
			yield return new WaitForSeconds(0.5f);
			
			// Play SFX
			flashImage.color = flashImage.color.WithA(0);
			MasterAudio.PlaySound("krl_sfx_mapGeneric_xpLevelUp_v1");
			
			// Punch transform
			var rectTransform = GetComponent<RectTransform>();
			rectTransform.DOKill(true);
			// The bar empties and the running flag clears only when the punch finishes; any later
			// XP difference then tweens up from this empty bar.
			rectTransform.DOPunchScale(new Vector3(0.5f, 0.5f, 1), 0.3f, 5, 0.5f).OnComplete(() =>
			{
				bar.fillAmount = 0;
				whenGainedExtraOrbRunning = false;
			});
			
			// Set text
			int stars = MetagameManager.instance.GuildManager.Stars;
			text.SetFinalText(stars.ToString());
		}

		public void CreateAndSetupTooltip()
		{
			if (tooltip == null)
			{
				TooltipContentAndVisibilityController tooltip = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(transform);
				this.tooltip = tooltip;

				// Adicionando a própria escala inicial para que ela não seja sobrescrita para 1
				float delta = 1 - transform.localScale.x;
				Vector3 origScale = tooltip.transform.localScale;
				tooltip.transform.localScale = new Vector3(origScale.x + delta, origScale.y + delta, 1);
				
				// Rebuilds the parent layout at once so the new tooltip child is sized this frame.
				LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
			}
		}

		public void ShowGainXP()
		{
			// Spawns the gain prefab over this bar's rect; ShowLoseXP does the same with the loss
			// prefab.
			MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(gainXP, GetComponent<RectTransform>());
		}
		
		public void ShowLoseXP()
		{
			MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(loseXP, GetComponent<RectTransform>());
		}
	}
}
