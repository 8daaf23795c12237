// Stand-in for the Tower Defense Toolkit's UnitTower: a tower with stats per level that shoots creeps in range, and is built, upgraded and sold.
using System.Collections.Generic;
using UnityEngine;

public class UnitTower : Unit
{
    public _TowerClass towerClass;
    public _TargetMode targetMode = _TargetMode.Both;
    public Texture icon;        // build icon when affordable
    public Texture iconBW;      // build icon when not
    public GameObject shootObject;  // projectile prefab (none = instant hit)
    public Transform shootPoint;

    // Level 1 is baseStat, level n is upgradeStat[n-2].
    public TowerStat baseStat = new TowerStat();
    public List<TowerStat> upgradeStat = new List<TowerStat>();

    private const float sellRatio = 0.5f;

    private bool built;
    private int level = 1;
    private int spentCost;
    private float damageBonus;
    private Unit target;
    private float nextShotTime;

    public int maxLevel
    {
        get { return 1 + upgradeStat.Count; }
    }

    // Placed on the map at level 1 (the builder spends the cost).
    public void Build()
    {
        built = true;
        level = 1;
        spentCost = baseStat.cost;
        damageBonus = 0;
        gameObject.layer = LayerManager.LayerTower();
    }

    public override void Update()
    {
        base.Update();
        if (!built || towerClass == _TowerClass.Barrack)
            return;

        float range = GetRange();
        if (target != null && (target.dead || !target.thisObj.activeInHierarchy
            || Vector3.Distance(thisT.position, target.thisT.position) > range))
            target = null;
        if (target == null)
            target = FindTarget(range);
        if (target == null || Time.time < nextShotTime)
            return;

        nextShotTime = Time.time + GetCurrentStat().cooldown;
        if (shootObject != null)
        {
            Transform sp = shootPoint != null ? shootPoint : thisT;
            GameObject obj = ObjectPoolManager.Spawn(shootObject, sp.position, sp.rotation);
            obj.GetComponent<ShootObject>().Shoot(target, this, sp);
        }
        else
        {
            target.ApplyDamage(GetDamage(), damageType, this);
        }
    }

    // The living creep in range that has walked farthest.
    private Unit FindTarget(float range)
    {
        int mask = 1 << LayerManager.LayerCreep() | 1 << LayerManager.LayerCreepF();
        if (targetMode == _TargetMode.Air)
            mask = 1 << LayerManager.LayerCreepF();
        else if (targetMode == _TargetMode.Ground)
            mask = 1 << LayerManager.LayerCreep();

        Unit best = null;
        foreach (Collider col in Physics.OverlapSphere(thisT.position, range, mask))
        {
            Unit u = col.GetComponent<Unit>();
            if (u == null || u.dead)
                continue;
            if (best == null || u.GetDistanceMovedCreep() > best.GetDistanceMovedCreep())
                best = u;
        }
        return best;
    }

    private TowerStat StatOf(int lvl)
    {
        if (lvl <= 1)
            return baseStat;
        return upgradeStat[lvl - 2];
    }

    private void SetLevel(int lvl)
    {
        level = lvl;
        damageBonus = 0;
        UnitHeroTower barracks = this as UnitHeroTower;
        if (barracks != null)
            barracks.UpgradeSoidler(level);
    }

    public bool IsBuilt()
    {
        return built;
    }

    public int GetLevel()
    {
        return level;
    }

    public bool IsLevelCapped()
    {
        return level >= maxLevel;
    }

    public TowerStat GetCurrentStat()
    {
        return StatOf(built ? level : 1);
    }

    public float GetDamage()
    {
        return GetCurrentStat().damage + damageBonus;
    }

    public void AddDamage(float delta)
    {
        damageBonus += delta;
    }

    public float GetRange()
    {
        return GetCurrentStat().range;
    }

    // Build cost of a prefab; next-upgrade cost of a built tower (0 when capped).
    public int[] GetCost()
    {
        if (!built)
            return new int[] { baseStat.cost };
        if (IsLevelCapped())
            return new int[] { 0 };
        return new int[] { StatOf(level + 1).cost };
    }

    // Cost of going from the current level straight to lvl.
    public int[] GetSpeicfyLevelCost(int lvl)
    {
        int cost = 0;
        for (int n = level + 1; n <= lvl && n <= maxLevel; n++)
            cost += StatOf(n).cost;
        return new int[] { cost };
    }

    public int[] GetTowerSellValue()
    {
        return new int[] { (int)(spentCost * sellRatio) };
    }

    public bool Upgrade()
    {
        if (!built || IsLevelCapped())
            return false;
        int cost = GetCost()[0];
        if (cost > GameControl.GetResourceVal(0))
            return false;
        GameControl.GainResource(-cost);
        spentCost += cost;
        SetLevel(level + 1);
        return true;
    }

    public void UpgradeToSpecifyLevel(int lvl)
    {
        if (!built || lvl <= level || lvl > maxLevel)
            return;
        int cost = GetSpeicfyLevelCost(lvl)[0];
        if (cost > GameControl.GetResourceVal(0))
            return;
        GameControl.GainResource(-cost);
        spentCost += cost;
        SetLevel(lvl);
    }

    public void UpgradeToSpecifyLevelFree(int lvl)
    {
        lvl = Mathf.Min(lvl, maxLevel);
        if (built && lvl > level)
            SetLevel(lvl);
    }

    // Money back; the tower leaves the map (a barracks' soldiers go with it).
    public void Sell()
    {
        GameControl.GainResource(GetTowerSellValue()[0]);
        built = false;
        thisObj.SetActive(false);
        Destroy(thisObj);
    }
}
