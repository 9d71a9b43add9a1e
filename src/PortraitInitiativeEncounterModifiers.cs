/*
 * Shows up to as many modifier icons as modifierIconItems holds, one per modifier, and hides the
 * unused slots. Start hides every child. UpdateModifiers fills the icons in list order and sets up
 * their tooltips from localized name and description text. RefreshModiferIconsSpacing tightens the
 * layout as more children become active.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.UI;

public class PortraitInitiativeEncounterModifiers : MonoBehaviour
{
    public HorizontalLayoutGroup layoutGroup;
    public List<UnitDetailModifier> modifierIconItems;

    private void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    public void RefreshModiferIconsSpacing(){
        int count = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            // Counts only children active in their own right (activeSelf), whatever the parent's
            // state.
            if (transform.GetChild(i).gameObject.activeSelf == true) {count++;}
        }
        // Five active icons overlap by 10 and four by 6. Three or fewer get no overlap. Any other
        // count, such as 6, leaves the spacing as it was.
        if (count == 5) {
            layoutGroup.spacing = -10;
        }
        else if (count == 4) {
            layoutGroup.spacing = -6;
        }
        else if (count <= 3) {
            layoutGroup.spacing = 0;

        }
       
    }

    public void UpdateModifiers(List<ModifierInstance> modifiers)
    {
        for (int i = 0; i < modifierIconItems.Count; i++)
        {
            var modifierIconItem = modifierIconItems[i];
            // Icon i shows modifier i. With 3 modifiers and 5 icons, icons 3 and 4 are hidden, and
            // modifiers beyond the icon count are not shown.
            if (i < modifiers.Count) {
                var modifier = modifiers[i];
                modifierIconItem.SetModifier(modifier);
                // The icon is activated before its tooltip is created, and the tooltip must exist
                // before SetupTooltipContent is called on it.
                modifierIconItem.gameObject.SetActive(true);
                modifierIconItem.CreateAndSetupTooltip();
                LocalizationHelper.SkillModifierTooltipInfoData info = LocalizationHelper.SkillModifierTooltipInfo(modifier);
                string keyword = info.name;
                string description = info.description;
                
                modifierIconItem.tooltip.SetupTooltipContent(keyword,description);

            }
            else {
                modifierIconItem.gameObject.SetActive(false);
            }
        }
    }
}
