// Stand-in for NGUI's UIWidget: the base of the drawn widgets, holding their colour.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    /// <summary>Rounds the widget's position and size to whole pixels.</summary>
    public void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), p.z);
        Vector3 s = transform.localScale;
        transform.localScale = new Vector3(System.Math.Max(1f, (float)System.Math.Round(s.x)), System.Math.Max(1f, (float)System.Math.Round(s.y)), s.z);
    }
}
