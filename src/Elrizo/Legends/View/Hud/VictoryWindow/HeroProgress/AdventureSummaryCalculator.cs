/*
 * Turns per-run counters into experience totals using a JSON balance config. LoadConfig reads a
 * text asset at a resources path and parses it once comments are stripped. CalcSummary reads one
 * integer per configured definition from the context, under "summary." plus the definition id, and
 * weights it by that definition's multiplier. The weighted values are added to a configured floor.
 * The result holds one item per definition in config order, the rounded total, a turn count, and a
 * total scaled down by turns.
 */
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Elrizo.AssetBundles;
using Elrizo.Legends.Utils;
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress
{
    public class AdventureSummaryCalculator
    {
        /// <summary>
        /// Worked example: with minXPValue 10 and two definitions with multipliers 5 and 2 and
        /// counters 3 and 4, total is 10+15+8 = 33. If the stored turn counter is 3, turnsPlayed
        /// becomes 4. With multiplier 2 and exponent 0.5, totalWithTurns is round(33*2/2) = 33.
        /// </summary>
        public static AdventureSummaryTotal CalcSummary(string configPath, SerializableAbilityContext summaryData)
        {
            AdventureSummaryTotal total = new AdventureSummaryTotal();
            AdventureSummaryDefinitionConfig config = LoadConfig(configPath);
            List<AdventureSummaryDefinition> l = config.adventureSummaryItems.ToList();
            float xpTotal = config.minXPValue;
            List<AdventureSummaryItemData> items = new List<AdventureSummaryItemData>();
            foreach (var def in l)
            {
                // An item is produced for every definition, including zero counters;
                // AdventureSummaryUI is what skips entries without an image name.
                int value = summaryData.GetInt("summary." + def.id);
                var xpGained = value * def.xpMultiplier;
                // The sum stays a float until the end, so fractional multipliers add up before a
                // single rounding.
                xpTotal += xpGained;
                var item = new AdventureSummaryItemData()
                {
                    id = def.id,
                    imageName = def.imageName,
                    showCounter = def.showCounter,
                    counterValue = value,
                    summaryXP = xpGained
                };
                items.Add(item);
            }
            total.items = items;
            total.total = Mathf.RoundToInt(xpTotal);
            // The stored counter is offset by one, so a stored 0 counts as one turn and the
            // divisor is Pow(1, exponent) = 1.
            total.turnsPlayed = summaryData.GetInt("summary."+config.turnsPlayedId) + 1;
            // The turn scaling starts from the already rounded total, not from xpTotal.
            total.totalWithTurns = Mathf.RoundToInt(total.total * config.multiplier /
                                                     Mathf.Pow(total.turnsPlayed, config.turnsPlayedExponent));
            return total;
        }

        public static AdventureSummaryDefinitionConfig LoadConfig(string configPath)
        {
            TextAsset jsonFile = ResourcesWrapper.Load<TextAsset>(configPath);
            AdventureSummaryDefinitionConfig config =
                AdventureSummaryDefinitionConfig.Parse(jsonFile.text);
            return config;
        }
    }

    /// <summary>
    /// Serializable so JsonUtility can fill the entries of adventureSummaryItems; fields are
    /// matched by name.
    /// </summary>
    [System.Serializable]
    public class AdventureSummaryDefinition
    {
        public string id;
        public string imageName;
        public bool showCounter;
        public float xpMultiplier;
    }

    public class AdventureSummaryDefinitionConfig
    {
        public List<AdventureSummaryDefinition> adventureSummaryItems;
        public float minXPValue;
        public string turnsPlayedId;
        public float multiplier;
        public float turnsPlayedExponent;

        /// <summary>
        /// Comments are stripped first because JsonUtility accepts only plain JSON; fields absent
        /// from the text keep their default values.
        /// </summary>
        public static AdventureSummaryDefinitionConfig Parse(string text)
        {
            return JsonUtility.FromJson<AdventureSummaryDefinitionConfig>(Util.StripComments(text));
        }
    }

    [System.Serializable]
    public class AdventureSummaryTotal
    {
        public int total;
        public int turnsPlayed;
        public int totalWithTurns;
        public List<AdventureSummaryItemData> items;
    }

    /// <summary>
    /// counterValue is the raw counter read from the context; summaryXP is the unrounded xp that
    /// counter contributed.
    /// </summary>
    [System.Serializable]
    public class AdventureSummaryItemData
    {
        public string id;
        public string imageName;
        public bool showCounter;
        public int counterValue;
        public float summaryXP;
    }
}
