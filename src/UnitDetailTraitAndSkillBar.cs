/*
 * Fills the skill and trait slots of a unit's detail panel. SetupUnitTraitAndSkills gathers the
 * definition's default skill and skill list, hides every slot and keeps the abilities the unit
 * actually has. It splits them into active skills and passive traits, keeping only abilities that
 * have an icon and are flagged for the detail window. Each group fills its slots from index 0
 * through AddSkill or AddTrait, then gets a tooltip and is switched on, and any slots left over
 * stay hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Localization;
using Elrizo.Legends.Model.Game.Units.Abilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnitDetailTraitAndSkillBar : MonoBehaviour
{
	public List<UIHeroManageSkill> skills;
	public List<UIHeroManageTrait> traits;
	public GameObject separator;
	private List<string> heroSkills = new List<string>();

	private void Start()
	{
	}

	public void SetupUnitTraitAndSkills(Unit unit)
	{
		// heroSkills is rebuilt on each call so that the Contains checks below see only this
		// unit's skill ids.
		heroSkills.Clear();
		heroSkills.Add(unit.unitDefinition.defaultSkill);
		heroSkills.AddRange(unit.unitDefinition.skills);
		LockAllSkills();
		LockAllTraits();
		List<SkillActivityPointer> availableSkills = (from s in heroSkills
			where unit.HasSkill(s)
			select unit.skills[s]).ToList();
		IEnumerable<SkillActivityPointer> enumerable = from abilityPointer in availableSkills
			where !abilityPointer.abilityInstance.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE) && abilityPointer.abilityInstance.Icon != null && abilityPointer.abilityInstance.ShowInDetailWindow
			select abilityPointer;
		IEnumerable<SkillActivityPointer> enumerable2 = (from abilityPointer in availableSkills
			where abilityPointer.abilityInstance.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE) && abilityPointer.abilityInstance.Icon != null && abilityPointer.abilityInstance.ShowInDetailWindow
			select abilityPointer).Take(traits.Count);
		IEnumerable<SkillActivityPointer> enumerable3 = enumerable.Take(skills.Count);
		// The Traits child is hidden when no passive ability qualifies.
		base.transform.Find("Traits").gameObject.SetActive(enumerable2.ToList().Any());
		int num = 0;
		foreach (SkillActivityPointer item in enumerable3)
		{
			Ability ability = item.abilityInstance.Ability;
			Sprite icon = DataHelper.LoadSkillIcon(ability.Icon);
			AddSkill(num, icon);
			LocalizationHelper.SkillTooltipInfoData skillTooltipInfoData = LocalizationHelper.SkillTooltipInfo(item);
			string name = skillTooltipInfoData.name;
			string description = skillTooltipInfoData.description;
			skills[num].SetupCost(item.APCost);
			skills[num].CreateAndSetupTooltip();
			// The cooldown line is localized from the skill_COOLDOWN key with the skill pointer
			// passed along, and it goes in the tooltip body.
			Tuple<Sprite, string> body = new Tuple<Sprite, string>(null, LocalizationManager.instance.LocalizeString("skill_COOLDOWN", item));
			skills[num].tooltip.SetupTooltipContent(name, description, null, body, null);
			// Abilities whose id is in heroSkills get SetStars(-1) and full colour, and any other
			// ability is greyed out.
			if (heroSkills.Contains(ability.abilityId))
			{
				skills[num].SetStars(-1);
			}
			skills[num].SetGrayscale(!heroSkills.Contains(ability.abilityId));
			skills[num].gameObject.SetActive(true);
			num++;
		}
		num = 0;
		foreach (SkillActivityPointer item2 in enumerable2)
		{
			Sprite icon2 = DataHelper.LoadSkillIcon(item2.abilityInstance.Ability.Icon);
			AddTrait(num, icon2, animate: false);
			LocalizationHelper.SkillTooltipInfoData skillTooltipInfoData2 = LocalizationHelper.SkillTooltipInfo(item2);
			string name2 = skillTooltipInfoData2.name;
			string description2 = skillTooltipInfoData2.description;
			UIHeroManageTrait uIHeroManageTrait = traits[num];
			uIHeroManageTrait.CreateAndSetupTooltip();
			uIHeroManageTrait.tooltip.SetupTooltipContent(name2, description2, null, null, null);
			uIHeroManageTrait.gameObject.SetActive(true);
			// A missing icon falls back to showing the trait's name in debugText, when that text
			// exists.
			if (icon2 == null && uIHeroManageTrait.debugText != null)
			{
				uIHeroManageTrait.debugText.text = name2;
			}
			uIHeroManageTrait.SetAsEmpty(false);
			uIHeroManageTrait.gameObject.SetActive(true);
			num++;
		}
	}

	public void LockAllSkills()
	{
		foreach (UIHeroManageSkill skill in skills)
		{
			skill.gameObject.SetActive(false);
		}
	}

	public void LockAllTraits()
	{
		foreach (UIHeroManageTrait trait in traits)
		{
			trait.gameObject.SetActive(false);
		}
	}

	public void AddSkill(int index, Sprite icon)
	{
		// Indexes past the end of the slot list are ignored, so callers need no bounds check.
		if (index < skills.Count)
		{
			UIHeroManageSkill uIHeroManageSkill = skills[index];
			uIHeroManageSkill.icon.sprite = icon;
			if (uIHeroManageSkill.locked != null)
			{
				uIHeroManageSkill.locked.enabled = false;
			}
			EventTrigger component = uIHeroManageSkill.GetComponent<EventTrigger>();
			if (component != null)
			{
				component.enabled = true;
			}
		}
	}

	public void AddTrait(int index, Sprite icon, bool animate)
	{
		if (index < traits.Count)
		{
			UIHeroManageTrait uIHeroManageTrait = traits[index];
			uIHeroManageTrait.icon.sprite = icon;
			if (uIHeroManageTrait.locked != null)
			{
				uIHeroManageTrait.locked.enabled = false;
			}
			EventTrigger component = uIHeroManageTrait.GetComponent<EventTrigger>();
			if (component != null)
			{
				component.enabled = true;
			}
		}
	}
}
