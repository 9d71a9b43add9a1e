// Stand-in for TextMesh Pro's text components: they hold their text, font, size and layout settings and count the visible characters; nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum HorizontalAlignmentOptions { Left = 1, Right = 4 }

    // Low byte: horizontal (1 left, 2 centre, 4 right); high byte: vertical.
    public enum TextAlignmentOptions { Center = 514 }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tags = new Regex("<[^>]*>");

        string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set { m_Text = value ?? ""; SetVerticesDirty(); }
        }

        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public bool isRightToLeftText { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public Vector4 margin { get; set; }
        public Color outlineColor { get; set; } = Color.black;

        public TextAlignmentOptions alignment { get; set; } = (TextAlignmentOptions)0x101;

        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => (HorizontalAlignmentOptions)((int)alignment & 0xFF);
            set => alignment = (TextAlignmentOptions)(((int)alignment & ~0xFF) | (int)value);
        }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        // Laid out on the next ForceMeshUpdate, as the text mesh is.
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void ForceMeshUpdate()
        {
            // Removes every <...> span, while TextMesh Pro strips only the rich-text tags it
            // recognises and shows other angle-bracket text.
            var visible = Tags.Replace(m_Text, "");
            var count = 0;
            // Skips whitespace; TextMesh Pro's characterCount also counts spaces and line breaks,
            // marking them not visible in its characterInfo array, which this stub lacks.
            foreach (var c in visible)
                if (!char.IsWhiteSpace(c)) count++;
            textInfo.characterCount = count;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    // The world-space text, drawn by a mesh renderer.
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text { }

    public class TMP_FontAsset : ScriptableObject
    {
        public int atlasWidth { get; set; }
        public int atlasHeight { get; set; }
        public int atlasPadding { get; set; }
        public Texture2D atlasTexture { get; set; }
        public Material material { get; set; }
    }

    public class TMP_SpriteCharacter
    {
        public string name;
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
        public List<TMP_SpriteCharacter> spriteCharacterTable { get; } = new List<TMP_SpriteCharacter>();
    }

    // Shader property ids of the TextMesh Pro materials.
    public static class ShaderUtilities
    {
        public static readonly int ID_TextureWidth = Shader.PropertyToID("_TextureWidth");
        public static readonly int ID_TextureHeight = Shader.PropertyToID("_TextureHeight");
        public static readonly int ID_GradientScale = Shader.PropertyToID("_GradientScale");
    }

    public static class TMP_Settings
    {
        public static TMP_SpriteAsset defaultSpriteAsset { get; set; } = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
    }
}
