/*
 * Builds the string keys used to look up translated text for units, map buffs, stats,
 * achievements, items, languages, difficulties, skills, modifiers and arena modes, mostly by
 * wrapping an id in a fixed prefix and suffix. The tooltip methods also query
 * LocalizationManager.instance for three things: a description looked up with a skill pointer or
 * modifier as argument, optional extra description parts, and a name. When the name has no
 * translation, it falls back to its raw key with foundData false. The parameter methods pack
 * values into a one-element object array.
 */
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.View.Map.Screens.Store;
using System;
using System.Collections.Generic;
using System.Text;

namespace Elrizo.Localization
{

  public class LocalizationHelper
  {
    public static string UnitNameKey(string key)
    {
      // The key keeps a trailing underscore after NAME, so key ORC gives UNIT_ORC_NAME_, and
      // translation tables must use that exact form.
      return "UNIT_" + key + "_NAME_";
    }

    public static string UnitLoreKey(string key)
    {
      return "UNIT_" + key + "_LORE";
    }

    public static string UnitQuotesKey(string key)
    {
      return "UNIT_" + key + "_QUOTES";
    }

    public static string LoadingScreenTipsKey()
    {
      return "LOADING_SCREEN_TIPS";
    }

    public static string MapModifierKey(string modifierDefinitionId)
    {
      return "MAPBUFF_" + modifierDefinitionId + "_NAME";
    }

    public static string MapModifierCategoryKey(string category)
    {
      return "MAPBUFF_CATEGORY_" + category + "_NAME";
    }

    public static string MapDarknessTitleKey(int darknessLevel)
    {
      // The darkness level goes in as its decimal number, so level 3 gives MAP_DARKNESS_TITLE_3.
      return "MAP_DARKNESS_TITLE_" + darknessLevel;
    }
    public static string MapDarknessDescriptionKey(int darknessLevel)
    {
      return "MAP_DARKNESS_DESCRIPTION_" + darknessLevel;
    }

    public static string MapStatModificationKey(string attribute, int amount)
    {
      // Zero counts as UP: attribute HP with amount 0 or 5 gives
      // MAP_RESULTS_GENERIC_STAT_MOD_HP_UP, and amount -3 gives
      // MAP_RESULTS_GENERIC_STAT_MOD_HP_DOWN.
      return string.Format("MAP_RESULTS_GENERIC_STAT_MOD_{0}_{1}", attribute, Math.Sign(amount) >= 0 ? "UP" : "DOWN");
    }

    public static string StatDescriptionKey(string stat) {
      return string.Format("STAT_{0}_DESCRIPTION", stat);
    }

    public static string StatTitleKey(string stat) {
      return string.Format("STAT_{0}_TITLE", stat);
    }

    public static string StatStoreTitleKey(string stat) {
      return "STAT_STORE_" + stat + "_TITLE";
    }

    public static string StatStoreItemKey(string stat, AttributeActionType actionAvailable) {
      // Only Repair, Upgrade and MaxedOut set a suffix. Any other action leaves postFix null,
      // which concatenates as empty, giving STAT_STORE_HP_TEXT_.
      string postFix = null;
      switch (actionAvailable) {
        case AttributeActionType.Repair:
          postFix = "REPAIRABLE";
          break;
        case AttributeActionType.Upgrade:
          postFix = "UPGRADEABLE";
          break;
        case AttributeActionType.MaxedOut:
          postFix = "MAXED";
          break;
      }
      return "STAT_STORE_" + stat + "_TEXT_" + postFix;
    }

    public static string XPDescriptionKey()
    {
      return "XP_DESCRIPTION";
    }

    public static string XPTitleKey()
    {
      return "XP_TITLE";
    }

    public static string LootDescriptionKey()
    {
      return "LOOT_DESCRIPTION";
    }

    public static string LootTitleKey()
    {
      return "LOOT_TITLE";
    }

    public static string AdventureBriefTitle(string adventureId)
    {
      return string.Format("ADVENTURE_BRIEF_{0}_TITLE", adventureId);
    }

    public static string AdventureBriefDescription(string adventureId)
    {
      return string.Format("ADVENTURE_BRIEF_{0}_DESCRIPTION", adventureId);
    }

    public static string AchievementTitle(string id) {
      return "ACHIEVEMENT_" + id + "_NAME";
    }

    public static string AchievementDescription(AchievementDefinition definition) {
      return "ACHIEVEMENT_" + definition.id + "_DESC";
    }

    /// <summary>
    /// Collects every number in one dictionary: calcTotal holds definition.Total, calcTotal0,
    /// calcTotal1 and so on hold each entry of totals, and parametersDict adds its own names. A
    /// name repeated across these, such as calcTotal0 in parametersDict, makes Add throw
    /// ArgumentException. The dictionary is returned as the array's only element.
    /// </summary>
    public static object[] AchievementDescriptionParams(AchievementDefinition definition) {
      Dictionary<string, int> theParams = new Dictionary<string, int>() {
            { "calcTotal", definition.Total }
        };
      for (int i = 0; i < definition.totals.Length; i++) {
        int total = definition.totals[i];
        theParams.Add(string.Format("calcTotal{0}", i), total);
      }
      foreach (var extraParam in definition.parametersDict)
      {
        theParams.Add(extraParam.Key, extraParam.Value);
      }

      return new object[] { theParams };
    }

    public static string ItemNameKey(ItemDefinition itemDefinition) {
      return string.Format("ITEM_{0}_NAME", itemDefinition.id);
    }

    public static string ItemDescKey(ItemDefinition itemDefinition) {
      return string.Format("ITEM_{0}_DESCRIPTION", itemDefinition.id);
    }

    public static object[] ItemDescParams(ItemDefinition itemDefinition) {
      // The parameters object is the array's only element rather than being spread into it.
      return new object[] { itemDefinition.parameters };
    }

    public static string LanguageName(LocalizationManager.LanguageCode lang) {
      return string.Format("LANGUAGE_{0}_NAME", lang);
    }
    public static string DifficultyTitle(AdventureDifficulty adventureDifficulty)
    {
      // ToUpperInvariant makes the key independent of the device culture, so a mixed-case enum
      // name maps to the same all-caps key everywhere.
      return "DIFFICULTY_" + adventureDifficulty.ToString().ToUpperInvariant()  + "_TITLE";
    }

    public static string DifficultyDescription(AdventureDifficulty adventureDifficulty)
    {
      return "DIFFICULTY_" + adventureDifficulty.ToString().ToUpperInvariant() + "_DESCRIPTION";
    }

    /// <summary>
    /// As filled by SkillTooltipInfo, foundData is true only when the name had a translation,
    /// whatever the description lookup returned.
    /// </summary>
    public class SkillTooltipInfoData {
      public string name;
      public string description;
      public bool foundData;
    }
    
    public class SkillModifierTooltipInfoData {
      public string name;
      public string description;
      public bool foundData;
    }
    
    public class ArenaDiversifierTooltipInfoData {
      public string name;
      public string description;
      public bool foundData;
    }
    
    public static string SkillTooltipName(string id)
    {
      return "SKILL_" + id + "_NAME";
    }
    /// <summary>
    /// Optional suffixes tried on the description key in this order; each one found adds another
    /// paragraph.
    /// </summary>
    static readonly string[] DESC_PARTS = new string[] {"_EPIC", "_DATA", "_EXTRA"};
    
    /// <summary>
    /// Builds a skill tooltip from the ability's LocalizationId. The main description comes from
    /// LocalizeString with the pointer, then each DESC_PARTS variant is tried through
    /// TryLocalizeString, where null means absent and the part is skipped. For example, id FIREBALL
    /// with only SKILL_FIREBALL_DESCRIPTION_EXTRA present gives the main text, a blank line, then
    /// the extra text. The name falls back to its key SKILL_FIREBALL_NAME.
    /// </summary>
    public static SkillTooltipInfoData SkillTooltipInfo(SkillActivityPointer skillPointer) {

      StringBuilder sb = new StringBuilder();
      string localizationId = "SKILL_" + skillPointer.abilityInstance.Ability.LocalizationId + "_DESCRIPTION";
      sb.Append(LocalizationManager.instance.LocalizeString(localizationId, skillPointer));


      foreach (var descPartId in DESC_PARTS) {
        var partDescription = LocalizationManager.instance.TryLocalizeString(localizationId + descPartId, skillPointer);
        if (partDescription != null) {

          sb.Append("\n\n");
          // With the debug flag on, the suffix is shown as a heading before each part's text.
          if ( LocalizationManager.DEBUG_SKILL_TOOLTIP_SHOW_PARTS) {
            sb.AppendLine(descPartId);
            sb.Append("\n\n");
          }
          sb.Append(partDescription);
        }
      }

      string nameLocalizationId = SkillTooltipName(skillPointer.abilityInstance.Ability.LocalizationId);
      var tryLocalizeString = LocalizationManager.instance.TryLocalizeString(nameLocalizationId);
      bool hasFoundData = tryLocalizeString != null;
      if (!hasFoundData) {
        tryLocalizeString = nameLocalizationId;
      }

      var result = new SkillTooltipInfoData() {
        name = tryLocalizeString,
        description = sb.ToString(),
        foundData = hasFoundData
      };
      return result;
    }


    /// <summary>
    /// Modifier tooltips use the COMBAT_MODIFIER_{id}_TITLE and _DESCRIPTION keys. Only the title
    /// is checked for a translation, falling back to its key, and the description has no extra
    /// parts.
    /// </summary>
    public static SkillModifierTooltipInfoData SkillModifierTooltipInfo(ModifierInstance modifierInstance) {

      var id = modifierInstance.Modifier.LocalizationId;
      string titleLocalizationId = "COMBAT_MODIFIER_" + id + "_TITLE";
      var tryLocalizeTitleString = LocalizationManager.instance.TryLocalizeString(titleLocalizationId);
      bool hasFoundData = tryLocalizeTitleString != null;
      if (!hasFoundData) {
        tryLocalizeTitleString = titleLocalizationId;
      }


      var description =
        LocalizationManager.instance.LocalizeString("COMBAT_MODIFIER_" + id + "_DESCRIPTION", modifierInstance);

      var result = new SkillModifierTooltipInfoData() {
        name = tryLocalizeTitleString,
        description = description,
        foundData = hasFoundData
      };
      return result;
    }
    
    /// <summary>
    /// Same assembly as SkillTooltipInfo, but keyed by the diversifier id under ARENA_DIVERSIFIER_.
    /// The skill pointer is passed only to the description lookups, not to the name.
    /// </summary>
    public static ArenaDiversifierTooltipInfoData ArenaDiversifierTooltip(ArenaDiversifier arenaDiversifier, SkillActivityPointer skillPointer)
    {
      var id = arenaDiversifier.id;
      StringBuilder sb = new StringBuilder();
      
      
      string localizationId = "ARENA_DIVERSIFIER_" + id + "_DESCRIPTION";
      sb.Append(LocalizationManager.instance.LocalizeString(localizationId, skillPointer));
      
      foreach (var descPartId in DESC_PARTS) {
        var partDescription = LocalizationManager.instance.TryLocalizeString(localizationId + descPartId, skillPointer);
        if (partDescription != null) {

          sb.Append("\n\n");
          if (LocalizationManager.DEBUG_SKILL_TOOLTIP_SHOW_PARTS) {
            sb.AppendLine(descPartId);
            sb.Append("\n\n");
          }
          sb.Append(partDescription);
        }
      }

      string nameLocalizationId = "ARENA_DIVERSIFIER_" + id + "_NAME";
      var tryLocalizeString = LocalizationManager.instance.TryLocalizeString(nameLocalizationId);
      bool hasFoundData = tryLocalizeString != null;
      if (!hasFoundData) {
        tryLocalizeString = nameLocalizationId;
      }

      var result = new ArenaDiversifierTooltipInfoData() {
        name = tryLocalizeString,
        description = sb.ToString(),
        foundData = hasFoundData
      };
      return result;
    }

    public static string QPATitle(bool isDaily)
    {
      return "UI_ARENA_" + ArenaTypeTag(isDaily) + "_TITLE";
    }

    public static string QPADescription(bool isDaily)
    { 
      return "UI_ARENA_" + ArenaTypeTag(isDaily) + "_DESCRIPTION";
    }

    /// <summary>
    /// false maps to QPA and true to DAILY, so QPATitle(true) gives UI_ARENA_DAILY_TITLE and
    /// QPADescription(false) gives UI_ARENA_QPA_DESCRIPTION.
    /// </summary>
    public static string ArenaTypeTag(bool isDaily)
    {
      return !isDaily ? "QPA" : "DAILY";
    }
  }
}
