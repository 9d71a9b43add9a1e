using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    [Serializable]
    public class ExoSkeletonDataAssetAnimationEventOverrideFrame {
        public int frame;
        public List<string> eventIds;
    }

    /// <summary>
    /// Groups per-frame event id lists under one animationId.
    /// </summary>
    [Serializable]
    public class ExoSkeletonDataAssetAnimationEventOverride {
        public string animationId;
        public List<ExoSkeletonDataAssetAnimationEventOverrideFrame> frames;
    }

    [Serializable]
    public class ExoSkeletonDataAssetSubAnimationOverride {
        public string animationId;
        public string sourceAnimationId;
        public int startFrame;
        public int endFrame;
        public bool loopsByDefault;
    }

    /// <summary>
    /// Plain holder with a name and an animation array. Unlike the types above, it is not marked
    /// Serializable.
    /// </summary>
    public class ExoSkeletonDataAssetCloneTest {
        public string name;
        public Animation[] animations;
    }

    /// <summary>
    /// A skeleton exported from Flash: its part sprites (all on one texture) and its animations.
    /// </summary>
    public class ExoSkeletonDataAsset : ScriptableObject {
        /// <summary>
        /// Folder the part sprites were imported from; only shown in messages.
        /// </summary>
        public string spritesPath;
        public List<Sprite> partSprites;
        public Animation[] animations;

        /// <summary>
        /// Builds a fresh part per sprite, in partSprites order, so the caller may edit them. The
        /// quad covers the sprite's bounds and samples its uv rectangle.
        /// </summary>
        public List<Part> LoadParts() {
            var parts = new List<Part>(partSprites.Count);
            foreach (var sprite in partSprites) {
                var bounds = sprite.bounds;
                var uvMin = new Vector2(float.MaxValue, float.MaxValue);
                var uvMax = new Vector2(float.MinValue, float.MinValue);
                foreach (var uv in sprite.uv) {
                    uvMin = new Vector2(Mathf.Min(uvMin.x, uv.x), Mathf.Min(uvMin.y, uv.y));
                    uvMax = new Vector2(Mathf.Max(uvMax.x, uv.x), Mathf.Max(uvMax.y, uv.y));
                }
                parts.Add(new Part {
                    name = sprite.name,
                    color = new Color32(255, 255, 255, 255),
                    triangles = new[] { 0, 1, 2, 2, 1, 3 },
                    vertices = new[] {
                        new Vector2(bounds.min.x, bounds.max.y), new Vector2(bounds.max.x, bounds.max.y),
                        new Vector2(bounds.min.x, bounds.min.y), new Vector2(bounds.max.x, bounds.min.y)
                    },
                    uvs = new[] {
                        new Vector2(uvMin.x, uvMax.y), new Vector2(uvMax.x, uvMax.y),
                        new Vector2(uvMin.x, uvMin.y), new Vector2(uvMax.x, uvMin.y)
                    }
                });
            }
            return parts;
        }
    }
}
