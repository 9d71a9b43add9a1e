/*
 * Double-precision 2D point with implicit conversions to and from Unity vectors. Converting from a
 * Vector3 drops z, converting to a Vector3 sets z to 0, and converting back to Unity types narrows
 * each coordinate from double to float.
 */
using UnityEngine;

namespace Elrizo.Battlechest.Common.Hexes
{
public struct Point
{
    public readonly double x;
    public readonly double y;
    public Point(double x, double y) { this.x = x; this.y = y; }

    public static implicit operator Point(Vector2 x) => new Point(x.x, x.y);
    public static implicit operator Point(Vector3 x) => new Point(x.x, x.y);
    
    public static implicit operator Vector3(Point x) => new Vector3((float) x.x, (float) x.y, 0);
    public static implicit operator Vector2(Point x) => new Vector2((float) x.x, (float) x.y);
}
}
