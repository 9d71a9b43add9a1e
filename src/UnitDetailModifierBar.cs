/*
 * Keeps a pool of ten modifier icons and maps a list of modifier instances onto it. Init must run
 * before UpdateModifiers, because the pool is filled only there. Each update fills icon i from
 * modifier i, creates its tooltip on first use and sets its localized name and description. Icons
 * past the list's end are hidden, and modifiers past the tenth are not shown.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Localization;
using UnityEngine;

/// <summary>
/// Manages the amount of  UnitDetailModifier 
/// </summary>
public class UnitDetailModifierBar : MonoBehaviour
{
    public UnitDetailModifier prefabModifier;
    public Transform container;
    public GameObject separator;

    List<UnitDetailModifier> modifierIconItems = new List<UnitDetailModifier>();

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Inits this instance.
    /// </summary>
    public void Init()
    {
        // Each Init call adds ten more icons to the pool.
        for (int i = 0; i < 10; ++i)
        {
            UnitDetailModifier newModifiertIcon = Instantiate(prefabModifier, container);
            modifierIconItems.Add(newModifiertIcon);
            newModifiertIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the UnitDetailModifier set according to the modifiers list
    /// </summary>
    /// <param name="modifiers"></param>
    public void UpdateModifiers(List<ModifierInstance> modifiers)
    {
        // The separator is switched on when any modifier exists, but nothing here switches it off
        // again.
        if (modifiers.Count > 0)
        {
            separator.SetActive(true);
        }
        for (int index = 0; index < modifierIconItems.Count; index++)
        {
            UnitDetailModifier unitModifier = modifierIconItems[index];
            if (index < modifiers.Count)
            {
                var modifierInstance = modifiers[index];
                unitModifier.SetModifier(modifierInstance);
                unitModifier.gameObject.SetActive(true);

                // The tooltip must exist before SetupTooltipContent below; it is created only on
                // first use.
                unitModifier.CreateAndSetupTooltip();
                LocalizationHelper.SkillModifierTooltipInfoData modifierTooltipInfoData = LocalizationHelper.SkillModifierTooltipInfo(modifierInstance);
                string name = modifierTooltipInfoData.name;
                string description = modifierTooltipInfoData.description;

                unitModifier.tooltip.SetupTooltipContent(name, description);
            }
            else
            {
                unitModifier.gameObject.SetActive(false);
            }
        }
    }
}
