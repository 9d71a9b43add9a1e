using System.Collections.Generic;
using System.IO;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elrizo.AssetBundles
{
    /// <summary>
    /// Loads the game's asset bundles and the prefabs, sprites and scenes in them. Bundles are
    /// files under StreamingAssets/&lt;source directory&gt;/&lt;platform&gt;/, named after the bundle;
    /// a bundle built in variants has one file per variant ("images.x1", "images.x2") and the
    /// first of ActiveVariants that is on disk is used. Set the directory and the variants, call
    /// Initialize, then load bundles by name; a bundle is loaded once and stays until
    /// UnloadAllAssetBundles. Assets and scenes of a bundle that is not loaded yet load it first.
    /// </summary>
    public class AssetBundleManager : MonoSingleton<AssetBundleManager>
    {
        private static string sourceAssetBundleDirectory = "";
        private static readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
        private static readonly Dictionary<string, string> variantFiles = new Dictionary<string, string>();

        /// <summary>
        /// No scene holds the manager: the first use creates it, kept across scene loads.
        /// </summary>
        public new static AssetBundleManager Instance
        {
            get
            {
                if (!IsInstanceValid)
                {
                    var go = new GameObject(typeof(AssetBundleManager).Name);
                    DontDestroyOnLoad(go);
                    go.AddComponent<AssetBundleManager>();
                }
                return MonoSingleton<AssetBundleManager>.Instance;
            }
        }

        /// <summary>
        /// Variants to use, in order of preference; set before Initialize.
        /// </summary>
        public static string[] ActiveVariants { get; set; } = new string[0];

        /// <summary>
        /// Loading straight from the project's assets is an editor mode; a player always loads
        /// the built bundles, so it stays false there.
        /// </summary>
        public static bool SimulateAssetBundleInEditor { get; set; }

        /// <summary>
        /// The folder under StreamingAssets that holds one folder of bundles per platform.
        /// </summary>
        public static void SetSourceAssetBundleDirectory(string relativePath)
        {
            sourceAssetBundleDirectory = Path.Combine(Application.streamingAssetsPath, relativePath, Utility.GetPlatformName());
        }

        /// <summary>
        /// Finds, for each bundle built in variants, the file of the preferred active variant.
        /// </summary>
        public void Initialize()
        {
            variantFiles.Clear();
            if (!Directory.Exists(sourceAssetBundleDirectory))
            {
                Debug.LogErrorFormat("AssetBundleManager: no bundles in {0}", sourceAssetBundleDirectory);
                return;
            }

            for (int i = ActiveVariants.Length - 1; i >= 0; i--)
            {
                string suffix = "." + ActiveVariants[i];
                foreach (string file in Directory.GetFiles(sourceAssetBundleDirectory, "*" + suffix))
                {
                    string fileName = Path.GetFileName(file);
                    variantFiles[fileName.Substring(0, fileName.Length - suffix.Length)] = fileName;
                }
            }
        }

        /// <summary>
        /// Loads the bundle unless it is loaded already; a missing or unreadable file is logged.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName)
        {
            GetLoadedBundle(assetBundleName);
        }

        /// <summary>
        /// The asset of that name and type, or null (and a logged error) when the bundle or the
        /// asset is missing.
        /// </summary>
        public static T LoadAsset<T>(string assetBundleName, string assetName) where T : Object
        {
            AssetBundle bundle = GetLoadedBundle(assetBundleName);
            if (bundle == null)
            {
                return null;
            }

            T asset = bundle.LoadAsset<T>(assetName);
            if (asset == null)
            {
                Debug.LogErrorFormat("AssetBundleManager: no {0} '{1}' in bundle '{2}'", typeof(T).Name, assetName, assetBundleName);
            }
            return asset;
        }

        /// <summary>
        /// A request that loads the asset in the background, or null when the bundle is missing
        /// or does not hold the asset.
        /// </summary>
        public static AssetBundleRequest LoadAssetAsync<T>(string assetBundleName, string assetName) where T : Object
        {
            AssetBundle bundle = GetLoadedBundle(assetBundleName);
            if (bundle == null || !bundle.Contains(assetName))
            {
                return null;
            }
            return bundle.LoadAssetAsync<T>(assetName);
        }

        /// <summary>
        /// Replaces the open scenes with the named scene of the bundle; in the background unless
        /// async is false.
        /// </summary>
        public static void LoadScene(string assetBundleName, string sceneName, bool async = true)
        {
            LoadAssetBundle(assetBundleName);
            if (async)
            {
                SceneManager.LoadSceneAsync(sceneName);
            }
            else
            {
                SceneManager.LoadScene(sceneName);
            }
        }

        /// <summary>
        /// Unloads every bundle; objects already taken from them stay alive. Bundles load again on
        /// their next use.
        /// </summary>
        public static void UnloadAllAssetBundles()
        {
            foreach (AssetBundle bundle in loadedBundles.Values)
            {
                bundle.Unload(false);
            }
            loadedBundles.Clear();
        }

        private static AssetBundle GetLoadedBundle(string assetBundleName)
        {
            AssetBundle bundle;
            if (loadedBundles.TryGetValue(assetBundleName, out bundle))
            {
                return bundle;
            }

            string fileName;
            if (!variantFiles.TryGetValue(assetBundleName, out fileName))
            {
                fileName = assetBundleName;
            }
            string path = Path.Combine(sourceAssetBundleDirectory, fileName);
            if (!File.Exists(path))
            {
                Debug.LogErrorFormat("AssetBundleManager: bundle '{0}' not found at {1}", assetBundleName, path);
                return null;
            }

            bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null)
            {
                Debug.LogErrorFormat("AssetBundleManager: bundle '{0}' could not be read from {1}", assetBundleName, path);
                return null;
            }
            loadedBundles[assetBundleName] = bundle;
            return bundle;
        }
    }
}
