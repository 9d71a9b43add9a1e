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
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum SpriteMeshType { FullRect, Tight }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
        public Vector2 texelSize => new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f);
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; }
        public int mipmapCount => 1;
        public bool isReadable => true;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; m_Pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); Array.Fill(t.m_Pixels, Color.white); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); Array.Fill(t.m_Pixels, Color.black); return t; } }

        // The size from a PNG or JPEG header; the pixels are not decoded.
        internal static Texture2D FromBytes(byte[] b, string name)
        {
            var t = new Texture2D(0, 0) { name = name };
            if (!t.LoadImage(b)) t.Reinitialize(0, 0);
            return t;
        }

        public Color GetPixel(int x, int y) => m_Pixels.Length == 0 ? Color.clear : m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) => Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public Color32[] GetPixels32() => Array.ConvertAll(m_Pixels, c => (Color32)c);
        public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Reinitialize(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[width * height]; return true; }
        public bool Resize(int width, int height) => Reinitialize(width, height);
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
        public int antiAliasing { get; set; } = 1;
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));
        public Vector2[] uv => new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
        public Vector2[] vertices { get { var b = bounds; return new Vector2[] { new Vector2(b.min.x, b.max.y), b.max, new Vector2(b.max.x, b.min.y), b.min }; } }
        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };
        public bool packed => false;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        // pivot is given relative to the rect (0..1) and kept in pixels, as the engine keeps it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { lock (s_Ids) { if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1; return id; } }
        internal static string NameOf(int id) { lock (s_Ids) { foreach (var p in s_Ids) if (p.Value == id) return p.Key; } return "#" + id; }
        public static void WarmupAllShaders() { }
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;
    }

    // Property values keyed by name, shared by Material and MaterialPropertyBlock.
    public class PropertyValues
    {
        internal readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        internal T Get<T>(string name, T fallback = default) => m_Values.TryGetValue(name, out var v) && v is T t ? t : fallback;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetFloat(int nameID, float value) => m_Values[Shader.NameOf(nameID)] = value;
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetInt(int nameID, int value) => m_Values[Shader.NameOf(nameID)] = (float)value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetColor(int nameID, Color value) => m_Values[Shader.NameOf(nameID)] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetVector(int nameID, Vector4 value) => m_Values[Shader.NameOf(nameID)] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public void SetTexture(int nameID, Texture value) => m_Values[Shader.NameOf(nameID)] = value;
        public void SetMatrix(string name, Matrix4x4 value) => m_Values[name] = value;
        public void SetFloatArray(string name, float[] values) => m_Values[name] = values;
        public float GetFloat(string name) => Get(name, 0f);
        public float GetFloat(int nameID) => GetFloat(Shader.NameOf(nameID));
        public int GetInt(string name) => (int)Get(name, 0f);
        public Color GetColor(string name) => Get(name, Color.clear);
        public Color GetColor(int nameID) => GetColor(Shader.NameOf(nameID));
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void Clear() => m_Values.Clear();
    }

    public sealed class MaterialPropertyBlock : PropertyValues
    {
        public bool isEmpty => m_Values.Count == 0;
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
        public Vector2 mainTextureOffset { get => GetVector("_MainTex_ST_Offset"); set => SetVector("_MainTex_ST_Offset", value); }
        public Vector2 mainTextureScale { get => m_Props.Get("_MainTex_ST_Scale", (Vector4)Vector2.one); set => SetVector("_MainTex_ST_Scale", value); }
        public string[] shaderKeywords { get => new List<string>(m_Keywords).ToArray(); set { m_Keywords.Clear(); m_Keywords.UnionWith(value); } }

        public bool HasProperty(string name) => m_Props.m_Values.ContainsKey(name);
        public bool HasProperty(int nameID) => HasProperty(Shader.NameOf(nameID));
        public void SetFloat(string name, float value) => m_Props.SetFloat(name, value);
        public void SetFloat(int nameID, float value) => m_Props.SetFloat(nameID, value);
        public void SetInt(string name, int value) => m_Props.SetInt(name, value);
        public void SetInt(int nameID, int value) => m_Props.SetInt(nameID, value);
        public void SetColor(string name, Color value) => m_Props.SetColor(name, value);
        public void SetColor(int nameID, Color value) => m_Props.SetColor(nameID, value);
        public void SetVector(string name, Vector4 value) => m_Props.SetVector(name, value);
        public void SetVector(int nameID, Vector4 value) => m_Props.SetVector(nameID, value);
        public void SetTexture(string name, Texture value) => m_Props.SetTexture(name, value);
        public void SetTexture(int nameID, Texture value) => m_Props.SetTexture(nameID, value);
        public void SetMatrix(string name, Matrix4x4 value) => m_Props.SetMatrix(name, value);
        public void SetTextureOffset(string name, Vector2 value) => m_Props.SetVector(name + "_ST_Offset", value);
        public Vector2 GetTextureOffset(string name) => m_Props.GetVector(name + "_ST_Offset");
        public void SetTextureScale(string name, Vector2 value) => m_Props.SetVector(name + "_ST_Scale", value);
        public void SetFloatArray(string name, float[] values) => m_Props.SetFloatArray(name, values);
        public float GetFloat(string name) => m_Props.GetFloat(name);
        public float GetFloat(int nameID) => m_Props.GetFloat(nameID);
        public int GetInt(string name) => m_Props.GetInt(name);
        public Color GetColor(string name) => m_Props.Get(name, Color.white);
        public Color GetColor(int nameID) => GetColor(Shader.NameOf(nameID));
        public Vector4 GetVector(string name) => m_Props.GetVector(name);
        public Texture GetTexture(string name) => m_Props.GetTexture(name);
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var p in mat.m_Props.m_Values) m_Props.m_Values[p.Key] = p.Value; }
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
        public int vertexCount => vertices.Length;
        public int subMeshCount { get; set; } = 1;
        public void Clear() { vertices = Array.Empty<Vector3>(); triangles = Array.Empty<int>(); uv = Array.Empty<Vector2>(); normals = Array.Empty<Vector3>(); colors = Array.Empty<Color>(); colors32 = Array.Empty<Color32>(); }
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();
        public void SetTriangles(int[] inTriangles, int submesh) => triangles = inTriangles;
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();
        public void SetColors(List<Color32> inColors) => colors32 = inColors.ToArray();
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { var n = new Vector3[vertices.Length]; Array.Fill(n, Vector3.back); normals = n; }
        public void RecalculateTangents() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public int fontSize { get; set; } = 16;
        public bool dynamic => true;
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
        public bool HasCharacter(char c) => true;
    }
}
