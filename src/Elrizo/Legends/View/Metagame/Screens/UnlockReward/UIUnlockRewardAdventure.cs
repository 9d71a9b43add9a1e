/*
 * Reuses the hero panel's fields to show an adventure unlock: map-unlock art in both portraits,
 * the adventure's brief title, and an arena-specific or generic caption. The banner and the hero
 * type variant are not touched.
 */
using DarkTonic.MasterAudio;
using Elrizo.Localization;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.UnlockReward
{
  public class UIUnlockRewardAdventure : UIUnlockRewardHero
  {
    public override void Load(string id)
    {
      Sprite portrait = DataHelper.LoadMapUnlock(id);

      // Here name is the inherited text field, not the object's name.
      LocalizationComponent.SetLocalizableText(name, LocalizationHelper.AdventureBriefTitle(id));
      if (id == "arena")
      {
        LocalizationComponent.SetLocalizableText(overText, "UNLOCKED_ARENA");
      }
      else
      {
        LocalizationComponent.SetLocalizableText(overText, "UNLOCKED_ADVENTURE");
      }
      this.portrait.sprite = portrait;
      portraitShiny.sprite = portrait;
    }

    public override void PlayUnlockSound()
    {
      MasterAudio.PlaySound("krl_sfx_mapGeneric_adventureUnlock");
      PlayUnlockVFX();
    }
  }
}
