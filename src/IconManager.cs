using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editor icons that mark GameObjects in the scene view: a coloured label, a coloured shape or
/// a texture. Each object holds at most one icon; setting another replaces it.
/// </summary>
public static class IconManager
{
    public enum LabelIcon
    {
        None = -1,
        Gray = 0,
        Blue,
        Teal,
        Green,
        Yellow,
        Orange,
        Red,
        Purple
    }

    public enum Icon
    {
        None = -1,
        CircleGray = 0,
        CircleBlue,
        CircleTeal,
        CircleGreen,
        CircleYellow,
        CircleOrange,
        CircleRed,
        CirclePurple,
        DiamondGray,
        DiamondBlue,
        DiamondTeal,
        DiamondGreen,
        DiamondYellow,
        DiamondOrange,
        DiamondRed,
        DiamondPurple
    }

    private static readonly Dictionary<GameObject, object> icons = new Dictionary<GameObject, object>();

    public static void SetIcon(GameObject gObj, LabelIcon icon)
    {
        icons[gObj] = icon;
    }

    public static void SetIcon(GameObject gObj, Icon icon)
    {
        icons[gObj] = icon;
    }

    public static void SetIcon(GameObject gObj, Texture2D texture)
    {
        icons[gObj] = texture;
    }

    public static void RemoveIcon(GameObject gObj)
    {
        icons.Remove(gObj);
    }
}
