/*
 * Accepts a touch inside any listed sprite's world bounds grown by extraArea; Expand adds the
 * amount to the size, so 0.5 widens each side by 0.25, and an empty list accepts nothing.
 */
using UnityEngine;

namespace Elrizo.Legends.Touch
{
    public class SpriteTouchEvaluator : TouchEvaluator
    {
        public float extraArea;

        public System.Collections.Generic.List<SpriteRenderer> sprites;

        public override bool EvaluateTouch(Vector2 touchPosition)
        {
            foreach (var sprite in sprites)
            {
                var bounds = sprite.bounds;
                bounds.Expand(extraArea);
                if (bounds.Contains(touchPosition))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
