// Stand-in for the Tower Defense Toolkit's TowerStat: what a tower has at one level.
using System;
using UnityEngine;

[Serializable]
public class TowerStat
{
    public int cost;            // gold to build (level 1) or to reach this level
    public float damage;
    public float range = 5f;
    public float cooldown = 1f;
    // Textures of the "U+n" buttons shown for a tower at this level, in button order.
    public Texture2D[] overrideLevelActiveTex;
    public Texture2D[] overrideLevelInActiveTex;
}
