// Stand-in for NGUI's UIGrid: lays its active children out in a row of fixed-size cells.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    /// <summary>Active children, in child order, go to cells 0, 1, 2...; inactive ones are skipped.</summary>
    public void Reposition()
    {
        int cell = 0;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf)
                continue;
            t.localPosition = new Vector3(cellWidth * cell, 0f, t.localPosition.z);
            cell++;
        }
    }
}
