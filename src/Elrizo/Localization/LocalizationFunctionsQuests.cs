/*
 * Builds quest text markers tagged D, R, N or UNDEFINED. For any call with a non-zero id, the key
 * prefix is read from the quest in the map manager's last quest status.
 */
using Elrizo.Legends.Model.Metagame;
using System;
using UnityEngine;

namespace Elrizo.Localization {
  public class LocalizationFunctionsQuests : LocalizationFunctionsBase {
    protected override string GetContextId() {
      var map = MetagameManager.instance.MapManager;
      var quest = map.LastQuestStatus.quest;

      // A blank or whitespace override falls back to quest.id, so quest id Q_Intro with no
      // override gives q_intro.
      return (string.IsNullOrWhiteSpace(quest.localizationIdOverride)?quest.id:quest.localizationIdOverride).ToLower();
    }

    //DIALOGS
    public string __D(int id, string referenceString) {
      return LocalizeGeneric(id, referenceString, "D");
    }

    //REWARD
    public string __R(int id, string referenceString) {
      return LocalizeGeneric(id, referenceString, "R");
    }

    //NOTIFICATIONS
    public string __N(int id, string referenceString) {
      return LocalizeGeneric(id, referenceString, "N");
    }

    //UNDEFINED
    public string __UNDEFINED(int id, string referenceString) {
      return LocalizeGeneric(id, referenceString, "UNDEFINED");
    }

  }
}
