// Stand-in for the engine's AssetBundle: a bundle file in its plainest form, a zip archive of asset files read as Resources reads files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        ZipArchive m_Zip;
        readonly Dictionary<(string, Type), Object> m_Assets = new Dictionary<(string, Type), Object>();

        public bool isStreamedSceneAssetBundle => m_Zip != null && m_Zip.Entries.Any(e => e.FullName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase));

        // A file that is not a zip archive is no bundle: null and a logged error, as for an unreadable bundle.
        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                var zip = ZipFile.OpenRead(path);
                var bundle = new AssetBundle { m_Zip = zip, name = Path.GetFileName(path) };
                s_Loaded.Add(bundle);
                return bundle;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                Debug.LogError($"Unable to read header from archive file: {path}");
                return null;
            }
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            request.Complete();
            return request;
        }
        public static AssetBundle[] GetAllLoadedAssetBundles() => s_Loaded.ToArray();
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); }

        // Asset names: entry paths in lower case; a short name matches an entry's file name without extension.
        IEnumerable<ZipArchiveEntry> Entries(string name)
        {
            if (m_Zip == null || name == null) return Enumerable.Empty<ZipArchiveEntry>();
            var n = name.Replace('\\', '/');
            return m_Zip.Entries.Where(e => e.Length > 0 || e.Name.Length > 0).Where(e =>
                string.Equals(e.FullName, n, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(Path.GetFileNameWithoutExtension(e.Name), Path.GetFileNameWithoutExtension(n), StringComparison.OrdinalIgnoreCase) && !n.Contains('/') ||
                string.Equals(Path.ChangeExtension(e.FullName, null), n, StringComparison.OrdinalIgnoreCase));
        }
        public bool Contains(string name) => Entries(name).Any();
        public string[] GetAllAssetNames() => m_Zip == null ? Array.Empty<string>() : m_Zip.Entries.Where(e => e.Name.Length > 0 && !e.FullName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)).Select(e => e.FullName.ToLowerInvariant()).ToArray();
        public string[] GetAllScenePaths() => m_Zip == null ? Array.Empty<string>() : m_Zip.Entries.Where(e => e.FullName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)).Select(e => e.FullName).ToArray();

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            foreach (var e in Entries(name))
            {
                if (m_Assets.TryGetValue((e.FullName, type), out var cached) && cached != null) return cached;
                var asset = Resources.FromBytes(e.Name, () => { using var s = e.Open(); var m = new MemoryStream(); s.CopyTo(m); return m.ToArray(); }, type);
                if (asset != null) { m_Assets[(e.FullName, type)] = asset; return asset; }
            }
            return null;
        }
        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest(LoadAsset(name));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest(LoadAsset<T>(name));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest(LoadAsset(name, type));
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => GetAllAssetNames().Select(n => LoadAsset(n, type)).Where(a => a != null).ToArray();

        // Unloading closes the archive; with unloadAllObjects the assets taken from it are destroyed too.
        public void Unload(bool unloadAllObjects)
        {
            if (unloadAllObjects) foreach (var a in m_Assets.Values) DestroyImmediate(a);
            m_Assets.Clear();
            m_Zip?.Dispose();
            m_Zip = null;
            s_Loaded.Remove(this);
        }
    }
}
