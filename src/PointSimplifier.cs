/*
 * Thins lists of Vector3 points. A recursive Ramer-Douglas-Peucker pass keeps only points that
 * stray from a chord by at least a precision, and a corner filter keeps points where the heading
 * turns by more than an angle. Line distances use x and y only, ignoring z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Good stuff for simplifying node lists
// https://www.codeproject.com/Articles/1190902/Ramer-Douglas-Peucker-Line-simplification-Algorit

public class PointSimplifier
{
    //Ramer-Douglas-Peucker algorithm
    public static List<Vector3> RamerDouglasPeucker(List<Vector3> pointList, float precision, int startPosition = 0, int endPosition = -1)
    {
        float highest_distance = 0;
        int highestdist_index = -1;
        List<Vector3> outPoints = new List<Vector3>();
        
        // The end position may not be set, we'll set it to the end of the list
        if (endPosition < 0)
        {
            // A negative end means the whole list; a one-point list then comes back with that
            // point twice.
            endPosition = pointList.Count - 1;
        }

        for (int i = startPosition; i < endPosition; i++)
        {
            float dist = PerpendicularDistance(pointList[i], pointList[startPosition], pointList[endPosition]);
            if (dist > highest_distance)
            {
                highestdist_index = i;
                highest_distance = dist;//set max distance
            }
        }

        // A split needs a farthest point past the start at least precision away. Example:
        // (0,0),(1,1),(2,0) with precision 0.5 splits at (1,1), distance 1, keeping all three;
        // precision 2 keeps only the ends.
        if (highestdist_index > startPosition && highest_distance >= precision)
        {
            List<Vector3> recResults1;
            List<Vector3> recResults2;
            recResults1 = RamerDouglasPeucker(pointList, precision, highestdist_index, endPosition);
            recResults2 = RamerDouglasPeucker(pointList, precision, startPosition, highestdist_index);
            // The split point ends the first half and starts the second, so one copy is removed
            // before joining.
            recResults1.RemoveAt(0);
            recResults2.AddRange(recResults1);
            outPoints = recResults2;

        }
        else//no points are bigger than epsilon, draw a line beewen intial and final point
        {
            outPoints.Add(pointList[startPosition]);
            outPoints.Add(pointList[endPosition]);
        }
        return outPoints;
    }

    private static float PointDistance(Vector3 point1, Vector3 point2)
    {
        float ydist = point1.x - point2.x;
        float xdist = point1.y - point2.y;
        return (float) Math.Sqrt(ydist * ydist + xdist * xdist);
    }

    private static float AngularCoefficient(Vector3 point1, Vector3 point2)
    {
        float ydist = point1.y - point2.y;
        float xdist = point1.x - point2.x;
        if(xdist == 0) 
            xdist = 0.0001f; 
        return ydist / xdist;
    }

    private static float YIntercept(Vector3 point, float angularCoef)
    {
        return point.y - angularCoef * point.x;
    }

    private static float PerpendicularDistance(Vector3 point, Vector3 lineStartPoint, Vector3 lineEndPoint)
    {
        float distance = 0,length=1;
        float angularCoef;
        float lineYIntercept;


        // A vertical chord has no finite slope, so the distance is just the horizontal gap.
        if (lineStartPoint.x == lineEndPoint.x) // Ugly fix for vertical lines
        { 
            distance = Math.Abs(point.x - lineStartPoint.x);
        }
        else
        {
            angularCoef = AngularCoefficient(lineStartPoint, lineEndPoint);
            lineYIntercept = YIntercept(lineStartPoint, angularCoef);
            
            // For the line y = m x + b the distance is |m x - y + b| divided by the square root of
            // m squared plus one.
            distance = Math.Abs(angularCoef * point.x - point.y + lineYIntercept);
            length = (float) Math.Sqrt(angularCoef * angularCoef + 1);
        }
        
        return distance / length;
    }
    
    public static List<Vector3> FindCorners(List<Vector3> waypoints, float angle)
    {
        List<Vector3> corners = new List<Vector3>();
        if (waypoints.Count < 2)
        {
            return corners;
        }

        corners.Add(waypoints[0]);
        // The first two waypoints are always kept, since no turn can be measured before the third.
        corners.Add(waypoints[1]);
        
        for (int i = 2; i < waypoints.Count; i++)
        {
            Vector3 vec1 = waypoints[i] - waypoints[i - 1];
            Vector3 vec2 = waypoints[i-1] - waypoints[i - 2];
            
            
            // SignedAngle gives degrees from -180 to 180, and the sign is dropped below; a
            // right-angle turn gives 90, kept when angle is 45.
            float cross = Vector3.SignedAngle(vec1, vec2, Vector3.forward);
            
            
            if (Math.Abs(cross) > angle)
            {
                corners.Add(waypoints[i]);
            }
            // Every measured angle is written to the Unity log.
            Debug.Log("Last angle: " + cross.ToString());
        }
        
        
        
        return corners;
    }
    
    
}
