/*
 * Converts in both directions between SpriteHandle, which pairs a spritesheet collection with a
 * sprite index, and tk2d sprites and animation frames.
 */
namespace SpaceRush
{
    public static class tk2dSpriteSpriteHandleExtensionMethods
    {
        public static void SetSprite(this tk2dBaseSprite sprite, SpriteHandle handle)
        {
            sprite.SetSprite(handle.spritesheet, handle.spriteIndex);
        }

        public static SpriteHandle GetSpriteHandle(this tk2dBaseSprite sprite)
        {
            return new SpriteHandle(sprite.Collection, sprite.spriteId);
        }

        /// <summary>
        /// Both fields are written, so the frame's sprite id always refers to the handle's own
        /// collection.
        /// </summary>
        public static void SetSpriteHandle(this tk2dSpriteAnimationFrame animationFrame, SpriteHandle handle)
        {
            animationFrame.spriteCollection = handle.spritesheet;
            animationFrame.spriteId = handle.spriteIndex;
        }

        public static SpriteHandle GetSpriteHandle(this tk2dSpriteAnimationFrame animationFrame)
        {
            return new SpriteHandle(animationFrame.spriteCollection, animationFrame.spriteId);
        }
    }
}
