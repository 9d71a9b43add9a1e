/*
 * Loads the active build flavor once from a text resource, strips comments from it, parses it as
 * JSON into a BuildFlavor and applies its settings, which here only means switching analytics on.
 * Unity calls OnInitialize before the splash screen, and the config getter calls it again if the
 * value is still null, so whichever runs first does the load and later calls return early. The
 * parsed object lives in a static field shared by the whole process.
 */
using Elrizo.Legends.Services.Analytics;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Builds
{
    public class BuildFlavors
    {
        public const string BUILD_FLAVOR_ROOT = "Assets/EditorConfig/BuildConfigs/";
        public const string BUILD_FLAVOR_RESOURCES_ROOT = "Assets/EditorConfig/BuildConfigs/Resources";
        public const string BUILD_FLAVOR_RESOURCES_PATH = "activeBuildFlavor";
        public const string BUILD_FLAVOR_SUFFIX = "BuildFlavor";

        public const string BUILD_FLAVOR_DEFAULT_IN_EDITOR = "testing";

        // Editor Only
        public const string BUILD_FLAVOR_EDITOR_SELECTED_FLAVOR_PREF_KEY = "BUILD_FLAVOR_EDITOR_SELECTED_FLAVOR_PREF_KEY";

        // Editor Only
        public const string BUILD_FLAVOR_EDITOR_SIMULATE_RUNTIME_FLAVOR_LOADING_PREF_KEY = "BUILD_FLAVOR_EDITOR_SIMULATE_RUNTIME_FLAVOR_LOADING_PREF_KEY";
        public const string BUILD_FLAVOR_DEMO_ASSETS_TO_REMOVE_PATH = "Demo/demoAssetsToRemove.txt";
        /// <summary>
        /// Cached parsed flavor; it stays null until OnInitialize has run, and both the getter and
        /// OnInitialize test it so the resource is not loaded twice.
        /// </summary>
        static BuildFlavor _config;
        public static BuildFlavor   config
        {
            get
            {
                if (_config == null)
                {
                    OnInitialize();
                }

                return _config;
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSplashScreen)]
        public static void OnInitialize()
        {
            if (_config != null)
            {
                return;
            }

            Debug.Log("Loading Build Flavor");
            var config = LoadConfig();
            // Comments are removed before parsing because JSON has no comment syntax, so
            // JsonUtility would not accept text that still contains them.
            config = Util.StripComments(config);
            Debug.Log($"Build Flavor: config\n{config}");
            _config = JsonUtility.FromJson<BuildFlavor>(config);

            Apply(_config);
        }

        private static void Apply(BuildFlavor config)
        {
            if (config.analytics.enabled)
            {
                Analytics.Enable();
            }
        }

        private static string LoadConfig()
        {
            // Resources.Load finds the asset by name under any Resources folder, which is why only
            // the bare asset name is passed, with no folder or extension.
            TextAsset textAsset     = Resources.Load<TextAsset>(BUILD_FLAVOR_RESOURCES_PATH);

            if (textAsset != null)
            {
                return textAsset.text;
            }

            Debug.LogError("Build Flavor: Could not load flavor");
            return null;
        }
    }
}
