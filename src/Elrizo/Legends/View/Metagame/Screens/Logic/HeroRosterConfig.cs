/*
 * Parses a roster of legends and companions from JSON after stripping comments from the text. It
 * then builds two derived fields that are not serialized: an ordered list with legends first, and
 * a lookup keyed by hero id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.Logic
{
    public class HeroRosterConfig
    {
        [Serializable]
        public class HeroConfig
        {
            public string id;
            public bool locked;
            public bool placeholder;
            public string unlockAchievement;
        }

        public List<HeroConfig> legends;
        public List<HeroConfig> companions;

        [NonSerialized]
        public Dictionary<string, HeroConfig> all;
        [NonSerialized]
        public List<HeroConfig> allOrdered;

        public static HeroRosterConfig Parse(string text)
        {
            var result = JsonUtility.FromJson<HeroRosterConfig>(text.StripComments());
            // Union compares HeroConfig entries by reference, so separately parsed entries with
            // equal ids are all kept here.
            result.allOrdered = result.legends.Union(result.companions).ToList();
            // A duplicate id anywhere across both lists makes ToDictionary throw, so ids must be
            // unique across the whole roster.
            result.all = result.allOrdered.ToDictionary((heroConfig) => heroConfig.id);
            return result;
        }
    }
}
