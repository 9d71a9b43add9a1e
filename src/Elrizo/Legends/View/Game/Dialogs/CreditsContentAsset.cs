/*
 * Holds credits content authored in the editor: a list of categories, each with a localized or
 * literal title, the names to list, tag filters and a column count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Dialogs
{
    [Serializable]
    public class CreditCategoryContentConfig
    {
        public string categoryTitleLocalizationKey;
        public string categoryTitle;
        public List<string> categoryNames;
        public List<string> enabledTags;
        /// <summary>
        /// Defaults to one column.
        /// </summary>
        public int categoryColumns = 1;
    }

    [CreateAssetMenu(
        fileName = "CreditsContentAsset",
        menuName = "Elrizo/Legends/CreditsContentAsset")]
    public class CreditsContentAsset : ScriptableObject
    {
        public List<CreditCategoryContentConfig> creditContentConfig = new List<CreditCategoryContentConfig>();
    }
}
