// Stand-in for a 2D spline plug-in's component: control points in local space, a Catmull-Rom curve through them, sampled into a path.
using System.Collections.Generic;
using UnityEngine;

public class Spline2DComponent : MonoBehaviour
{
    public List<Vector2> points = new List<Vector2>();
    public int samplesPerSegment = 10;

    public int Count => points.Count;

    public Vector2 GetPoint(int index) => points[index];

    public void SetPoint(int index, Vector2 point) => points[index] = point;

    // t runs from 0 (first point) to 1 (last point), each segment taking an equal share.
    public Vector2 Interpolate(float t)
    {
        if (points.Count == 0) return Vector2.zero;
        if (points.Count == 1) return points[0];
        int segments = points.Count - 1;
        float f = Mathf.Clamp01(t) * segments;
        int i = Mathf.Min((int)f, segments - 1);
        float u = f - i;
        Vector2 p0 = points[Mathf.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Mathf.Min(i + 2, segments)];
        float u2 = u * u, u3 = u2 * u;
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
    }

    // The curve in world space: local points offset by origin, from the first point to the last.
    public Vector3[] CalculateCurvePath(Vector3 origin)
    {
        if (points.Count < 2) return points.ConvertAll(p => (Vector3)p + origin).ToArray();
        int n = (points.Count - 1) * samplesPerSegment;
        var path = new Vector3[n + 1];
        for (int k = 0; k <= n; k++)
        {
            path[k] = (Vector3)Interpolate((float)k / n) + origin;
        }
        return path;
    }
}
