/*
 * Shows a unit's five combat stats as text and gives each stat a localized tooltip. UpdateStats
 * writes the current values read from the unit's stats and then calls SetupUnitStats.
 * SetupUnitStats pairs each stat widget with a title and description looked up through
 * LocalizationHelper keys. The life row is the only one whose visibility depends on the unit.
 */
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnitDetailStatBar : MonoBehaviour
{
	public UIHeroManageStat textLife;
	public UIHeroManageStat textSpeed;
	public UIHeroManageStat textDamage;
	public UIHeroManageStat textArmor;
	public UIHeroManageStat textRangeValue;

	private void Start()
	{
	}

	public void UpdateStats(Unit unit)
	{
		// Units with the NO_LIFEBAR state on get no visible life row, but the value is still
		// written to the hidden text.
		bool value = !unit.states.IsOn("NO_LIFEBAR");
		textLife.gameObject.SetActive(value);
		// Each stat value is written as its raw float text, with no rounding or unit suffix.
		LocalizationComponent.SetFinalText(textLife.text, unit.stats.GetStatValue("health", 0f).ToString(), false);
		LocalizationComponent.SetFinalText(textSpeed.text, unit.stats.GetStatValue("walkSpeed", 0f).ToString(), false);
		LocalizationComponent.SetFinalText(textDamage.text, unit.stats.GetStatValue("attackDamage", 0f).ToString(), false);
		LocalizationComponent.SetFinalText(textArmor.text, unit.stats.GetStatValue("armor", 0f).ToString(), false);
		LocalizationComponent.SetFinalText(textRangeValue.text, unit.stats.GetStatValue("rangedAttackRange", 0f).ToString(), false);
		SetupUnitStats(unit);
	}

	public void SetupUnitStats(Unit unit)
	{
		// Tooltip keys don't all match the stat names read in UpdateStats: armor uses armor_max,
		// damage uses baseDamage and life uses health_max, while speed and range reuse their stat
		// names.
		UIHeroManageStat uIHeroManageStat = textArmor;
		// CreateAndSetupTooltip must run before the tooltip field is used on the following lines,
		// and it runs again on every UpdateStats call.
		uIHeroManageStat.CreateAndSetupTooltip();
		string content = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("armor_max"));
		string title = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("armor_max"));
		uIHeroManageStat.tooltip.SetupTooltipContent(title, content, null, null, null);
		UIHeroManageStat uIHeroManageStat2 = textDamage;
		uIHeroManageStat2.CreateAndSetupTooltip();
		content = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("baseDamage"));
		title = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("baseDamage"));
		uIHeroManageStat2.tooltip.SetupTooltipContent(title, content, null, null, null);
		UIHeroManageStat uIHeroManageStat3 = textLife;
		uIHeroManageStat3.CreateAndSetupTooltip();
		content = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("health_max"));
		title = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("health_max"));
		uIHeroManageStat3.tooltip.SetupTooltipContent(title, content, null, null, null);
		UIHeroManageStat uIHeroManageStat4 = textSpeed;
		uIHeroManageStat4.CreateAndSetupTooltip();
		content = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("walkSpeed"));
		title = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("walkSpeed"));
		uIHeroManageStat4.tooltip.SetupTooltipContent(title, content, null, null, null);
		UIHeroManageStat uIHeroManageStat5 = textRangeValue;
		uIHeroManageStat5.CreateAndSetupTooltip();
		content = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey("rangedAttackRange"));
		title = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey("rangedAttackRange"));
		uIHeroManageStat5.tooltip.SetupTooltipContent(title, content, null, null, null);
	}
}
