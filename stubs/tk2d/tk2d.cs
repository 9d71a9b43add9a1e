// Stand-in for 2D Toolkit (tk2d): sprite collections built at run time from an atlas, sprites that show one of their definitions, and animation frames.
using UnityEngine;

public class tk2dSpriteCollectionSize
{
    public float pixelsPerMeter;

    public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
    {
        return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter };
    }
}

// One sprite of a collection: its name, material and local bounds in world units.
public class tk2dSpriteDefinition
{
    public string name;
    public Material material;
    public Bounds bounds;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
}

public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData Collection { get; private set; }
    public int spriteId { get; private set; }
    public Color color { get; set; } = Color.white;

    public void SetSprite(tk2dSpriteCollectionData collection, int spriteId)
    {
        Collection = collection;
        this.spriteId = spriteId;
    }

    // Bounds in the sprite's local space; empty when it shows no sprite.
    public Bounds GetBounds()
    {
        if (Collection == null || spriteId < 0 || spriteId >= Collection.spriteDefinitions.Length) return new Bounds(Vector3.zero, Vector3.zero);
        return Collection.spriteDefinitions[spriteId].bounds;
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}

namespace tk2dRuntime
{
    public static class SpriteCollectionGenerator
    {
        // regions: each sprite's rectangle in the atlas (pixels); trimRects: its place (x, y) and full frame size within the original image;
        // anchors: the pivot within the frame (pixels); rotated: stored turned by 90 degrees in the atlas.
        public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Vector2 textureDimensions, string[] names, Rect[] regions, Rect[] trimRects, Vector2[] anchors, bool[] rotated)
        {
            var data = new GameObject("SpriteCollection").AddComponent<tk2dSpriteCollectionData>();
            var material = new Material(Shader.Find("tk2d/BlendVertexColor")) { mainTexture = texture };
            var ppm = size.pixelsPerMeter > 0f ? size.pixelsPerMeter : 1f;
            data.spriteDefinitions = new tk2dSpriteDefinition[names.Length];
            for (var i = 0; i < names.Length; i++)
            {
                var w = rotated[i] ? regions[i].height : regions[i].width;
                var h = rotated[i] ? regions[i].width : regions[i].height;
                var min = new Vector3((trimRects[i].x - anchors[i].x) / ppm, (anchors[i].y - trimRects[i].y - h) / ppm, 0f);
                var extent = new Vector3(w / ppm, h / ppm, 0f);
                data.spriteDefinitions[i] = new tk2dSpriteDefinition { name = names[i], material = material, bounds = new Bounds(min + extent * 0.5f, extent) };
            }
            return data;
        }
    }
}
