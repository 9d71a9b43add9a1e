using System.Collections.Generic;
using System.Linq;
using KVLib;
using UnityEngine;

namespace Elrizo.Localization
{
    public partial class LocalizationManager
    {
        /// <summary>
        /// Switches to the language and reads its text file, Localization/&lt;file name&gt;. Keys
        /// that end in '_' plus a number (TIPS_1, TIPS_2...) also form one multi-value entry under
        /// the key without the number (TIPS_), from which TryLocalizeString picks one at random.
        /// </summary>
        public void Load(LanguageCode languageCode)
        {
            currLanguageCode = languageCode;
            database = LoadKVText(localizationFolder + "/" + fileNamesMapping[languageCode], languageCode);

            multiValueDatabase = new Dictionary<string, List<string>>();
            foreach (var entry in database)
            {
                int separator = entry.Key.LastIndexOf('_');
                if (separator <= 0 || separator == entry.Key.Length - 1)
                {
                    continue;
                }

                string suffix = entry.Key.Substring(separator + 1);
                if (!suffix.All(char.IsDigit))
                {
                    continue;
                }

                string multiValueKey = entry.Key.Substring(0, separator + 1);
                if (!multiValueDatabase.TryGetValue(multiValueKey, out List<string> values))
                {
                    values = new List<string>();
                    multiValueDatabase[multiValueKey] = values;
                }
                values.Add(entry.Value);
            }

            Debug.Log($"Localization loaded: {languageCode}, {database.Count} texts");
        }

        /// <summary>
        /// Reads KV text into key → text. Every node that holds a value counts, at any depth, so
        /// both a flat list of "KEY" "Text" pairs and texts grouped in blocks are read. A key that
        /// comes again replaces the earlier text, so text appended later (a mod's) wins.
        /// </summary>
        public static Dictionary<string, string> ParseKVText(string text)
        {
            var result = new Dictionary<string, string>();
            var pending = new Stack<KeyValue>(KVParser.KV1.ParseAll(text).Reverse());
            while (pending.Count > 0)
            {
                var kv = pending.Pop();
                var children = kv.Children.ToList();
                if (children.Count == 0)
                {
                    if (kv.Value != null)
                    {
                        result[kv.Key] = kv.Value;
                    }
                    continue;
                }

                for (int i = children.Count - 1; i >= 0; i--)
                {
                    pending.Push(children[i]);
                }
            }

            return result;
        }

        public List<string> GetAllKeys()
        {
            return database.Keys.ToList();
        }
    }
}
