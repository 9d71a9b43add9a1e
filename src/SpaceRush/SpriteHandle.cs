namespace SpaceRush
{
    /// <summary>
    /// Points at one sprite: the sprite collection (spritesheet) and the sprite's index in it.
    /// </summary>
    public struct SpriteHandle
    {
        public tk2dSpriteCollectionData spritesheet;
        public int spriteIndex;

        public SpriteHandle(tk2dSpriteCollectionData spritesheet, int spriteIndex)
        {
            this.spritesheet = spritesheet;
            this.spriteIndex = spriteIndex;
        }
    }
}
