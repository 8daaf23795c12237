/*
 * Holds a reinforcement point that spawns up to spawnTotalNumber soldiers from its waves when
 * enabled, placing each at a random rally point near itself. While active, three loops run: one
 * pulls straying soldiers back inside patrolRadius, one spreads in-range creeps over the soldiers
 * every 0.3 s, and one removes the point after unSpawnTime once no soldier has a target. Update
 * also removes it once all soldiers have spawned and none is still active. Soldier i in spawnList
 * pairs with rallyPoint[i] and autoSignTargets[i]. OnDisable resets the counters so a pooled point
 * can be used again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("TDTK/InGameObject/HeroTower")]
public class ReinForcePoint : MonoBehaviour
{
    /// <summary>
    /// Arrays are sized from spawnTotalNumber only on the first Init; later changes to that count
    /// don't resize them.
    /// </summary>
    private bool init;
    public static UnitHeroTower lastSettingTower;

    [HideInInspector]
    public List<UnitHeroAttack> spawnList = new List<UnitHeroAttack>();
    public int currentLvl;

    public float patrolRadius = 6;
    [HideInInspector]
    public int currentSpawnNumber;
    private bool spawnWaveFinished;
    public int spawnTotalNumber = 3;    //孩儿数量

    private int spawnedWaveNo;
    public float backToRallyTime = 0.5f;    //重归时间默认

    public float unSpawnTime = 15;
    public float spawnInterval = 3;     //时间间隔

    public UnitSpawnWave[] waves;
    [HideInInspector]
    public Vector3[] rallyPoint;


    private List<UnitCreep> inRangeList = new List<UnitCreep>();
    UnitCreep lastTarget;
    public UnitCreep[] autoSignTargets;
    UnitCreep lastCountedTarget;
    private List<UnitCreep> tempList = new List<UnitCreep>();

    private bool rallyAlreadySet;
    private bool upgrading;
    public static bool SettingRallyPoint = false;

    public void Init()
    {
        if (!init)
        {
            rallyPoint = new Vector3[spawnTotalNumber];
            autoSignTargets = new UnitCreep[spawnTotalNumber];
            init = true;
        }
        spawnWaveFinished = false;
        
        for(int i=0;i<spawnTotalNumber;i++)
        {
            autoSignTargets[i] = null;
        }
    }

    /// <summary>
    /// Waits one frame, then picks rally points. A flattened unit-sphere vector puts each one
    /// within 1 unit horizontally of the point.
    /// </summary>
    IEnumerator SpawnAllOnce()
    {
        yield return null;

        for (int i = 0; i < rallyPoint.Length; i++)
        {
            Vector3 v = Random.onUnitSphere;
            v.y = 0;
            rallyPoint[i] = transform.position + v;
        }
        if (!spawnWaveFinished)
        {
            foreach (UnitSpawnWave w in waves)
            {
                // A wave with no prefab for currentLvl is skipped. Waves are used in order until
                // the total is reached, so with a total of 3 and two waves of 2, the first gives 2
                // soldiers and the second gives 1, one soldier per frame.
                if (w.unitLevelPrefab[currentLvl] != null)
                {
                    for (int i = 0; i < w.spawnNumber; i++)
                    {
                        if (spawnedWaveNo < spawnTotalNumber)
                        {
                            GameObject instance = ObjectPoolManager.Spawn(w.unitLevelPrefab[currentLvl], rallyPoint[spawnedWaveNo], Quaternion.identity);
                            UnitHeroAttack u = instance.GetComponent<UnitHeroAttack>();
                            u.ReinForcePos = rallyPoint[spawnedWaveNo];
                            u.reinForceBase = this;
                            
                            spawnList.Add(u);
                            currentSpawnNumber++;
                            spawnedWaveNo++;
                            yield return null;
                        }
                    }
                }
            }
            // If the waves can't supply the full total, spawnWaveFinished stays false, and Update
            // never removes the point through CheckAllDead.
            if (spawnedWaveNo >= spawnTotalNumber)
            {
                spawnWaveFinished = true;
            }
        }
    }

    public void Update()
    {
        if (CheckAllDead())
        {
            ObjectPoolManager.Unspawn(gameObject);
        }
    }

    /// <summary>
    /// Prewarms the pool with spawnNumber instances of every level's prefab in every wave.
    /// </summary>
    void Start()
    {
        foreach (UnitSpawnWave w in waves)
        {
            foreach (GameObject pre in w.unitLevelPrefab)
            {
                ObjectPoolManager.New(pre, w.spawnNumber);
            }
        }
    }

    void OnEnable()
    {
        Init();
        spawnList.Clear();
        // Stopping first keeps a reused pooled point from running two copies of each loop.
        StopAllCoroutines();
        StartCoroutine("AutoUnSpawn");
				
		StartCoroutine("SpawnTowerUnit");

		StartCoroutine("ReBackToRally");

        StartCoroutine("AutoAssignSoilderTarget");
    }

    IEnumerator SpawnTowerUnit()
    {
        yield return StartCoroutine("SpawnAllOnce");
    }

    /// <summary>
    /// Lowers both counters along with the list, so the next spawn slot and the loop bounds keep
    /// matching spawnList.
    /// </summary>
    public void RemoveUnSpawnUnit(UnitHeroAttack u)     //移除召出士兵
    {
        if (u != null && spawnList.Contains(u))
        {
            spawnList.Remove(u);
            spawnedWaveNo--;
            currentSpawnNumber--;
        }
    }

    void OnDisable()
    {
        RemoveUnitWhenUnSpawn();
        currentSpawnNumber = 0;
        spawnWaveFinished = false;
        spawnedWaveNo = 0;
        upgrading = false;
    }

    /// <summary>
    /// Every backToRallyTime, an active soldier in a normal state that isn't force-moving and is
    /// farther than patrolRadius from its rally point is sent back. It goes to 0.8 × patrolRadius,
    /// e.g. 4.8 units for a radius of 6, out from the point's centre, flattened, in the direction
    /// from its rally point to the soldier.
    /// </summary>
    IEnumerator ReBackToRally()      //返回重归点
    {
        while (true)
        {
            for (int i = 0; i < currentSpawnNumber; i++)
            {
                // Guards against currentSpawnNumber running ahead of the list.
                if(i<spawnList.Count)
                if (spawnList[i].gameObject.activeInHierarchy &&
                    Vector3.Distance(rallyPoint[i], spawnList[i].transform.position) > patrolRadius 
                    && !spawnList[i].unit.ForceMoving 
                    && !spawnList[i].unit.InUnNormalState())
                {
                    Vector3 dir = (spawnList[i].unit.thisT.position - rallyPoint[i]).normalized;
                    dir.y = 0;
                    Vector3 pos = transform.position;
                    pos.y = 0;
                    spawnList[i].MoveSoldierToReinForcePoint(pos + dir * patrolRadius * 0.8f);
                }

            }
            yield return new WaitForSeconds(backToRallyTime);
        }

    }

    /// <summary>
    /// Collects creeps on the creep layers inside patrolRadius that accept the first soldier as a
    /// target. They are gathered only while a soldier exists and are sorted nearest to
    /// rallyPoint[0] first.
    /// </summary>
    IEnumerator AutoAssignSoilderTarget()
    {
        while (true)
        {
            inRangeList.Clear();
            LayerMask layer = GetTargetMask();
            Collider[] cols = Physics.OverlapSphere(transform.position, patrolRadius, layer);
            if (cols.Length > 0)
            {
                foreach (Collider c in cols)
                {
                    UnitCreep uc = c.GetComponent<UnitCreep>();

                    if (currentSpawnNumber > 0 && uc.TargetModeAvalible(spawnList[0].unit))
                    {
                        inRangeList.Add(uc);
                    }

                }
                inRangeList.Sort(Compare);
            }

            // Per slot, a target that left the radius, or any target when none are in range, is
            // cleared. An empty slot, or one whose target is not in range, gets
            // GetLastNotSameTarget. A slot that repeats the slot before it is given another target
            // when more than one soldier exists.
            for (int i = 0; i < spawnTotalNumber; i++)
            {
                if(i<autoSignTargets.Length)
                if (autoSignTargets[i] != null)
                { 
                    if (inRangeList.Count == 0 
                        || Vector3.Distance(autoSignTargets[i].thisT.position, transform.position) > patrolRadius)
                    {
                         autoSignTargets[i] = null;
                    }
                }

                if (i < autoSignTargets.Length)
                {
                    if (autoSignTargets[i] == null)
                    {
                        autoSignTargets[i] = GetLastNotSameTarget();
                    }
                    else if (!inRangeList.Contains(autoSignTargets[i]))
                    {
                        autoSignTargets[i] = null;
                        autoSignTargets[i] = GetLastNotSameTarget();

                    }
                    else if (lastTarget == autoSignTargets[i]&&currentSpawnNumber>1)
                    {
                        autoSignTargets[i] =GetLastNotSameTarget();
                    }
                    lastTarget = autoSignTargets[i];
                }

            }

            // Copies slot i to soldier i unless it is force-moving, and makes the creep target
            // that soldier back.
            for (int i = 0; i < currentSpawnNumber; i++)
            {
                if (!spawnList[i].unit.ForceMoving)
                {
                    spawnList[i].target = autoSignTargets[i];
                    if (autoSignTargets[i] != null && autoSignTargets[i].unitCreepAttack != null)
                    {
                        autoSignTargets[i].unitCreepAttack.SetTarget(spawnList[i].unit);
                    }
                }
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Counts non-null entries but merges only adjacent repeats: [A, A, B] gives 2 and [A, B, A]
    /// gives 3.
    /// </summary>
    int GetAtkTargetCount()
    {
        lastCountedTarget = null;
        int count = 0;
        foreach (UnitCreep tg in autoSignTargets)
        {
            if (tg != null
                && lastCountedTarget != tg)
            {
                count++;
                lastCountedTarget = tg;
            }
        }
        return count;

    }

    /// <summary>
    /// Returns the nearest in-range creep not held by any slot. If every in-range creep is taken,
    /// it returns the nearest in range, and null if none are in range. The slot being refilled
    /// still holds its old target here, so that target is excluded too.
    /// </summary>
    UnitCreep GetLastNotSameTarget()
    {
        tempList.Clear();

        inRangeList.ForEach((UnitCreep i) => { tempList.Add(i); });
        foreach (UnitCreep tg in autoSignTargets)
        {
            if (tg != null)
            {

                tempList.Remove(tg);
            }
        }

        if (tempList.Count > 0)
        {
            return tempList[0];
        }
        else if (inRangeList.Count > 0)
        {
            return inRangeList[0];
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Makes every assigned creep drop its target, then empties all slots.
    /// </summary>
    public void LostAttackingListTarget()
    {
        for (int i = 0; i < autoSignTargets.Length; i++)
        {
            if (autoSignTargets[i]!=null && autoSignTargets[i].unitCreepAttack != null)
            {
                autoSignTargets[i].unitCreepAttack.LoseTarget();
            }
            autoSignTargets[i] = null;
        }
    }

    public LayerMask GetTargetMask()
    {
        LayerMask layer = (1 << LayerManager.LayerCreep())|(1 << LayerManager.LayerCreepF());

        return layer;
    }

    public void MoveToInitRally(UnitHeroAttack u, UnitSpawnWave w, Vector3 rallySet)
    {
        u.MoveSoldierToReinForcePoint(rallySet);
    }

    /// <summary>
    /// Stays false until every soldier has spawned. After that it is true only when no listed
    /// soldier is active, including when the list is empty.
    /// </summary>
    private bool CheckAllDead()
    {
        bool result = true;
        if (spawnWaveFinished)
        {
            foreach (UnitHeroAttack u in spawnList)
            {

                if (u.gameObject.activeInHierarchy)
                {
                    result = false;
                    return result;
                }
            }
        }
        else
        {
            return false;
        }
        return result;

    }

    /// <summary>
    /// Stops the loops first, so no coroutine touches the list while active soldiers are unspawned
    /// and it is cleared.
    /// </summary>
    public void RemoveUnitWhenUnSpawn()
    {
        StopAllCoroutines();
        for (int i = 0; i < spawnList.Count; i++)
        {
            if (spawnList[i].unit && spawnList[i].unit.gameObject.activeInHierarchy)
            {
                spawnList[i].unit.UnSpawnSimple();
            }
        }

        spawnList.Clear();
    }

    public bool CheckAttacking()
    {
        for (int i = 0; i < spawnList.Count; i++)
        {
            if (spawnList[i].target != null)
            {
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// Orders creeps by distance to the first rally point, nearest first, with equal distances
    /// returning 0.
    /// </summary>
    public int Compare(UnitCreep c1, UnitCreep c2)      //集结点附近优先攻击
    {
        int result = 0;
        if (Vector3.Distance(c1.thisT.position, rallyPoint[0]) < Vector3.Distance(c2.thisT.position, rallyPoint[0]))
        {
            result = -1;
        }
        else if (Vector3.Distance(c1.thisT.position, rallyPoint[0]) > Vector3.Distance(c2.thisT.position, rallyPoint[0]))
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// After unSpawnTime, waits frame by frame while any soldier still has a target, then removes
    /// the soldiers and the point.
    /// </summary>
    IEnumerator AutoUnSpawn()
    {
        yield return new WaitForSeconds(unSpawnTime);

        while (CheckAttacking())
        {
            yield return null;
        }
        RemoveUnitWhenUnSpawn();
        ObjectPoolManager.Unspawn(gameObject);
    }

}
