using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DebugDrawer
{
    /// <summary>
    /// Draws a path.
    /// </summary>
    /// <param name="points">The points that make up the path</param>
    /// <param name="origin">Origin from whom the points are calculated</param>
    /// <param name="name">Debug Name of the spawned gameobject</param>
    public static GameObject DrawPath(List<Vector3> points, Vector3 origin, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.position = origin;
        var lr = go.AddComponent<LineRenderer>();
        lr.material = new Material(Shader.Find("Particles/Additive"));
        lr.startWidth = 0.01f;
        lr.endWidth = 0.02f;
        // The point count must be set before SetPositions, or extra points are dropped.
        lr.positionCount = points.Count;
        lr.SetPositions(points.ToArray());

        Debug.LogFormat("Creating PathDebug: {0}", string.Join(",", points.Select(arg => $"{{{arg.x},{arg.y}}}").ToArray()));

        return go;
    }
}
