using UnityEngine;

/// <summary>
/// Inspector settings of a knock-back effect: rolled per hit with chance, on one target or an area.
/// </summary>
[System.Serializable]
public class HitBack
{
    public bool AOE;

    public float duration;

    public float aoeRadius;

    public float chance;

    public bool IsApplicable()
    {
        return Random.Range(0f, 1f) < chance;
    }
}
