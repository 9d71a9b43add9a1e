/*
 * Builds a row of skill slots by cloning a hidden template. Each clone gets the skill's icon, AP
 * cost and a tooltip with the name, description and localized cooldown text. Clear removes every
 * clone but keeps the template.
 */
using Elrizo.Localization;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaSkillBar :MonoBehaviour {        
        public UIHeroManageSkill skillPrefab;
        public Transform container;
        
        /// <summary>
        /// Hides the template so that only the clones made by AddSkill are visible.
        /// </summary>
        private void Awake() {
            this.skillPrefab.gameObject.SetActive(false);
        }

        /// <summary>
        /// A null pointer still adds an active slot at the template's scale, but with no icon, cost
        /// or tooltip.
        /// </summary>
        public void AddSkill(SkillActivityPointer skillPointer) {
            var slot = Instantiate(this.skillPrefab, container);
            slot.gameObject.SetActive(true);
            slot.transform.localScale = this.skillPrefab.transform.localScale;
            if (skillPointer != null) {
                slot.name = skillPointer.AbilityId;
                var sprite = DataHelper.LoadSkillIcon(skillPointer.abilityInstance.Icon);
                slot.icon.sprite = sprite;
                slot.SetupCost(skillPointer.APCost);

                LocalizationHelper.SkillTooltipInfoData skillInfo = LocalizationHelper.SkillTooltipInfo(skillPointer);
                string name = skillInfo.name;
                string description = skillInfo.description;
                slot.CreateAndSetupTooltip();


                Tuple<Sprite, string> cooldown = new Tuple<Sprite, string>(null, LocalizationManager.instance.LocalizeString("skill_COOLDOWN", skillPointer));
                slot.tooltip.SetupTooltipContent(name, description, null, cooldown);

                
                
                slot.SetActiveSkillIcon(true);
            }
        }
        public void Clear() {
            // Children are copied to a list before any is destroyed, and the template is skipped
            // in case it sits inside the container.
            foreach (Transform child in this.container.GetChildren().ToList()) {
                if (child.gameObject != this.skillPrefab.gameObject)
                    Destroy(child.gameObject);
            }
        }
    }
}
