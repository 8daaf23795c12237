using UnityEngine;

/// <summary>
/// Battle-time effects of the barracks ("bingying") tech line: more soldier HP and faster respawn
/// per level, and joined barracks from unionLevel on. Nothing applies while the line is unlearned.
/// </summary>
public class TechnicManager : MonoBehaviour
{
    public static TechnicManager _instance;

    public float hpPercentPerLevel = 10f;

    public float spawnTimePerLevel = 1f;

    public int unionLevel = 3;

    void Awake()
    {
        _instance = this;
    }

    int BarrackLevel()
    {
        return PlayerData._intance.technic["bingying"].level;
    }

    public float AddWarriorHPPercent(UnitHeroTower tower)
    {
        return BarrackLevel() * hpPercentPerLevel;
    }

    public float ReduceWarriorSpawnTime(UnitHeroTower tower)
    {
        return BarrackLevel() * spawnTimePerLevel;
    }

    public bool BarrackCanUnion(UnitHeroTower tower)
    {
        return BarrackLevel() >= unionLevel;
    }
}
