/*
 * Drives one slot of a hero portrait's modifier bar, with an icon image and an optional
 * remaining-days counter. SetModifier fills the slot and shows the counter only for a positive
 * count. EmptyModifierHolder hides the slot's visuals, and in fight mode it also deactivates the
 * whole item.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Heroes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map
{
   public class MapHeroBarPortraitModifierBarItem : MonoBehaviour
   {
       public Image image;
       public MapHeroModifierInstance modifier;

       public TextMeshProUGUI daysRemaining;
       
       /// <summary>
       /// The counter starts hidden, so a slot that has never been filled shows no number.
       /// </summary>
       void Awake()
       {
           daysRemaining.enabled = false;
       }
       public void SetModifier(MapHeroModifierInstance modifierInstance, Sprite icon, bool inFightMode)
       {
           gameObject.SetActive(true);
           modifier = modifierInstance;
           image.sprite = icon;
           image.enabled = true;
           var days = modifierInstance.modifierData.remaining;
           // The count appears only when remaining is above zero. For example, 3 shows "3", while
           // 0 or a negative value leaves the counter as it already was.
           if(days > 0)
           {
               daysRemaining.SetFinalText(days.ToString());
               daysRemaining.enabled = true;
           }
       }

       public void EmptyModifierHolder(bool inFightMode)
       {
           image.enabled = false;
           daysRemaining.enabled = false;
           // Outside fight mode the item stays active with its image and count hidden. In fight
           // mode the whole GameObject is turned off.
           if (inFightMode)
               gameObject.SetActive(false);
            
       }
       
       /// <summary>
       /// Flattens the combat modifier's additive and multiplicative properties into one
       /// name-to-float dictionary, applying additive first. If a key appears in both, the
       /// multiplicative value overwrites the additive one. Returns null when there is no combat
       /// modifier.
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
