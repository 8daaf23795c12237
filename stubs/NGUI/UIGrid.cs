// Stand-in for NGUI's UIGrid: lays its active children out in a row or column of fixed-size cells.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    /// <summary>Active children, in child order, go to cells 0, 1, 2...; inactive ones are skipped.</summary>
    public void Reposition()
    {
        int cell = 0;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf)
                continue;
            float z = t.localPosition.z;
            if (arrangement == Arrangement.Horizontal)
                t.localPosition = new Vector3(cellWidth * cell, 0f, z);
            else
                t.localPosition = new Vector3(0f, -cellHeight * cell, z);
            cell++;
        }
    }
}
