/*
 * Shows up to two overhead icons for a unit's map modifiers, one on the left and one on the right.
 * UpdateModifiers hides both icons, then sets an image for each modifier that has a mapMapping
 * key, using its config from modifierAsset.
 */
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.View.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Visuals
{
    public class PortraitInitiativeMapModifiers : MonoBehaviour
    {
        public Image overheadLeft;
        public Image overleftRight;

        public HeroModifiersAsset modifierAsset;

        private void Start()
        {
        }

        public void UpdateModifiers(Unit unit)
        {
            CleanModifiers();

            var listMapMod = unit.modifiers.Where(instance => !string.IsNullOrEmpty(instance.Modifier.mapMapping));
            foreach (var instance in listMapMod)
            {
                var config = modifierAsset.GetConfigByKey(instance.Modifier.mapMapping);

                // Goes left only when the config has an icon and isLeft is set; otherwise the
                // right image is shown, even with a null icon. A later modifier on the same side
                // replaces the earlier icon.
                if (config.overheadIcon != null && config.isLeft)
                {
                    overheadLeft.enabled = true;
                    overheadLeft.sprite = config.overheadIcon;
                }
                else
                {
                    overleftRight.enabled = true;
                    overleftRight.sprite = config.overheadIcon;
                }
            }
        }

        public void CleanModifiers()
        {
            // Only disables the images; their sprites stay assigned.
            overheadLeft.enabled = false;
            overleftRight.enabled = false;
        }
    }
}
