/*
 * Stores user settings as one JSON object saved through Storage. Every read and write loads and
 * parses the whole settings text again, and every write serializes the whole object back. No state
 * is kept between calls, so each Set costs a full load and save. The typed Get overloads return
 * the caller's default when a key is absent, and Language and SplashScreenFirstWatch are built on
 * them.
 */
using Elrizo.IronJSON;
using Elrizo.Localization;

namespace Elrizo.Legends.Services.Persistence
{
    public class UserSettings
    {
        
        private const string SAVE_LANGUAGE_CODE_KEY = "SAVE_LANGUAGE_CODE";
        private const string SPLASH_SCREEN_FIRST_WATCH = "SPLASH_SCREEN_FIRST_WATCH";
        public const string DEBUG_USER_NAME = "DEBUG_USER_NAME";
        public const string DAILY_CHALLENGE_PLAYED = "DAILY_CHALLENGE_PLAYED";
        static UserSettings()
        {
        }

        private static JSONNode LoadJson()
        {
            string contents = Storage.LoadSettings(false);
            // Missing, unparsable or non-object contents all fall back to an empty object, so
            // callers get an object to index into.
            JSONNode json = JSON.Parse(contents ?? "{}");

            if (json == null || !json.IsObject)
            {
                json = JSON.Parse("{}");
            }

            return json;
        }

        private static void SaveJson(JSONNode json)
        {
            // A null node is not saved, which leaves the stored settings as they were.
            if (json != null)
            {
                Storage.SaveSettings(json.ToString());
            }
        }
        
        public static bool Has(string key)
        {
            var json = LoadJson();
            // A key counts as present when the indexer result is not null. Every Get overload uses
            // the same test.
            return json[key] != null;
        }
        
        /// <summary>
        /// The object is saved back after removal, even when the key was not there.
        /// </summary>
        public static void Del(string key)
        {
            var json = LoadJson();
            json.Remove(key);
            SaveJson(json);
        }
        
        public static void Set(string key, bool value)
        {
            var json = LoadJson();
            json[key].AsBool = value;
            SaveJson(json);
        }
        
        public static void Set(string key, int value)
        {
            var json = LoadJson();
            json[key].AsInt = value;
            SaveJson(json);
        }
        
        public static void Set(string key, float value)
        {
            var json = LoadJson();
            json[key].AsFloat = value;
            SaveJson(json);
        }
        
        public static void Set(string key, string value)
        {
            var json = LoadJson();
            json[key] = value;
            SaveJson(json);
        }
        
        public static bool Get(string key, bool defaultValue = false)
        {
            var json = LoadJson();
            // A present key is converted by AsBool whatever form it was stored in. The default
            // applies only when the key is absent.
            return json[key] != null ? json[key].AsBool : defaultValue;
        }
        
        public static int Get(string key, int defaultValue = 0)
        {
            var json = LoadJson();
            return json[key] != null ? json[key].AsInt : defaultValue;
        }
        
        public static float Get(string key, float defaultValue = 0)
        {
            var json = LoadJson();
            return json[key] != null ? json[key].AsFloat : defaultValue;
        }
        
        public static string Get(string key, string defaultValue = "")
        {
            var json = LoadJson();
            return json[key] != null ? json[key].Value : defaultValue;
        }
        
        public static LocalizationManager.LanguageCode Language
        {
            get
            {
                // The null literal selects the string overload, so an unset language comes back as
                // null rather than an empty string.
                var language = Get(SAVE_LANGUAGE_CODE_KEY, null);

                if (language == null)
                {
                    return LocalizationManager.GetDefaultLanguageForDevice();
                }

                try
                {
                    LocalizationManager.LanguageCode codeResult;
                    // A stored value that doesn't parse as a LanguageCode falls back to the device
                    // default, the same as an unset value.
                    if (System.Enum.TryParse(language, out codeResult))
                    {
                        return codeResult;
                    }

                    return LocalizationManager.GetDefaultLanguageForDevice();
                }
                catch (System.Exception)
                {
                    UnityEngine.Debug.Log("UserSettings: Error while loading SelectedLanguage");
                    return LocalizationManager.GetDefaultLanguageForDevice();
                }
            }
            set
            {
                // Stores the enum name, which the getter parses back.
                var saveValue = value.ToString();
                Set(SAVE_LANGUAGE_CODE_KEY, saveValue);
            }
        }

        public static void DebugClearLanguage()
        {
            // Removing the key makes Language return the device default again.
            Del(SAVE_LANGUAGE_CODE_KEY);
        }
        
        public static bool SplashScreenFirstWatch
        {
            // Reads true until a value has been stored.
            get => Get(SPLASH_SCREEN_FIRST_WATCH, true);
            set => Set(SPLASH_SCREEN_FIRST_WATCH, value);
        }
    }
}
