/*
 * Shows up to two overhead modifier icons, one left and one right, for either a hero or a unit on
 * the map, each with a tooltip holding a localized title and description. The hero or unit field
 * must be set before RefreshModifiers is called. RefreshModifiers resolves the hero, clears both
 * slots through CleanModifiers, then walks the hero manager's modifier categories and fills a slot
 * for each category the hero has a modifier in. Tooltip controllers are created in Start, unless a
 * MapHeroBarPortraitComponent sits on this object or above it.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View.Utils;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map
{
    public class MapHeroBarPortraitModifiers : MonoBehaviour
    {
        public Image background;
        public Image overheadLeft;
        public Button overheadLeftButton;
        public TooltipContentAndVisibilityController tooltipContentLeft;
        public Image overleftRight;
        public Button overheadRightButton;
        public TooltipContentAndVisibilityController tooltipContentRight;
        public HeroModifiersAsset modifierAsset;
        public GameObject overheadLeftHolder;
        public GameObject overheadRightHolder;
        
        public Hero hero;
        public Unit unit;
        void Start()
        {
            // Unity's GetComponentInParent also checks this GameObject itself. When such a
            // component is found, tooltip creation is skipped here, and InitTooltipsContent is
            // left public to be called separately.
            var backgroundObj = GetComponentInParent<MapHeroBarPortraitComponent>();
            if (backgroundObj != null)
            {
                return;
            }
            InitTooltipsContent();
        }

        /// <summary>
        /// Creates a tooltip only for a side whose controller is still null. This means repeated
        /// calls, or controllers assigned in the Inspector, do not produce duplicates.
        /// </summary>
        public void InitTooltipsContent()
        {
            if(tooltipContentLeft == null)
                tooltipContentLeft = TooltipManager.Instance.CreateAndSetupTooltip(overheadLeft.transform);
            if(tooltipContentRight == null)
                tooltipContentRight = TooltipManager.Instance.CreateAndSetupTooltip(overleftRight.transform);
        }
        public void Update()
        {
        }

        public void RefreshModifiers()
       {
           // With neither hero nor unit set, the method returns before clearing anything, so the
           // icons already on screen stay as they are.
           if (hero == null && unit == null)
               return;
           var inRangeHero = hero;
           // A set hero takes priority. With only a unit, the first hero whose unitDefinition id
           // matches the unit's is used. If none matches, nothing is cleared or shown.
           if (unit != null && hero == null)
           {
               inRangeHero = MetagameManager.instance.HeroManager.GetAllHeroes().FirstOrDefault(h => h.unitDefinition.id == unit.unitDefinition.id);
           }

           if (inRangeHero != null)
           {
               var categories = MetagameManager.instance.HeroManager.GetModifierCategories();
               // Both slots are reset before the loop, so a category the hero no longer has drops
               // its icon.
               CleanModifiers();
               for (int i = 0; i < categories.Count; i++)
               {
                   var category = categories[i];
                   var categoryInstance = inRangeHero.GetModifierInCategory(category);
                   if (categoryInstance != null)
                   {
                       var modifierConfig = modifierAsset.GetConfigByKey(categoryInstance.modifier.id);
                       var title = LocalizationManager.instance.LocalizeString(categoryInstance.modifier.Name);
                       // This dictionary, or null, is passed as the argument for the localized
                       // description. When several categories land on the same side, the last one
                       // processed wins that slot's icon and tooltip.
                       var extraData = ExtraModifierData(categoryInstance);
                       var description = LocalizationManager.instance.TryLocalizeString(categoryInstance.modifier.Description, extraData);
                       // The left slot is used only when the config has an overhead icon and
                       // isLeft is set. Every other case goes to the right slot, including a
                       // config with no overhead icon, which enables the right image with a null
                       // sprite.
                       if (modifierConfig.overheadIcon != null && modifierConfig.isLeft)
                       {
                           if(overheadLeftHolder != null)
                               overheadLeftHolder.transform.parent.gameObject.SetActive(true);
                           overheadLeft.enabled = true;
                           overheadLeft.sprite = modifierConfig.overheadIcon;
                           if (overheadLeftButton != null)
                               overheadLeftButton.interactable = true;
                           var description1 = description;
                           var title1 = title;
                           if (tooltipContentLeft != null)
                               tooltipContentLeft.SetupTooltipContent(title: title1, description: description1);

                       }
                       else
                       {
                           if(overheadRightHolder != null)
                               overheadRightHolder.transform.parent.gameObject.SetActive(true);
                           overleftRight.enabled = true;
                           overleftRight.sprite = modifierConfig.overheadIcon;
                           if (overheadRightButton != null)
                               overheadRightButton.interactable = true;
                           var description1 = description;
                           var title1 = title;
                           if (tooltipContentRight != null)
                               tooltipContentRight.SetupTooltipContent(title: title1, description: description1);
                       }
                   }
               }
           }
       }

        /// <summary>
        /// Hides both images and the background, makes both buttons non-interactable, and
        /// deactivates both holders' parent objects. Optional references are null-checked, but
        /// overheadLeft and overleftRight are not.
        /// </summary>
        public void CleanModifiers()
       {
           if (background != null)
           {
               background.enabled = false;
           }
           overheadLeft.enabled = false;
           overleftRight.enabled = false;
           
           if (overheadLeftButton != null)
           {
               overheadLeftButton.interactable = false;
           }
           if (overheadRightButton != null)
           {
               overheadRightButton.interactable = false;
           }
           if(overheadLeftHolder != null)
              overheadLeftHolder.transform.parent.gameObject.SetActive(false);
            if(overheadRightHolder != null)
                overheadRightHolder.transform.parent.gameObject.SetActive(false);
       }
        /// <summary>
        /// Same conversion as the bar item's version: the additive properties and then the
        /// multiplicative ones go into one dictionary, so a shared key keeps the multiplicative
        /// value. Returns null without a combat modifier.
        /// </summary>
        private object ExtraModifierData(MapHeroModifierInstance mapHeroModifierInstance)
       {
           object extraData = null;
           if (mapHeroModifierInstance.combatModifier != null)
           {
               var modifier = mapHeroModifierInstance.combatModifier;
               var propertiesConverted = new Dictionary<string, float>();
               foreach (var property in modifier.propertiesAdditive)
               {
                   propertiesConverted[property.Key] = property.Value.GetFloat();
               }

               foreach (var property in modifier.propertiesMultiplicative)
               {
                   propertiesConverted[property.Key] = property.Value.GetFloat();
               }

               extraData = propertiesConverted;
           }

           return extraData;
       }
    }
}
