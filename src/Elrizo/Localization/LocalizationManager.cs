/*
 * Holds one language's translated strings behind a lazily created singleton and turns keys into
 * display text. Building the singleton reads the saved language, loads it, and sets up two
 * SmartFormat formatters. One formatter handles skill and modifier texts with icon placeholders.
 * The other handles plain positional, list and dictionary arguments. TryLocalizeString returns
 * null for a missing key, while the LocalizeString overloads fall back to the key itself before
 * formatting. Static helpers pick a starting language from the device locale and read key-value
 * text assets, appending mod files for English.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Utils;
using SmartFormat;
using SmartFormat.Core.Extensions;
using SmartFormat.Core.Settings;
using SmartFormat.Extensions;
using UnityEngine;

namespace Elrizo.Localization
{
    public partial class LocalizationManager
    {
        /// <summary>
        /// Supported languages; the order offered to players is set by availableLanguages, not by
        /// this declaration order.
        /// </summary>
        public enum LanguageCode
        {
            EN,
            ES,
            DE,
            RU,
            FR,
            IT,
            TR,
            ZH_HANS,
            ZH_HANT,
            AR,
            PT,
            JA,
            NL,
            KO,
            EN_GB,
            FR_CA,
        }
        
        /// <summary>
        /// Language currently loaded, set from user settings in the constructor and read by binders
        /// such as the sprite binder.
        /// </summary>
        public LanguageCode currLanguageCode;
        public const LanguageCode DEFAULT_LANGUAGE = LanguageCode.EN;
        /// <summary>
        /// Subfolder of the mod folder that is scanned for extra English .txt files.
        /// </summary>
        private const string localizationFolder = "Localization";

        private static LocalizationManager instanceInternal;
        /// <summary>
        /// The first read runs the private constructor and so loads the saved language. The setter
        /// can replace the instance, and assigning null makes the next read build a fresh one.
        /// </summary>
        public static LocalizationManager instance
        {
            get
            {
                if (instanceInternal == null)
                {
                    instanceInternal = new LocalizationManager();
                }

                return instanceInternal;
            }
            set => instanceInternal = value;
        }

        private LocalizationManager()
        {
            // Languages offered, in display order; each entry also has a file name in
            // fileNamesMapping and a key in cultureInfoMapping.
            availableLanguages = new List<LanguageCode>()
            {
                LanguageCode.EN, 
                LanguageCode.EN_GB, 
                LanguageCode.ES, 
                LanguageCode.DE, 
                LanguageCode.RU, 
                LanguageCode.FR, 
                LanguageCode.FR_CA, 
                LanguageCode.IT, 
                LanguageCode.TR, 
                LanguageCode.ZH_HANS, 
                LanguageCode.ZH_HANT, 
                LanguageCode.AR, 
                LanguageCode.PT,
                LanguageCode.JA,
                LanguageCode.NL,
                LanguageCode.KO,
            };
            // Resource file name per language; the mixed spellings, such as en_US beside en-gb,
            // are used exactly as written.
            fileNamesMapping = new Dictionary<LanguageCode, string>
            {
                {LanguageCode.EN, "en_US"},
                {LanguageCode.EN_GB, "en-gb"},
                {LanguageCode.ES, "es"},
                {LanguageCode.DE, "de"},
                {LanguageCode.RU, "ru"},
                {LanguageCode.FR, "fr"},
                {LanguageCode.FR_CA, "fr-ca"},
                {LanguageCode.IT, "it"},
                {LanguageCode.TR, "tr"},
                {LanguageCode.ZH_HANS, "zh-Hans"},
                {LanguageCode.ZH_HANT, "zh-Hant"},
                {LanguageCode.AR, "ar"},
                {LanguageCode.PT, "pt"},
                {LanguageCode.JA, "ja"},
                {LanguageCode.NL, "nl"},
                {LanguageCode.KO, "ko"},
            };
        
            // The starting language comes from saved user settings, so construction must happen
            // after those settings are readable.
            currLanguageCode = UserSettings.Language;
            Load(currLanguageCode);
            
            // Format and parse errors are written into the output text instead of being thrown, so
            // a broken placeholder in a translation shows up in the text.
            var abilityTextsSettings = new SmartSettings { Formatter = { ErrorAction = FormatErrorAction.OutputErrorInResult }, Parser = { ErrorAction = ParseErrorAction.OutputErrorInResult } };
            // '#' is a selector character for the "{icon#name}" placeholders; the parser reads it
            // when the formatter is built.
            abilityTextsSettings.Parser.AddCustomSelectorChars(new[] { '#' });
            abilityTextsFormatter = new SmartFormatter(abilityTextsSettings);
            // Sources are asked in the order added, and AbilitiesIFormatter takes every selector of
            // a skill or modifier, so the icons go first.
            abilityTextsFormatter.AddExtensions(new EmbeddedIconFormatter());
            abilityTextsFormatter.AddExtensions(new AbilitiesIFormatter());
            abilityTextsFormatter.AddExtensions(new DefaultFormatter());
            
            defaultFormatter = new SmartFormatter();
            // Added as a formatter, the list formatter also registers as a source.
            defaultFormatter.AddExtensions((IFormatter)new ListFormatter());
            // DictionarySource lets a placeholder read a dictionary entry by name, and
            // DefaultSource resolves index placeholders such as {0} into args.
            defaultFormatter.AddExtensions(new DictionarySource(), new DefaultSource());
            defaultFormatter.AddExtensions(new DefaultFormatter());
        }

        /// <summary>
        /// A missing key comes back unchanged, e.g. "menu.play" returns "menu.play" when the
        /// language has no such entry, so the result is never null.
        /// </summary>
        public string LocalizeString(string key)
        {
            return TryLocalizeString(key) ?? key;
        }
        
        public string LocalizeString(string key, params object[] args)
        {
            // When the key is missing, the key text itself is formatted, so any placeholders in it
            // still receive args.
            string localized = TryLocalizeString(key) ?? key;
            return Format(localized, args);
        }

        public (string text, bool printMissingNotain) LocalizeQuestString(string key, string reference)
        {
            // For the default language the reference text is returned as is, with no lookup.
            if (currLanguageCode == DEFAULT_LANGUAGE)
                return (reference, true);

            string localized = TryLocalizeString(key);
            bool printMissingWarning = localized != null;
            
            return (localized ?? reference, printMissingWarning);
        }
        
        
        public string TryLocalizeString(string key)
        {
            // A trailing underscore marks a multi-variant key, e.g. "greet_" returns one of its
            // variants. The key must be non-empty because its last character is read.
            if (key[key.Length - 1] == '_')
            {
                return TryLocalizeStringMultipleValues(key);
            }
            else if (database.TryGetValue(key, out string value)) 
            {
                return value;
            }
            else
            {
                return null; // Now, when calling this method, it is responsibility of the caller to handle null results
            }
        }
        
        public string TryLocalizeString(string key, params object[] args)
        {
            var localized = TryLocalizeString(key);
            // Null passes through unformatted so callers can still detect a missing key.
            return localized != null ? Format(localized, args) : null;
        }

        
        /// <summary>
        /// Returns null, not the key, when no variants exist.
        /// </summary>
        public string LocalizeStringMultipleValues(string key)
        {
            return TryLocalizeStringMultipleValues(key);
        }
        
        public string TryLocalizeStringMultipleValues(string key)
        {
            if (multiValueDatabase.TryGetValue(key, out List<string> value)) 
            {
                // The int overload excludes the upper bound, so with 3 variants the index is 0, 1
                // or 2, and repeated calls can differ.
                int rand = Random.Range(0, value.Count);
                return value[rand];
            }
            return null;
        }
        
        public string LocalizeString(string key, SkillActivityPointer skillPointer)
        {
            string localized = LocalizeString(key);
            // Skill texts go through the ability formatter so that icon and skill placeholders
            // resolve against skillPointer.
            return localized != null ? abilityTextsFormatter.Format(localized, skillPointer) : null;
        }
        public string TryLocalizeString(string key, SkillActivityPointer skillPointer)
        {
            var localized = TryLocalizeString(key);
            return localized != null ? abilityTextsFormatter.Format(localized, skillPointer) : null;
        }
        
        public string LocalizeString(string key, ModifierInstance modifierInstance)
        {
            string localized = LocalizeString(key);
            // Same path as the skill overload, with the modifier as the data object for
            // placeholders.
            return localized != null ? abilityTextsFormatter.Format(localized, modifierInstance) : null;
        }

        public string Format(string format, params object[] args)
        {
            // Handles positional args, lists and dictionaries; skill and icon placeholders need
            // abilityTextsFormatter instead.
            return defaultFormatter.Format(format, args);
        }

        public string LocalizeDateTime(System.DateTime dateTime)
        {
            // The input is treated as UTC and converted to the device's local time. A DateTime
            // whose Kind is Local makes ConvertTimeFromUtc throw ArgumentException.
            var localTime = System.TimeZoneInfo.ConvertTimeFromUtc(dateTime, System.TimeZoneInfo.Local);
            try
            {
                // "g" is the general pattern, short date plus short time, of the UI culture.
                return localTime.ToString("g", System.Globalization.CultureInfo.CurrentUICulture);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                //In case the CurrentCulture isn't set handle DateTime display in en-US format
                var cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                return localTime.ToString("g", cultureInfo);
            }
        }

        private readonly SmartFormatter abilityTextsFormatter;
        private readonly SmartFormatter defaultFormatter;
        
        private Dictionary<string, string> database;
        private Dictionary<string, List<string>> multiValueDatabase;

        /// <summary>
        /// Returns a copy, so callers that edit it do not change the live strings.
        /// </summary>
        public Dictionary<string, string> DatabaseClone => new Dictionary<string, string>(database);

        public readonly List<LanguageCode> availableLanguages;
        public readonly Dictionary<LanguageCode, string> fileNamesMapping;

        public static bool DEBUG_FULL = false;
        public static bool DEBUG_VALIDATE_PROPER_CONTEXT = false;
        public static bool DEBUG_HIGHLIGHT_MISSING = false;
        public static bool DEBUG_SKILL_TOOLTIP_SHOW_PARTS = false;
        public static bool USE_AUTO_LOCALIZATION = false;

        
        public static LanguageCode GetDefaultLanguageForDevice()
        {
            // Locale based language lookup.
            CultureInfo locale = CultureInfo.CurrentUICulture;
            // Mapping keys are lowercase, so a name such as "en-GB" is lowered to "en-gb" before
            // the lookup.
            LanguageCode? language = cultureInfoMapping.GetNullableValue(locale.Name.ToLowerInvariant());

            if (language == null)
            {
                // Not able to find the suppored language from the full locale, so let's try to find a parent locale.
                while (locale != CultureInfo.InvariantCulture && language == null)
                {
                    language = cultureInfoMapping.GetNullableValue(locale.Name.ToLowerInvariant());
                    locale = locale.Parent;
                }
                if (language != null)
                {
                    Debug.Log($"The Locale '{CultureInfo.CurrentUICulture}' is not available, however the parent locale '{language}' is available.");
                }
            }
            
            // unity locale based language lookup.
            SystemLanguage unityLanguage = Application.systemLanguage;

            // Used only when the locale lookup failed. A Unity language with no entry in
            // languageMap, such as Polish, gives EN.
            if (language == null && unityLanguage != SystemLanguage.Unknown)
            {                
                // Map Unity Language enum to the supported one.
                language = languageMap.GetValueOrDefault(unityLanguage,  LanguageCode.EN);
            }

            // Default Language being English
            return language ?? LanguageCode.EN;
        }

        /// <summary>
        /// Has no entries for EN_GB or FR_CA, so only the locale lookup can choose those.
        /// </summary>
        private static readonly Dictionary<SystemLanguage, LanguageCode> languageMap = new Dictionary<SystemLanguage, LanguageCode>()
        {
            {SystemLanguage.English, LanguageCode.EN},
            {SystemLanguage.Spanish, LanguageCode.ES},
            {SystemLanguage.German, LanguageCode.DE},
            {SystemLanguage.Russian, LanguageCode.RU},
            {SystemLanguage.French, LanguageCode.FR},
            {SystemLanguage.Italian, LanguageCode.IT},
            {SystemLanguage.Turkish, LanguageCode.TR},
            {SystemLanguage.Arabic, LanguageCode.AR},
            {SystemLanguage.PortuguesePortugal, LanguageCode.PT},
            {SystemLanguage.Japanese, LanguageCode.JA},
            {SystemLanguage.Dutch, LanguageCode.NL},
            {SystemLanguage.Korean, LanguageCode.KO},
            {SystemLanguage.ChineseSimplified, LanguageCode.ZH_HANS},
            {SystemLanguage.ChineseTraditional, LanguageCode.ZH_HANT},
        };

        /// <summary>
        /// Lowercase culture names mapped to languages; callers must lowercase the name before
        /// looking it up.
        /// </summary>
        public static readonly Dictionary<string, LanguageCode> cultureInfoMapping = new Dictionary<string, LanguageCode>()
        {
            {"en", LanguageCode.EN},
            {"en-gb", LanguageCode.EN_GB},
            {"es", LanguageCode.ES},
            {"de", LanguageCode.DE},
            {"ru", LanguageCode.RU},
            {"fr", LanguageCode.FR},
            {"fr-ca", LanguageCode.FR_CA },
            {"it", LanguageCode.IT},
            {"tr", LanguageCode.TR},
            {"zh-hans", LanguageCode.ZH_HANS},
            {"zh-hant", LanguageCode.ZH_HANT},
            {"ar", LanguageCode.AR},
            {"pt", LanguageCode.PT},
            {"ja", LanguageCode.JA},
            {"nl", LanguageCode.NL},
            {"ko", LanguageCode.KO},

        };
        
        private static Dictionary<string, string> LoadKVText(string path, LanguageCode currLang = LanguageCode.JA)
        {
            TextAsset textAsset = ResourcesWrapper.Load<TextAsset>(path);

            // Only English merges mod files. A call that omits currLang gets JA and so no merging.
            if (currLang == LanguageCode.EN)
            {
                textAsset = GetModdedLocalizations(textAsset);
            }

            if (textAsset != null)
            {
                return LocalizationManager.ParseKVText(textAsset.text);
            }
            else
            {
                // A missing resource yields an empty dictionary rather than null.
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Returns the localization asset, can be modded or not
        /// </summary>
        /// <returns>The localization attached</returns>
        private static TextAsset GetModdedLocalizations(TextAsset localizationAsset)
        {
            string modFolderPath = ModManager.GetModFolderPath();
            string localizationPath = System.IO.Path.Combine(modFolderPath, localizationFolder);


            // With no Localization folder in the mod folder, the asset is returned as loaded.
            if (Directory.Exists(localizationPath))
            {
                string[] localizationTexts = Directory.GetFiles(localizationPath, "*.txt");
                
                for (int i = 0; i < localizationTexts.Length; i++)
                {
                    // Each file is appended after a newline, building a new TextAsset each time.
                    // File order follows Directory.GetFiles, which does not guarantee sorting.
                    localizationAsset = new TextAsset(localizationAsset.text + "\n" + File.ReadAllText(localizationTexts[i]));
                }
            }

            return localizationAsset;
        }
    }
}
