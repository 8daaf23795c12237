// Stand-in for the Tower Defense Toolkit's PathSection: one stretch of a path, its points and the platform it crosses.
using System.Collections.Generic;
using UnityEngine;

public class PathSection
{
    public PlatformTD platform;

    private List<Vector3> points;

    public PathSection(Vector3 point, PlatformTD p)
    {
        points = new List<Vector3>();
        points.Add(point);
        platform = p;
    }

    public List<Vector3> GetSectionPath()
    {
        return points;
    }

    public int GetPathID()
    {
        return 0;
    }
}
