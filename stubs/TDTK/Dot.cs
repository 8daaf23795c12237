// Stand-in for the Tower Defense Toolkit's Dot: damage over time, a tick every interval for the duration.
using System;

[Serializable]
public class Dot
{
    public float damage;        // per tick
    public float duration;
    public float interval = 1f;

    public int GetTickCount()
    {
        if (interval <= 0)
            return 0;
        return (int)(duration / interval);
    }

    public float GetTotalDamage()
    {
        return damage * GetTickCount();
    }
}
