using UnityEngine;

/// <summary>
/// One touch (or mouse press) as the touch behaviours see it: its id and where it is, on screen
/// and in the world.
/// </summary>
public class IronTouch
{
    public int fingerId;
    public Vector2 screenPosition;
    public Vector2 worldPosition;

    public IronTouch(int fingerId, Vector2 screenPosition, Vector2 worldPosition)
    {
        this.fingerId = fingerId;
        this.screenPosition = screenPosition;
        this.worldPosition = worldPosition;
    }
}
