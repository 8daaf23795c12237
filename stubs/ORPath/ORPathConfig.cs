// Stand-in for the camera-path plug-in's ORPathConfig: the timing of the path on its GameObject.
using UnityEngine;

public class ORPathConfig : MonoBehaviour
{
    /// <summary>Seconds (scaled time) a navigation takes along the path.</summary>
    public float duration = 3f;

    // Camera-effect timing the game writes for boss shots; no effect is drawn here.
    public float effectDelay;
    public float effectLength;
    public float effectPeek;
}
