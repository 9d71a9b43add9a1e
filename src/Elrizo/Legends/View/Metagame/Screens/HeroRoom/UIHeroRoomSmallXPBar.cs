/*
 * Draws a hero's progress within its current rank as a scaled bar, along with the rank number and
 * that rank's skill pointer, all read from the player's roster. Awake routes skill icon clicks to
 * clickAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.HeroRoom {
	public class UIHeroRoomSmallXPBar : MonoBehaviour {
		[SerializeField] private Image                 xpBar;
		[SerializeField] private Image                 xpBarFull;
		[SerializeField] private UIHeroManageSkill     skillIcon;
		public                   Action                clickAction;

		[SerializeField] private TextMeshProUGUI rank;


		private void Awake() {
			if (skillIcon != null) {
				skillIcon.clickAction = ClickAction;
			}
		}

		public void Show(string heroId, List<SkillActivityPointer> skillPointers = null) {
			int   xp    = MetagameManager.instance.Player.HeroRosterManager.GetXP(heroId);
			int rank  = MetagameManager.instance.Player.HeroRosterManager.GetHeroLevel(heroId);
			int maxRank = MetagameManager.instance.Player.HeroRosterManager.GetHeroMaxLevel(heroId);
			var full = xpBarFull.rectTransform;
			var bar  = xpBar.rectTransform;

			// At max rank the full bar is shown and the partial bar is empty; otherwise the scale
			// is (xp - min) / width, so min 100, width 200, xp 150 gives 0.25.
			if (rank == maxRank) {
				full.localScale = full.localScale.WithX(1);
				bar.localScale = bar.localScale.WithX(0);
			} else {
				var width = HeroRosterManager.XP_BRACKETS[rank].width;
				var min   = HeroRosterManager.XP_BRACKETS[rank].min;
				var amount = (float) (xp - min) / width;
				bar.localScale = bar.localScale.WithX(amount);
				full.localScale = full.localScale.WithX(0);
			}

			if (skillIcon != null && skillPointers != null) {
				// The pointer is picked by rank, and the last pointer is used past the list's end.
				var current = skillPointers.GetValueOrDefault(rank, skillPointers.Last());
				if (current != null) {
					skillIcon.icon.sprite = DataHelper.LoadSkillIcon(current.Icon);
					skillIcon.SetupCost(current.APCost);
				}
				else {
					skillIcon.icon.sprite = null;
				}
			}

			// this.rank is the text field, hidden by the local rank; rank 0 displays as 1.
			if (this.rank != null) {
				string localizedRank = (rank + 1).ToString();
				this.rank.SetFinalText(localizedRank);
			}
		}

		private void ClickAction(UIHeroManageSkill skillIcon) {
			clickAction?.Invoke();
		}
	}
}
