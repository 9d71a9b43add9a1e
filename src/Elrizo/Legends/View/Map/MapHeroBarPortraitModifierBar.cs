/*
 * Shows a hero's modifiers as a row of icons, one item per modifier category. The caller sets a
 * hero or a unit, and Update then refreshes every item each frame. Category i goes to
 * modifierItems[i]. If only a unit is set, the hero is found by matching unit definition ids.
 * Start adds a tooltip to each item when useTooltip is on.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Map
{
    public class MapHeroBarPortraitModifierBar : MonoBehaviour
    {
        public MapHeroBarPortraitModifierBarItem modifierPrefab;
        public Transform contentTransform;
        public SpriteListAsset modifierIcons;
        /// <summary>
        /// These map to categories by index. Items beyond the category count are never updated when
        /// a hero is found.
        /// </summary>
        public List<MapHeroBarPortraitModifierBarItem> modifierItems = new List<MapHeroBarPortraitModifierBarItem>();

        public bool useTooltip = true;

        /// <summary>
        /// A set hero takes precedence over the unit when both are set.
        /// </summary>
        Hero hero;
        Unit unit;

        public void SetHero(Hero hero)
        {
            this.hero = hero;
        }

        public void SetUnit(Unit unit)
        {
            this.unit = unit;
        }

        private void Start()
        {

            if (useTooltip)
            {
                foreach (var won in modifierItems)
                {
                    CreateAndSetupTooltip(won.transform);
                }
            }
        }

        /// <summary>
        /// Adds a tooltip through the TooltipManager only when the root has no TooltipContent,
        /// inactive children included, so calling it twice on the same root adds just one.
        /// </summary>
        public void CreateAndSetupTooltip(Transform root)
        {
            // Check that there isnt already a tooltip
            var preSetup = root.GetComponentInChildren<TooltipContent>(true);
            if (preSetup == null)
            {
                MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(root);
            }
        }

        public void Update()
        {
            if (hero == null && unit == null)
            {
                return;
            }

            // Get the linked Hero for a unit.
            Hero heroForUnit = hero;
            // This finds the first owned hero with the same unit definition id. It stays null when
            // none matches, and then every item is emptied.
            if(unit != null && hero == null)
            {
                heroForUnit = MetagameManager.instance.HeroManager.GetAllHeroes().FirstOrDefault(h => h.unitDefinition.id == unit.unitDefinition.id);
            }

            if (heroForUnit != null)
            {
                var categories = MetagameManager.instance.HeroManager.GetModifierCategories();

                // The loop stops at the shorter of the two lists, so extra categories are ignored.
                for (var i = 0; i < categories.Count && i < modifierItems.Count; i++)
                {
                    var category = categories[i];
                    var heroModifierInstance = heroForUnit.GetModifierInCategory(category);
                    if (heroModifierInstance != null)
                    {
                        var modifierIcon = modifierIcons.GetSpriteByName(heroModifierInstance.modifier.icon);
                        // The third argument tells the item whether it is showing a unit rather
                        // than a hero directly.
                        modifierItems[i].SetModifier(heroModifierInstance, modifierIcon, unit != null);
                    }
                    else
                    {
                        modifierItems[i].EmptyModifierHolder(unit != null);
                    }
                }
            }
            else
            {
                for (var i = 0; i < modifierItems.Count; i++)
                {
                    modifierItems[i].EmptyModifierHolder(unit != null);
                }
            }
        }
    }
}
