/*
 * Shows up to two overhead icons for a unit's map modifiers, a left one and a right one, each with
 * a tooltip holding a localized name and description. SetMapModifiers first hides both icons. It
 * then fills a slot for each modifier that has a mapMapping key, using the modifier asset config
 * to choose the side and sprites. ExtraModifierData supplies the modifier's property values as
 * parameters for the description text.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Utils;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map
{
    /// <summary>
    /// Creates and manages the modifier and the tooltip for it
    /// </summary>
    public class UnitDetailMapModifiers : MonoBehaviour
    {
        public Image overheadLeft;
        /// <summary>
        /// Created on first use by SetMapModifiers and reused on later calls.
        /// </summary>
        public TooltipContentAndVisibilityController tooltipContentLeft;
        public Image overleftRight;
        public TooltipContentAndVisibilityController tooltipContentRight;
        public HeroModifiersAsset modifierAsset;
        public GameObject separator;

        public Hero hero;
        public Unit unit;

        private void Start()
        {
        }

        /// <summary>
        /// When several modifiers resolve to the same side, each overwrites the previous one, so
        /// the last one processed is what stays visible.
        /// </summary>
        public void SetMapModifiers(Unit unit)
        {
            CleanModifiers();
            var modifiers = unit.modifiers.Where(instance => !string.IsNullOrEmpty(instance.Modifier.mapMapping));

            foreach (var mod in modifiers)
            {
                var config = modifierAsset.GetConfigByKey(mod.Modifier.mapMapping);
                // The separator is turned on only here, once at least one mapped modifier exists.
                separator.SetActive(true);

                string modifierName = mod.Modifier.mapMapping;
                // Localization keys come from the mapping: a mapMapping of "X" reads
                // "MAPBUFF_X_NAME" and "MAPBUFF_X_DESCRIPTION".
                string modifierNameText = LocalizationManager.instance.LocalizeString("MAPBUFF_" + modifierName + "_NAME");
                object modifierDescriptionParam = ExtraModifierData(mod);
                string modifierDescriptionText = LocalizationManager.instance.TryLocalizeString("MAPBUFF_" + modifierName + "_DESCRIPTION", modifierDescriptionParam);
                // The left slot needs both an icon and isLeft. Any other config, including an
                // isLeft one without an icon, goes to the right slot.
                if (config.overheadIcon != null && config.isLeft)
                {
                    overheadLeft.gameObject.SetActive(true);

                    overheadLeft.sprite = config.overheadIcon;
                    // Each icon needs a child named "FrameSelected" with an Image; this gives it
                    // the selected-frame sprite.
                    overheadLeft.gameObject.transform.Find("FrameSelected").gameObject.GetComponent<Image>().sprite = config.overheadSelected;
                    if (tooltipContentLeft == null)
                    {
                        tooltipContentLeft = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(overheadLeft.transform);
                    }

                    var t = tooltipContentLeft;
                    if (t != null)
                    {
                        t.SetupTooltipContent(modifierNameText, modifierDescriptionText, null, null);
                    }
                }
                else
                {
                    overleftRight.gameObject.SetActive(true);

                    overleftRight.sprite = config.overheadIcon;
                    overleftRight.gameObject.transform.Find("FrameSelected").gameObject.GetComponent<Image>().sprite = config.overheadSelected;
                    if (tooltipContentRight == null)
                    {
                        tooltipContentRight = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(overleftRight.transform);
                    }

                    var t = tooltipContentRight;
                    if (t != null)
                    {
                        t.SetupTooltipContent(modifierNameText, modifierDescriptionText, null, null);
                    }
                }
            }
        }

        public void CleanModifiers()
        {
            this.overheadLeft.gameObject.SetActive(false);
            this.overleftRight.gameObject.SetActive(false);
        }

        /// <summary>
        /// Flattens additive and then multiplicative properties into one name-to-float map for the
        /// description's format parameters. A key present in both ends up with the multiplicative
        /// value, because it is written second.
        /// </summary>
        private object ExtraModifierData(ModifierInstance modifierInstance)
        {
            var modifierDescriptionParam = new Dictionary<string, float>();

            var modifier = modifierInstance.Modifier;

            foreach (
                KeyValuePair<string, IExpression> property in modifier.propertiesAdditive
            )
            {
                modifierDescriptionParam[property.Key] = property.Value.GetFloat();
            }

            foreach (
                KeyValuePair<string, IExpression> property in modifier.propertiesMultiplicative
            )
            {
                modifierDescriptionParam[property.Key] = property.Value.GetFloat();
            }

            return modifierDescriptionParam;
        }
    }
}
