/*
 * Shows a hero's XP progress as a bar split into equal segments, one per level, with a row of
 * skill icons under it that are greyed out past the hero's level. Show reads XP and level data
 * from the player's hero roster, scales two bar images and rebuilds the icons from a hidden
 * template. LateUpdate closes the panel when a mouse press lands outside it.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.HeroRoom {

public class UIHeroRoomBigXPBar : MonoBehaviour {
    public RectTransform root;
    public Image xpBar;
    public Image xpBarFull;
    public Transform skillContainerPrefab;
    /// <summary>
    /// Icon clones made by the last Show, destroyed at the start of the next one.
    /// </summary>
    private List<GameObject> skillContainers = new List<GameObject>();

    public Camera camera;

    /// <summary>
    /// The panel and the icon template both start hidden; only the clones made in Show are made
    /// visible.
    /// </summary>
    private void Awake() {
        root.gameObject.SetActive(false);
        skillContainerPrefab.gameObject.SetActive(false);
    }

    public void Show(string heroId, List<SkillActivityPointer> skillPointers) {
        root.gameObject.SetActive(true);
        skillContainers.ForEach(o => Destroy(o));

        int xp = MetagameManager.instance.Player.HeroRosterManager.GetXP(heroId);
        int level = MetagameManager.instance.Player.HeroRosterManager.GetHeroLevel(heroId);
        int maxLevel = MetagameManager.instance.Player.HeroRosterManager.GetHeroMaxLevel(heroId);

        // Each level owns an equal share of the bar's width. Example: maxLevel 5 and level 2 give
        // segments of 0.2 and a completed part of 0.4.
        float maxWidth = 1 / (float)maxLevel;
        float filled = maxWidth * level;

        float remainingToFill = 0;
        // At max level there is no next bracket, so only completed levels fill the bar. Otherwise
        // progress inside the current bracket fills part of the next segment: with min 100, width
        // 200 and 200 XP the extra is 0.2 × 100 / 200 = 0.1, so the bar reaches 0.5.
        if (level < maxLevel) {
            var bracket = HeroRosterManager.XP_BRACKETS[level];
            remainingToFill = maxWidth * (xp - bracket.min) / bracket.width;
        }

        float filledToFull = filled + remainingToFill;

        // The front bar includes the partial level and the full bar shows only completed levels;
        // both take scale X in the range 0 to 1 as their fill.
        xpBar.rectTransform.localScale = xpBar.rectTransform.localScale.WithX(filledToFull);
        xpBarFull.rectTransform.localScale = xpBarFull.rectTransform.localScale.WithX(filled);

        for (int i = 0; i < skillPointers.Count; i++) {
            SkillActivityPointer activePointer = skillPointers[i];

            Transform newIcon = Instantiate(skillContainerPrefab, skillContainerPrefab.parent);
            newIcon.gameObject.SetActive(true);
            skillContainers.Add(newIcon.gameObject);

            UIHeroManageSkill script = newIcon.GetComponentInChildren<UIHeroManageSkill>();

            // Get Icon
            if (activePointer != null) {
                var skillActivity = activePointer.abilityInstance;

                Sprite icon = DataHelper.LoadSkillIcon(skillActivity.Icon);

                script.icon.sprite = icon;

                var skillTooltipInfo = Localization.LocalizationHelper.SkillTooltipInfo(activePointer);

                string tooltipTitle = skillTooltipInfo.name;
                string tooltipBody = skillTooltipInfo.description;

                script.CreateAndSetupTooltip();
                script.tooltip.SetupTooltipContent(tooltipTitle, tooltipBody);
            }

            // Slot i is active only when i < level, so level 2 lights slots 0 and 1. A null
            // pointer still gets a slot, just with no icon or tooltip.
            script.SetGrayscale(i > level - 1);
        }
    }

    private void LateUpdate() {
        var input = UnityEngine.EventSystems.EventSystem.current.currentInputModule.input;

        // A press outside root closes the panel; with no camera assigned, clicks never close it.
        if (input.GetMouseButtonDown(0)) {
            if (root.gameObject.activeInHierarchy && camera != null) {
                if (!RectTransformUtility.RectangleContainsScreenPoint(root, input.mousePosition, camera)) {
                    Hide();
                }
            }
        }
    }

    private void Hide() {
        root.gameObject.SetActive(false);
    }
}

}
