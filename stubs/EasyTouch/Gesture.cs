// Stand-in for the touch-gesture plug-in's Gesture: what one gesture event reports.
using UnityEngine;

public class Gesture
{
    /// <summary>Fingers down.</summary>
    public int touchCount;

    /// <summary>Finger movement this frame, in pixels.</summary>
    public Vector2 deltaPosition;

    /// <summary>Change of the distance between two fingers this frame, in pixels (positive).</summary>
    public float deltaPinch;

    /// <summary>Rotation of the line between two fingers this frame, in degrees.</summary>
    public float twistAngle;
}
