using System;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a icon, cooldown value and a tooltip, based on the modifier instance
/// </summary>
public class UnitDetailModifier : MonoBehaviour
{
    public Image iconImage;
    public SpriteListAsset icons;
    public TMPro.TextMeshProUGUI cooldownValue;

    public TooltipContentAndVisibilityController tooltip;

    public Image cooldownImage;

    [NonSerialized]
    public string debugModifierName;
    [NonSerialized]
    public GameObject debugUnit;

    /// <summary>
    /// Sets the values of the icon, cooldown and the modifier tooltip
    /// </summary>
    /// <param name="modifierInstance">The related modifier</param>
    public void SetModifier(ModifierInstance modifierInstance)
    {
        string iconString = modifierInstance.Icon;
        // If no sprite matches the prefixed name, the image keeps the sprite it had before.
        Sprite icon = icons.GetSpriteByName("Asst_EncounterModifierIcons_" + iconString);
        if (icon != null)
        {
            iconImage.sprite = icon;
        }
        // The counter and its image show only while DurationCounter > 0. The text is updated even
        // when hidden. cooldownImage must be set whenever cooldownValue is.
        if (cooldownValue != null)
        {
            cooldownValue.gameObject.SetActive(modifierInstance.DurationCounter > 0);
            cooldownImage.gameObject.SetActive(modifierInstance.DurationCounter > 0);
            cooldownValue.SetFinalText(modifierInstance.DurationCounter.ToString());
        }

        // Kept only for inspection. Requires the target to have a unitView.
        debugModifierName = modifierInstance.Modifier.modifierId;
        debugUnit = modifierInstance.target.unitView.gameObject;
    }

    /// <summary>
    /// Call this method only when, and after, the modifier requires the tooltip content present. It will be intantiated and setted up here.
    /// </summary>
    public void CreateAndSetupTooltip()
    {
        // Created at most once per icon; later calls reuse the existing tooltip.
        if (tooltip == null)
        {
            TooltipContentAndVisibilityController tooltipContentAndVisibilityController = TooltipManager.Instance.CreateAndSetupTooltip(transform);
            tooltip = tooltipContentAndVisibilityController;
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>()); //to not flicker the tooltip if the modifier icon centralizes, the layout should be updated one frame before it centralizes.
        }
    }
}
