// Stand-in for the camera-path plug-in's ORPath: a path through its child transforms (in child order),
// with cue points at fractions (0..1) of its length.
using System.Collections.Generic;
using UnityEngine;

public class ORPath : MonoBehaviour
{
    /// <summary>Where the cue points sit, as fractions of the path length, in cue index order.</summary>
    public float[] cuePoints;

    /// <summary>The waypoint positions now (the path moves with its object).</summary>
    public List<Vector3> GetWaypoints()
    {
        List<Vector3> points = new List<Vector3>();
        foreach (Transform t in transform)
            points.Add(t.position);
        return points;
    }

    /// <summary>The point at fraction f (0..1) of the path length.</summary>
    public Vector3 GetPoint(float f)
    {
        List<Vector3> points = GetWaypoints();
        if (points.Count == 0)
            return transform.position;
        float total = 0f;
        for (int i = 1; i < points.Count; i++)
            total += Vector3.Distance(points[i - 1], points[i]);
        float left = Mathf.Clamp(f, 0f, 1f) * total;
        for (int i = 1; i < points.Count; i++)
        {
            float len = Vector3.Distance(points[i - 1], points[i]);
            if (left <= len && len > 0f)
                return points[i - 1] + (points[i] - points[i - 1]) * (left / len);
            left -= len;
        }
        return points[points.Count - 1];
    }
}
