using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceRush
{
    /// <summary>
    /// Anchor points, in meters, of sprites whose anchor is not their centre, keyed by the sprite
    /// name without its frame suffix.
    /// </summary>
    [CreateAssetMenu(fileName = "SpriteAnchorDB", menuName = "SpaceRush/SpriteAnchorDB")]
    public class SpriteAnchorDB : ScriptableObject
    {
        [Serializable]
        public class SpriteAnchor
        {
            public string spriteName;
            public Vector2 anchor;
        }

        public List<SpriteAnchor> anchors = new List<SpriteAnchor>();

        /// <summary>
        /// The first entry with the name wins; no entry gives false and a zero anchor.
        /// </summary>
        public bool TryGetAnchor(string spriteName, out Vector2 anchor)
        {
            foreach (var entry in anchors)
            {
                if (entry.spriteName == spriteName)
                {
                    anchor = entry.anchor;
                    return true;
                }
            }
            anchor = Vector2.zero;
            return false;
        }
    }
}
