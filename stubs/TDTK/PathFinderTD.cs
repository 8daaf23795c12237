// Stand-in for the Tower Defense Toolkit's PathFinderTD: finds a way across a platform and hands it to a callback.
using System.Collections.Generic;
using UnityEngine;

public class PathFinderTD
{
    public delegate void SetPathCallback(List<Vector3> path);

    // A platform here is open ground (one node per build position), so the way is straight.
    public static void GetPath(Vector3 from, Vector3 to, List<Vector3> graph, SetPathCallback callback)
    {
        List<Vector3> path = new List<Vector3>();
        path.Add(from);
        path.Add(to);
        callback(path);
    }
}
