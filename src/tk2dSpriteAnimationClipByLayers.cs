/// <summary>
/// An animation clip of a sprite made of stacked layers: frames[frame][layer] is the frame that
/// the layer shows at that step.
/// </summary>
public class tk2dSpriteAnimationClipByLayers
{
    public tk2dSpriteAnimationFrame[][] frames;
}
