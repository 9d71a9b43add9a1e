// Stand-in for the engine's textures, sprites, shaders, materials, meshes and fonts: they hold their values and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Buffers.Binary;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20, ETC2_RGB = 45, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9, ARGBFloat = 11, R8 = 16, BGRA32 = 20 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        /// <summary>
        /// Always gives a zero pointer, since no GPU texture exists; Unity returns the native
        /// graphics handle.
        /// </summary>
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain flag is ignored and no mip levels exist; Unity builds mip levels when it is
        /// true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; m_Pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        // The size from a PNG or JPEG header; the pixels are not decoded.
        internal static Texture2D FromBytes(byte[] b, string name)
        {
            var t = new Texture2D(0, 0) { name = name };
            if (!t.LoadImage(b)) t.Reinitialize(0, 0);
            return t;
        }
        public void SetPixels(Color[] colors) => Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        /// <summary>
        /// ReadPixels has an empty body and copies nothing from RenderTexture.active, unlike Unity.
        /// Apply also has an empty body, where Unity uploads to the GPU. Only SetPixels changes
        /// what EncodeToPNG writes.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public bool Reinitialize(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[width * height]; return true; }
        // A real PNG (8-bit RGBA, rows from the top) of the pixels held.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = m_Pixels[y * width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.AsSpan(4).ToArray().Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(tail, crc ^ 0xFFFFFFFF);
            s.Write(tail);
        }
        // Reads the size from a PNG or JPEG header; the pixels are not decoded and stay clear.
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == (byte)'P') { w = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)); h = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)); }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) break;
                    int marker = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8]; break; }
                    i += 2 + len;
                }
            else return false;
            return Reinitialize(w, h);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public static RenderTexture active { get; set; }
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing, whereas Unity hands out
        /// textures from a pool and takes them back on release.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));
        /// <summary>
        /// These are always the four corners of the whole texture, whatever the rect, whereas
        /// Unity's uv follow the sprite's rect and its mesh.
        /// </summary>
        public Vector2[] uv => new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        // pivot is given relative to the rect (0..1) and kept in pixels, as the engine keeps it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        /// <summary>
        /// Any name, known or not, gives a new shader; Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        /// <summary>
        /// Ids are given out from 1 upward, in the order names are first asked for, so the same
        /// name always gives back the same id within a run.
        /// </summary>
        public static int PropertyToID(string name) { lock (s_Ids) { if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1; return id; } }
        internal static string NameOf(int id) { lock (s_Ids) { foreach (var p in s_Ids) if (p.Value == id) return p.Key; } return "#" + id; }
        public static void WarmupAllShaders() { }
    }

    // Property values keyed by name, shared by Material and MaterialPropertyBlock.
    public class PropertyValues
    {
        internal readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        internal T Get<T>(string name, T fallback = default) => m_Values.TryGetValue(name, out var v) && v is T t ? t : fallback;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetFloat(int nameID, float value) => m_Values[Shader.NameOf(nameID)] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void Clear() => m_Values.Clear();
    }

    public sealed class MaterialPropertyBlock : PropertyValues
    {
    }

    public class Material : Object
    {
        readonly PropertyValues m_Props = new PropertyValues();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var p in source.m_Props.m_Values) m_Props.m_Values[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetFloat(string name, float value) => m_Props.SetFloat(name, value);
        public void SetFloat(int nameID, float value) => m_Props.SetFloat(nameID, value);
        public void SetColor(string name, Color value) => m_Props.SetColor(name, value);
        public void SetVector(string name, Vector4 value) => m_Props.SetVector(name, value);
        public void SetTexture(string name, Texture value) => m_Props.SetTexture(name, value);
        public void SetTextureOffset(string name, Vector2 value) => m_Props.SetVector(name + "_ST_Offset", value);
        public Color GetColor(string name) => m_Props.Get(name, Color.white);
        public Texture GetTexture(string name) => m_Props.GetTexture(name);
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
        public int[] triangles { get; set; } = Array.Empty<int>();
        public Vector2[] uv { get; set; } = Array.Empty<Vector2>();
        public Vector2[] uv2 { get; set; } = Array.Empty<Vector2>();
        public Vector3[] normals { get; set; } = Array.Empty<Vector3>();
        public Color[] colors { get; set; } = Array.Empty<Color>();
        public Color32[] colors32 { get; set; } = Array.Empty<Color32>();
        public Bounds bounds { get; set; }
        public void Clear() { vertices = Array.Empty<Vector3>(); triangles = Array.Empty<int>(); uv = Array.Empty<Vector2>(); normals = Array.Empty<Vector3>(); colors = Array.Empty<Color>(); colors32 = Array.Empty<Color32>(); }
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        /// <summary>
        /// The submesh index is ignored, so every call replaces the single triangle list; Unity
        /// keeps a separate list for each submesh.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();
        public void SetTriangles(int[] inTriangles, int submesh) => triangles = inTriangles;
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        public void SetColors(List<Color32> inColors) => colors32 = inColors.ToArray();
        /// <summary>
        /// Every normal is set to Vector3.back whatever the triangles are; Unity computes each
        /// normal from the faces around its vertex.
        /// </summary>
        public void RecalculateNormals() { var n = new Vector3[vertices.Length]; Array.Fill(n, Vector3.back); normals = n; }
        public void MarkDynamic() { }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}
