/*
 * Fills the reward panel for one unlocked hero. The portrait, its shiny copy and the banner come
 * from the hero id. When a unit definition is found, it also sets the localized name, the Legend
 * or Companion variant and a matching caption.
 */
using Elrizo.Localization;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Elrizo.Legends.View.Metagame.Screens.Helpers;
using DarkTonic.MasterAudio;

namespace Elrizo.Legends.View.Metagame.Screens.UnlockReward
{
  public class UIUnlockRewardHero : UIUnlockRewardItem
  {
    [SerializeField]
    protected Image portrait;
    [SerializeField]
    protected Image portraitShiny;
    [SerializeField]
    protected Image banner;
    [SerializeField]
    protected TextMeshProUGUI name;
    [SerializeField]
    protected TextMeshProUGUI overText;
    [SerializeField]
    protected VariantGOActivator heroTypeVariant;

    public override void Load(string id)
    {
      Sprite heroPortrait = DataHelper.LoadBigPortrait(id);

      portrait.sprite = heroPortrait;

      portraitShiny.sprite = heroPortrait;

      banner.sprite = DataHelper.LoadHeroBanner(id);

      // Without a name label, the variant and the caption are left unchanged as well.
      if (name != null)
      {
        UnitDefinition unit = UnityDefinitionsParser.instance.DefinitionsByUnique.GetValueOrDefault(id);
        // For an unknown id, nothing is cleared, so the previous entry's name, variant and caption
        // stay on this reused panel.
        if (unit != null)
        {
          string nameText = LocalizationHelper.UnitNameKey(unit.name);
          LocalizationComponent.SetLocalizableText(name, nameText);

          // A unit counts as a legend when its cinematic tags include "Legend", and any other unit
          // counts as a companion.
          var isLegend = unit.cinematicTags.Contains("Legend");

          heroTypeVariant.SetVariant(isLegend ? "Legend" : "Companion");

          string unlockedText = isLegend ? "UNLOCKED_LEGEND" : "UNLOCKED_COMPANION";
          LocalizationComponent.SetLocalizableText(overText, unlockedText);
        }
      }
    }

    public override void PlayUnlockSound()
    {
      MasterAudio.PlaySound("krl_sfx_mapGeneric_heroUnlock");
      PlayUnlockVFX();
    }
  }
}
