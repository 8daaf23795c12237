// Stand-in for the Tower Defense Toolkit's PathTD: a creep path given by its waypoints, first to last.
using System.Collections.Generic;
using UnityEngine;

public class PathTD : MonoBehaviour
{
    public Transform[] waypoints;

    private List<PathSection> sections;

    // One section per waypoint; a waypoint that is a build platform carries that platform.
    public List<PathSection> GetPath()
    {
        if (sections == null)
        {
            sections = new List<PathSection>();
            foreach (Transform wp in waypoints)
                sections.Add(new PathSection(wp.position, wp.GetComponent<PlatformTD>()));
        }
        return sections;
    }
}
