/*
 * Fills the hero-management right panel with a hero's skills, passive traits and lore text. Init
 * clones scene templates into four skill slots and three trait slots. Skills then work in one of
 * two ways: fixed icon slots when no variant prefab is assigned, or four skill-variant pickers
 * when one is. SetupHeroData locks every slot and then unlocks those the hero's full skill list
 * fills. In variant mode the slots without a learned skill offer candidate skills from the unit's
 * skill progression. PrepareToChooseSkill and GetSkillConfigs act on those pickers and need Init
 * to have run in variant mode.
 */
using DG.Tweening;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Metagame.Screens;
using Elrizo.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIHeroManageRightPanel : MonoBehaviour
{
    public List<UIHeroManageSkill> skills;
    public List<UIHeroManageTrait> traits;

    [SerializeField] private UIHeroManageSkillVariant skillVariantPrefab;

    /// <summary>
    /// Stays null unless a variant prefab is assigned, so the picker methods below only work in
    /// that mode.
    /// </summary>
    private List<UIHeroManageSkillVariant> skillVariants;
    /// <summary>
    /// Full skill list from the definition hero, the default skill first; reused and cleared on
    /// each setup.
    /// </summary>
    private List<string> heroSkills = new List<string>();

    void Start()
    {
        Init();
    }

    /// <summary>
    /// The trait count of three marks setup as done, so the call from Start after an explicit Init,
    /// or a second Init, does nothing. Trait slot 0 is the template and is cloned twice.
    /// </summary>
    public void Init()
    {
        if (this.traits.Count == 3) return;
        for (int i = 0; i < 2; i++)
        {
            var traitTemplate = this.traits[0];
            var traitNew = GameObject.Instantiate(traitTemplate, traitTemplate.transform.parent);
            this.traits.Add(traitNew);
        }

        if (this.skillVariantPrefab == null)
        {
            // Legacy mode clones skill slot 0 three times and gives the clones one to three stars;
            // slot 0 shows none.
            for (int i = 0; i < 3; i++)
            {
                var skillTemplate = this.skills[0];
                var skillNew = GameObject.Instantiate(skillTemplate, skillTemplate.transform.parent);
                this.skills.Add(skillNew);
            }

            this.skills[1].SetStars(1);
            this.skills[2].SetStars(2);
            this.skills[3].SetStars(3);
        }
        else
        {
            // In variant mode the template skill slot is hidden and four pickers are created
            // beside the prefab; the first two get -1 and the last two their own index 2 and 3.
            this.skills[0].gameObject.SetActive(false);

            skillVariants = new List<UIHeroManageSkillVariant>();

            for (int i = 0; i < 4; i++)
            {
                var skillNew = Instantiate(skillVariantPrefab, skillVariantPrefab.transform.parent);
                skillNew.gameObject.SetActive(true);
                skillNew.Init(i < 2 ? -1 : i);
                skillVariants.Add(skillNew);
            }
           
        }
    }

    public void SetupHeroData(
        Hero hero,
        MapHeroBarPortraitComponent portraitComponent,
        bool disableLockedSkill = false)
    {
        // A unit without a skill progression gets a fresh hero from its definition id. Its level
        // is raised to max so UpdateSkills lists every skill, then set back to 1, and its dummy
        // unit is rebuilt for tooltip data.
        var heroDefinition = hero.unitDefinition.skillProgression != null ? hero :
            MetagameManager.instance.HeroManager.CreateHero(hero.unitDefinition.id);

        if (heroDefinition != hero)
        {
            var maxLevel = hero.GetMaxLevel(hero.unitDefinition).stats["level"];
            heroDefinition.stats.OverrideStatValue("level", maxLevel);
            heroDefinition.UpdateSkills();
            heroDefinition.stats.OverrideStatValue("level", 1);
            heroDefinition.RegenerateFakeUnit();

        }

        var level = Mathf.RoundToInt(hero.unitDefinition.stats["level"]);
        this.heroSkills.Clear();
        this.heroSkills.Add(heroDefinition.unitDefinition.defaultSkill);
        this.heroSkills.AddRange(heroDefinition.heroDefinition.skills);

        // Skills the shown hero actually has; the other entries of heroSkills are drawn grayed out
        // as not yet learned.
        var activeSkills = new List<string>();
        activeSkills.Add(hero.unitDefinition.defaultSkill);
        activeSkills.AddRange(hero.heroDefinition.skills);

        this.LockAllSkills();
        this.LockAllTraits();

        // Ids with no ability definition become null and are dropped. Non-passive abilities fill
        // skill slots. Passive ones with an icon become traits, capped at the trait slot count.
        var skillAbilities = heroSkills.Select(s => AbilitiesDefinitions.instance.abilities.GetValueOrDefault(s)).ToArray();
        var usableSkills = skillAbilities.Where(ability => ability != null && !ability.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE)).ToList();
        var traitSkills = skillAbilities.Where(ability => ability != null && ability.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE) && ability.Icon != null).Take(this.traits.Count).ToList();

        int skillIndex = 0;

        if (this.skillVariantPrefab == null)
        {
            // Extra usable skills beyond the slot count are not shown.
            usableSkills = usableSkills.Take(skills.Count).ToList();
            foreach (var skill in usableSkills)
            {
                Sprite skillIcon = DataHelper.LoadSkillIcon(skill.Icon);
                this.AddSkill(skillIndex, skillIcon, false);

                var poiner = heroDefinition.dummyUnit.skills[skill.abilityId];
                var skillTooltipData = LocalizationHelper.SkillTooltipInfo(poiner);
                var skillName = skillTooltipData.name;
                var skillDescription = skillTooltipData.description;

                skills[skillIndex].SetupCost(poiner.APCost);
                skills[skillIndex].CreateAndSetupTooltip();
                // The cooldown line is localized with the skill pointer as its argument and passed
                // to the tooltip as extra data without a sprite.
                var cooldownData = new Tuple<Sprite, string>(null, LocalizationManager.instance.LocalizeString("skill_COOLDOWN", poiner));
                skills[skillIndex].tooltip.SetupTooltipContent(skillName, skillDescription, extraData: cooldownData);


                // A learned skill hides its star marker and is shown in full colour; an unlearned
                // one keeps the stars and grayscale from LockAllSkills.
                if (activeSkills.Contains(skill.abilityId))
                {
                    skills[skillIndex].SetStars(-1);
                }

                skills[skillIndex].SetGrayscale(!activeSkills.Contains(skill.abilityId));
                skillIndex++;
            }
        }
        else
        {
            // Maps picker slot to skill-progression tier: slots 0 and 1 both use tier 1, slots 2
            // and 3 use tiers 2 and 3.
            int[] skillsVariantsIdOrder = new[] { 1, 1, 2, 3 };

            for (int i = 0; i < skillVariants.Count; i++)
            {
                var skillVariant = skillVariants[i];


                // Slot i shows the hero's i-th usable skill when it has one. Otherwise it lists
                // every tier candidate, each with the lock state the roster manager reports for
                // this slot and candidate index. With two usable skills, slots 0 and 1 show them
                // and slots 2 and 3 offer the tier 2 and tier 3 choices.
                Ability chosenAbility = usableSkills.Count > i ? usableSkills[i] : null;
                if (chosenAbility != null)
                {
                    var chosenSkillPointer = heroDefinition.dummyUnit.skills[chosenAbility.abilityId];
                    skillVariant.SetSelectedSkill(new UIHeroManageSkillVariant.SkillConfig
                    {
                        skillPointer = chosenSkillPointer
                    });
                }
                else
                {
                    var allVariantSkills = hero.unitDefinition.skillProgression[skillsVariantsIdOrder[i]]
                        .Select((s, variantIndex) =>
                        {
                            var skill = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(s);

                            var pointer = new SkillActivityPointer(
                                skill.abilityId, null, 
                                new AbilityInstance(skill, hero.dummyUnit));

                            var locked = MetagameManager.instance.Player.HeroRosterManager.IsSkillVariantLockedInRun(
                                hero.unitDefinition.uniqueId, i, variantIndex);

                            return new UIHeroManageSkillVariant.SkillConfig
                            {
                                skillPointer = pointer,
                                locked = locked
                            };
                        }).ToList();

                    skillVariant.SetupSkills(allVariantSkills);
                }
               
            }
        }

        int traitIndex = 0;
        foreach (var trait in traitSkills)
        {
            var traitSprite = DataHelper.LoadSkillIcon(trait.Icon);
            this.AddTrait(traitIndex, traitSprite, false);

            var traitPointer = heroDefinition.dummyUnit.skills[trait.abilityId];
            var traitTooltipData = LocalizationHelper.SkillTooltipInfo(traitPointer);
            var traitName = traitTooltipData.name;
            var traitDescription = traitTooltipData.description;

            this.traits[traitIndex].CreateAndSetupTooltip();
            this.traits[traitIndex].tooltip.SetupTooltipContent(traitName, traitDescription);

            this.traits[traitIndex].gameObject.SetActive(true);

            // A trait with no icon sprite shows its localized name in the debug text instead.
            if (traitSprite == null)
                traits[traitIndex].debugText.text = traitName;

            this.traits[traitIndex].SetAsEmpty(false);

            traitIndex++;
        }

        // The lore panel is optional and found by name anywhere below this transform; its first
        // text child gets the unit's lore key.
        var heroLorePanel = TransformDeepChildExtension.FindDeepChild(transform, "HeroLorePanel");
        if (heroLorePanel != null)
        {
            heroLorePanel.GetComponentInChildren<TMPro.TextMeshProUGUI>().SetLocalizableText(LocalizationHelper.UnitLoreKey(hero.unitDefinition.name));
        }
    }

    /// <summary>
    /// Redraws by rerunning the full setup with locked skills left enabled.
    /// </summary>
    public void UpdateHeroData(Hero hero, MapHeroBarPortraitComponent portraitComponent)
    {
        this.SetupHeroData(hero, portraitComponent);
    }

    /// <summary>
    /// An index past the slot count is ignored. Otherwise the lock overlay is faded out over one
    /// second or hidden at once, and any EventTrigger on the slot is re-enabled.
    /// </summary>
    public void AddSkill(int index, Sprite icon, bool animate)
    {
        if (index < skills.Count) {
            var currentIcon = skills[index];
            currentIcon.icon.sprite = icon;
            if (animate) {
                currentIcon.locked.DOFade(0, 1);
            } else {
                currentIcon.locked.enabled = false;
            }
            
            var trigger = currentIcon.GetComponent<EventTrigger>();
            if (trigger != null) {
                trigger.enabled = true;
            }
        }
    }

    public void AddTrait(int index, Sprite icon, bool animate)
    {
        if (index < traits.Count)
        {
            var currentIcon = traits[index];
            currentIcon.icon.sprite = icon;
            if (animate)
            {
                currentIcon.locked.DOFade(0, 1);
            }
            else
            {
                currentIcon.locked.enabled = false;
            }

            var trigger = currentIcon.GetComponent<EventTrigger>();
            if (trigger != null)
            {
                trigger.enabled = true;
            }
        }
    }

    /// <summary>
    /// Does nothing in variant mode, where there are no fixed skill slots to lock. Otherwise it
    /// needs at least four slots, which Init ensures, and puts back the one to three stars on slots
    /// 1 to 3 that a previously shown hero may have cleared.
    /// </summary>
    public void LockAllSkills()
    {
        if (this.skillVariantPrefab != null) return;
        foreach (var skill in skills)
        {
            skill.cost.enabled = false;
            skill.locked.enabled = true;
            skill.SetGrayscale(true);
            skill.SetLockedImage(true);
        }
        this.skills[1].SetStars(1);
        this.skills[2].SetStars(2);
        this.skills[3].SetStars(3);
    }

    public void LockAllTraits()
    {
        foreach (var trait in traits)
        {
            trait.SetAsEmpty(true);
        }
    }

    /// <summary>
    /// Opens picker skillNumber only if it has choices; otherwise neither callback ever fires. Both
    /// handlers clear themselves on first use, so a pick or a close reports once, and a pick does
    /// not also report a cancel.
    /// </summary>
    public void PrepareToChooseSkill(int skillNumber, Action<UIHeroManageSkillVariant.SkillConfig> skillChoice, Action choiceCanceled)
    {
        var variant = this.skillVariants[skillNumber];

        if(variant.HasChoices)
        {
            variant.skillSelectedAction = config =>
            {
                skillChoice?.Invoke(config);
                variant.skillSelectedAction = null;
                variant.closedAction = null;
            };

            variant.closedAction = skillVariant =>
            {
                skillVariant.skillSelectedAction = null;
                skillVariant.closedAction = null;
                choiceCanceled?.Invoke();
            };

            variant.Show(false);
        }
    }

    /// <summary>
    /// skillNumber indexes the four pickers, 0 to 3; valid only in variant mode after Init.
    /// </summary>
    public List<UIHeroManageSkillVariant.SkillConfig> GetSkillConfigs(int skillNumber)
    {
        return this.skillVariants[skillNumber].Configs;
    }
}
