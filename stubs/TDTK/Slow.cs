// Stand-in for the Tower Defense Toolkit's Slow: a move-speed slow for a time.
using System;

[Serializable]
public class Slow
{
    public float duration;
    public float slowFactor;    // fraction of the speed taken away, 0..1
}
