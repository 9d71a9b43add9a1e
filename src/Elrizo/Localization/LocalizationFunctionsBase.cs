using Elrizo.Legends.Model.Metagame.Inventory;
using System;
using UnityEngine;

namespace Elrizo.Localization {
  public abstract class LocalizationFunctionsBase {
    private const string AUTO_KEY = "@AUTO@";
    protected static readonly string[] SEPARATOR = { "@@" };

    protected abstract string GetContextId();

    protected string LocalizeGeneric(int id, string referenceString, string context) {
      string entryKey;
      // Id 0 means there is no numbered entry; the key is derived from the reference text, as in
      // "@AUTO@.Hello".
      if (id == 0) {
        entryKey = AUTO_KEY + "." + referenceString;
      } else {
        string contextId = GetContextId();
        entryKey = string.Format("{0}.{1}", contextId, id);
      }
      // A reference string containing "@@" or a key containing "^" would split wrongly on parsing.
      return "L^" + entryKey + "^" + context + "@@" + referenceString;
    }


    public struct LocalizationFunctionsParts {
      public string key;
      public string stringContext;
      public string referenceString;

      public string managementPart;
    }

    public static LocalizationFunctionsParts? ParseComplexString(string theString) {
      if (theString.StartsWith("L^")) {
        // Assumes an "@@" is present; without one, secondParts[1] throws.
        string[] secondParts = theString.Split(SEPARATOR, StringSplitOptions.None);

        var referenceString = secondParts[1];
        var firstParts = secondParts[0];

        var parsedFirstParts = firstParts.Split('^');

        string key = parsedFirstParts[1];
        string stringContext = parsedFirstParts[2];
        // The key is lower-cased, so lookups must use lower-case keys.
        return new LocalizationFunctionsParts() {
          key = key.ToLower(),
          stringContext = stringContext,
          referenceString = referenceString,
          managementPart = firstParts
        };
      }
      else {
        return null;
      }
    }

    /// <summary>
    /// The text to show for a string made by LocalizeGeneric: its translation in the current
    /// language, or its reference text. Any other string is returned as it is. The debug flags mark
    /// a string used in another context than expected and a string without translation.
    /// </summary>
    public static string CleanLocalizedString(string theString, string expectedContext) {
      var parts = ParseComplexString(theString);
      if (parts == null) {
        return theString;
      }

      var (text, found) = LocalizationManager.instance.LocalizeQuestString(parts.Value.key, parts.Value.referenceString);
      if (LocalizationManager.DEBUG_VALIDATE_PROPER_CONTEXT && parts.Value.stringContext != expectedContext) {
        text = "[" + parts.Value.stringContext + "] " + text;
      }
      if (LocalizationManager.DEBUG_HIGHLIGHT_MISSING && !found) {
        text = "<color=red>" + text + "</color>";
      }
      return text;
    }
  }
}
