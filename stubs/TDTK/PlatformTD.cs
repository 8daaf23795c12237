// Stand-in for the Tower Defense Toolkit's PlatformTD: a build position; its node graph is the walkable points on it.
using System.Collections.Generic;
using UnityEngine;

public class PlatformTD : MonoBehaviour
{
    public List<Vector3> GetNodeGraph()
    {
        List<Vector3> nodes = new List<Vector3>();
        nodes.Add(transform.position);
        return nodes;
    }
}
