    /// <summary>
    /// Layered sprite set up with a layer count; frames are set and layers toggled or read by
    /// number.
    /// </summary>
    public interface
    tk2dSpriteByLayersInterface
    {
        void Init(int layerCount);
        void SetFrame(tk2dSpriteAnimationClipByLayers clipByLayers, int frame);
        void SetLayerActive(int layerNumber, bool enabled);
        bool IsLayerActive(int layerNumber);
        tk2dBaseSprite GetLayerSprite(int layerNumber);
    }
