/*
 * Shows one hero's portrait, legend or companion styling, level badge and, when enabled, the
 * skills the hero owns for each level gained. SetHero can play a staggered scale-in. It picks the
 * variant from the "Legend" cinematic tag and the badge sprite from the rounded level stat. It
 * then adds one skill to the skill bar per level above 1 where an owned skill is found.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View.Metagame.Screens.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaHeroItem : MonoBehaviour
    {
        public Image portraitImage;
        public UIArenaSkillBar skillBar;

        public VariantGOActivator HeroKindVariantGOActivator;
        public List<Sprite> lvlSprites; // 0 index is lvl1
        public Image lvlImage;

        public void SetHero(Hero hero, int position = 0, bool withAnim = false)
        {
            if (withAnim)
            {
                var newScale = transform.localScale;
                transform.localScale = transform.localScale * 0.85f;
                // Same pop-in as the other arena items: from 85% scale back to full over 0.15 s,
                // delayed 0.07 s per position.
                transform.DOScale(newScale, 0.15f).SetDelay(0.07f * position).SetEase(Ease.OutBack);
            }

            bool isLegend = hero.unitDefinition.cinematicTags.Contains("Legend");
            HeroKindVariantGOActivator.SetVariant(isLegend ? "Legend" : "Companion");
            
            portraitImage.sprite = DataHelper.LoadMiniPortrait(hero.UniqueId);
            
            var lvl = Mathf.RoundToInt(hero.unitDefinition.stats["level"]);
            // Level 1 maps to index 0, so the level must lie between 1 and the number of sprites.
            // For example, a level stat of 3.0 rounds to 3 and uses lvlSprites[2].
            lvlImage.sprite = lvlSprites[lvl - 1];
            // The sprite is assigned even when the badge is hidden, so the level lookup still runs
            // either way.
            lvlImage.enabled = UIArena.SHOW_LVL_BADGE;
            
            if (UIArena.SHOW_SKILLS)
            {
                // For i from 1 up to lvl-1, the loop reads skillProgression entries 2 through lvl.
                // At level 4 that is entries 2, 3 and 4, and a level 1 hero adds no skills.
                for (int i = 1; i < lvl; i++)
                {
                    // Only the skill this hero actually owns is picked from the choices at that
                    // level; if none matches, the id is null and, like an id with no ability, the
                    // level is skipped.
                    var skillBtnId = hero.unitDefinition.skillProgression[i + 1]
                        .FirstOrDefault(skill => hero.heroDefinition.skills.Contains(skill));

                    Ability skillAbility = skillBtnId == null ? null : AbilitiesDefinitions.instance.abilities.GetValueOrDefault(skillBtnId);
                    if (skillAbility == null)
                        continue;
                    // The hero's own placeholder unit owns the ability instance that the skill bar
                    // displays.
                    var abilityInstance = new AbilityInstance(skillAbility, hero.dummyUnit);
                    var skillActivityPointer =
                        new SkillActivityPointer(skillAbility.abilityId, null, abilityInstance);
                    skillBar.AddSkill(skillActivityPointer);
                }
            }
        }
    }
}
