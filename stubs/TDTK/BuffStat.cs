// Stand-in for the Tower Defense Toolkit's BuffStat: what a support unit's aura adds to the allies in range.
using System;

[Serializable]
public class BuffStat
{
    public int buffID;
    public float damageBuff;    // fraction added to damage
    public float rangeBuff;     // fraction added to range
    public float cooldownBuff;  // fraction taken off the cooldown
    public float regenHP;       // HP per second
}
