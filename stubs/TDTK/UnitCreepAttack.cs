// Stand-in for the Tower Defense Toolkit's creep attack: a creep fights the hero or soldier it is given (or, when aggressive, finds in range) on a cooldown, with special attacks.
using UnityEngine;

public class UnitCreepAttack : MonoBehaviour
{
    public _TargetMode targetMode = _TargetMode.Ground;
    public float damage = 5f;
    public int damageType;
    public float range = 2.5f;
    public float cooldown = 1f;

    public Unit target;
    [HideInInspector] public UnitCreep unit;
    [HideInInspector] public bool specialAttacking;

    private UnitSpecialAttack specialAttack;
    private float damagePercent = 1f;
    private float nextAttackTime;

    void Awake()
    {
        if (unit == null)
            unit = GetComponent<UnitCreep>();
        specialAttack = GetComponent<UnitSpecialAttack>();
    }

    void OnEnable()
    {
        target = null;
        specialAttacking = false;
    }

    void Update()
    {
        if (unit.dead || unit.InUnNormalState())
            return;

        if (target != null && (target.dead || !target.thisObj.activeInHierarchy))
            LoseTarget();

        if (target == null && unit.Aggressive)
            target = FindTarget();

        if (target == null || specialAttacking)
            return;

        float dist = Vector3.Distance(unit.thisT.position, target.thisT.position);
        // The creep stands and fights once its target is within reach; farther away it walks on.
        if (dist > range + target.beenAttackedRadious)
        {
            if (unit.stopMoving)
                unit.ResumeMoving();
            if (dist > range * 4 + target.beenAttackedRadious)
                LoseTarget();
            return;
        }

        unit.StopMoving();
        Vector3 look = target.thisT.position - unit.thisT.position;
        look.y = 0;
        if (look.magnitude > 0.01f)
            unit.thisT.rotation = Quaternion.LookRotation(look);

        if (Time.time < nextAttackTime)
            return;
        nextAttackTime = Time.time + cooldown;

        if (specialAttack != null)
        {
            specialAttack.GetRandomAtkItem();
            SpecialAttackItem item = specialAttack.currentItem;
            if (item != null && item.isApplicable())
            {
                specialAttacking = true;
                specialAttack.StartCoroutine(item.DealWithSpecialAttack());
                return;
            }
        }
        target.ApplyDamage(damage * damagePercent, damageType, unit);
    }

    // The nearest living hero or soldier in range that the target mode allows.
    private Unit FindTarget()
    {
        Collider[] cols = Physics.OverlapSphere(unit.thisT.position, range, GetTargetMask());
        Unit best = null;
        float bestDist = float.MaxValue;
        foreach (Collider col in cols)
        {
            Unit u = col.GetComponent<Unit>();
            if (u == null || u.dead)
                continue;
            float d = Vector3.Distance(unit.thisT.position, u.thisT.position);
            if (d < bestDist)
            {
                best = u;
                bestDist = d;
            }
        }
        return best;
    }

    public void SetTarget(Unit t)
    {
        target = t;
    }

    public void LoseTarget()
    {
        target = null;
        if (unit.stopMoving)
            unit.ResumeMoving();
    }

    // Multiplier on this creep's damage (hero passives lower it).
    public void SetDamgePercent(float pct)
    {
        damagePercent = pct;
    }

    public LayerMask GetTargetMask()
    {
        int ground = (1 << LayerManager.LayerHero()) | (1 << LayerManager.LayerHeroUserControl());
        int air = 1 << LayerManager.LayerHeroF();
        if (targetMode == _TargetMode.Air)
            return air;
        if (targetMode == _TargetMode.Ground)
            return ground;
        return ground | air;
    }
}
