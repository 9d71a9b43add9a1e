// Stand-in for the engine's Resources and TextAsset: assets read from the files under Engine.ResourcesRoot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        readonly string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; m_Bytes = Encoding.UTF8.GetBytes(m_Text); }
        internal TextAsset(byte[] bytes, string name)
        {
            m_Bytes = bytes;
            m_Text = new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
            this.name = name;
        }
        public string text => m_Text;
        public override string ToString() => m_Text;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();
        static readonly string[] s_Images = { ".png", ".jpg", ".jpeg" };
        static readonly string[] s_Videos = { ".mp4", ".mov", ".m4v", ".webm" };
        /// <summary>
        /// Audio, font, prefab, scene, material and animation files give null here for any asked
        /// type, whereas Unity loads such files from a Resources folder as AudioClip, Font,
        /// GameObject and the like.
        /// </summary>
        static readonly string[] s_Skipped = { ".meta", ".cs", ".prefab", ".unity", ".mat", ".anim", ".controller", ".wav", ".ogg", ".mp3", ".ttf", ".otf" };
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var file in Candidates(path))
            {
                var asset = FromFile(file, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            var dir = Resolve(path, true);
            if (dir != null)
                foreach (var file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var asset = FromFile(file, systemTypeInstance);
                    if (asset != null) result.Add(asset);
                }
            else
                foreach (var file in Candidates(path))
                {
                    var asset = FromFile(file, systemTypeInstance);
                    if (asset != null) result.Add(asset);
                }
            return result.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.Find(type, true).Concat(s_Loaded.Values.Where(type.IsInstanceOfType)).Distinct().ToArray();
        /// <summary>
        /// Only a Font is built here, named after the path without its extension, and any other
        /// type gives null, whereas Unity returns the engine's own built-in asset.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path) => type == typeof(Font) ? new Font(Path.GetFileNameWithoutExtension(path)) : null;
        /// <summary>
        /// Nothing is unloaded and the operation is already done when returned; every loaded asset
        /// stays cached, whereas Unity frees unreferenced assets over following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        // Path segments are matched without regard to case, the last one without its extension.
        static string Resolve(string path, bool directory)
        {
            var dir = Engine.ResourcesRoot;
            if (!Directory.Exists(dir)) return null;
            var parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - (directory ? 0 : 1); i++)
            {
                var next = Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (next == null) return null;
                dir = next;
            }
            return dir;
        }
        static IEnumerable<string> Candidates(string path)
        {
            var dir = Resolve(path, false);
            if (dir == null) return Enumerable.Empty<string>();
            var last = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
            return Directory.EnumerateFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal);
        }

        static Object FromFile(string file, Type type)
        {
            if (s_Loaded.TryGetValue((file, type), out var cached) && cached != null) return cached;
            var asset = FromBytes(Path.GetFileName(file), () => File.ReadAllBytes(file), type);
            if (asset != null) s_Loaded[(file, type)] = asset;
            return asset;
        }

        // An asset of the asked type from a file's name and content: a video gives a clip, an image a texture or sprite,
        // JSON a ScriptableObject, any other file a TextAsset.
        internal static Object FromBytes(string fileName, Func<byte[]> read, Type type)
        {
            var ext = Path.GetExtension(fileName).ToLowerInvariant();
            if (s_Skipped.Contains(ext)) return null;
            var name = Path.GetFileNameWithoutExtension(fileName);
            // A video is not decoded: its clip knows its name and file.
            if (s_Videos.Contains(ext)) return type.IsAssignableFrom(typeof(Video.VideoClip)) ? new Video.VideoClip { name = name, originalPath = fileName } : null;
            if (s_Images.Contains(ext))
            {
                if (!type.IsAssignableFrom(typeof(Texture2D)) && type != typeof(Sprite)) return null;
                var tex = Texture2D.FromBytes(read(), name);
                if (type != typeof(Sprite)) return tex;
                var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                try { JsonUtility.FromJsonOverwrite(new UTF8Encoding(false).GetString(read()).TrimStart('\uFEFF'), so); }
                catch (ArgumentException e) { Debug.LogError($"{fileName} is not the JSON of a {type.Name}: {e.Message}"); return null; }
                so.name = name;
                return so;
            }
            if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(read(), name);
            return null;
        }
    }
}
