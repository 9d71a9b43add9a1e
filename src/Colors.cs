using UnityEngine;

public static class Colors
{
    /// <summary>
    /// The same colour with another alpha, e.g. for the start or end of a fade.
    /// </summary>
    public static Color WithA(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }
}
