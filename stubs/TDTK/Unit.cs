// Stand-in for the Tower Defense Toolkit's Unit: HP, damage and armour, death, crowd control (stun, slow, knock-back, knock-up, catch, damage over time), movement and dash.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{
    public delegate void DeadHandler(int waveID);
    // Raised when a creep dies.
    public static event DeadHandler onDeadE;

    [HideInInspector] public GameObject thisObj;
    [HideInInspector] public Transform thisT;

    public HPAttribute HPAttribute = new HPAttribute();

    // Damage type 0 = physical, 1 = magic. Armour type: band armorType/4 (0 physical armour,
    // 1 magic armour, 2 and up armour against both), level armorType%4.
    public int damageType;
    public int armorType;
    public float dmgReducMod;   // fraction of each hit taken away
    public float dmgReducVal;   // flat amount taken off each hit
    public float beenAttackedRadious;
    public float beenAttackedPrio;

    public PathTD path;
    public int waveID;
    public List<Vector3> wp = new List<Vector3>();
    public bool wpMode;
    public int wpCounter;

    public bool stopMoving;
    public float currentMoveSpd;
    public float rotateSpd = 10f;
    public float slowModifier = 1f;

    public bool dead;
    public bool deading;
    public bool scored;
    public bool attacking;
    public bool hitting;
    public int designatedDeathAni = -1;

    public bool canAttack;
    public bool ForceMoving;
    public bool Selecting;
    public bool DashAble;
    public bool Dashing;

    public Unit lastUnitAttackMe;
    public bool lastAtkUnitChanged;

    public Unit unitCatchMe;
    public bool catched;
    public bool immuneToCatched;

    private const float armourPerLevel = 0.15f;
    private const float hitBackDistance = 1f;
    private const float hitFlyHeight = 1.5f;
    private const float dashTime = 0.4f;

    private class DotRun
    {
        public float damage;
        public float interval;
        public int dmgType;
        public int ticksLeft;
        public float nextTick;
    }

    private UnitHero subHero;
    protected float distanceMoved;
    private int lastTimerFrame = -1;

    private float stunEnd;
    private bool stunShown;
    private float slowEnd;
    private float hitBackEnd;
    private Vector3 hitBackDir;
    private float hitBackSpeed;
    private float hitFlyStart;
    private float hitFlyEnd;
    private float hitFlyBaseY;
    private float catchEnd;
    private List<DotRun> dots = new List<DotRun>();

    public virtual void Awake()
    {
        thisObj = gameObject;
        thisT = transform;
        dots = new List<DotRun>();
        HPAttribute.fullHPDefault = HPAttribute.fullHP;
        HPAttribute.HP = HPAttribute.fullHP;
    }

    public virtual void Start()
    {
        if (!stopMoving)
            currentMoveSpd = GetDefaultMoveSpeed();
    }

    // Runs the timers of stun, slow, knock-back, knock-up, catch and damage over time.
    public virtual void Update()
    {
        if (lastTimerFrame == Time.frameCount)
            return;
        lastTimerFrame = Time.frameCount;
        float now = Time.time;

        if (stunShown && now >= stunEnd)
        {
            stunShown = false;
            if (subHero != null)
                subHero.Unstunned();
        }

        if (slowModifier != 1f && now >= slowEnd)
            slowModifier = 1f;

        if (hitBackEnd > 0)
        {
            if (now < hitBackEnd)
                thisT.position += hitBackDir * (hitBackSpeed * Time.deltaTime);
            else
                hitBackEnd = 0;
        }

        if (hitFlyEnd > 0)
        {
            Vector3 pos = thisT.position;
            if (now < hitFlyEnd)
            {
                float t = (now - hitFlyStart) / (hitFlyEnd - hitFlyStart);
                pos.y = hitFlyBaseY + 4f * hitFlyHeight * t * (1f - t);
            }
            else
            {
                pos.y = hitFlyBaseY;
                hitFlyEnd = 0;
            }
            thisT.position = pos;
        }

        if (catched && now >= catchEnd)
        {
            catched = false;
            unitCatchMe = null;
        }

        for (int i = 0; i < dots.Count && !dead; i++)
        {
            DotRun run = dots[i];
            while (run.ticksLeft > 0 && now >= run.nextTick && !dead)
            {
                run.ticksLeft--;
                run.nextTick += run.interval;
                ApplyDamage(run.damage, run.dmgType, null);
            }
        }
        dots.RemoveAll(delegate(DotRun r) { return r.ticksLeft <= 0; });
    }

    // Back to full HP and a normal state (a spawn or a respawn from the pool).
    public virtual void Init()
    {
        dead = false;
        deading = false;
        scored = false;
        attacking = false;
        hitting = false;
        Dashing = false;
        catched = false;
        unitCatchMe = null;
        lastUnitAttackMe = null;
        lastAtkUnitChanged = false;
        stunEnd = 0;
        stunShown = false;
        slowModifier = 1f;
        slowEnd = 0;
        hitBackEnd = 0;
        hitFlyEnd = 0;
        catchEnd = 0;
        dots.Clear();
        distanceMoved = 0;
        HPAttribute.Reset();
    }

    public void SetSubClassInt(UnitHero hero)
    {
        subHero = hero;
    }

    public void SetWPCounter(int counter)
    {
        wpCounter = counter;
    }

    public void GainHP(float value)
    {
        if (!dead)
            HPAttribute.GainHP(value);
    }

    public void SetFullHPTempByPercent(float pct)
    {
        HPAttribute.fullHP = HPAttribute.fullHPDefault * (1f + pct / 100f);
        HPAttribute.Reset();
    }

    public bool IsDead()
    {
        return dead;
    }

    public bool IsStunned()
    {
        return Time.time < stunEnd;
    }

    // Stunned, knocked back, knocked up or caught.
    public bool InUnNormalState()
    {
        float now = Time.time;
        return IsStunned() || (hitBackEnd > 0 && now < hitBackEnd) || (hitFlyEnd > 0 && now < hitFlyEnd)
            || (catched && now < catchEnd);
    }

    public Transform GetTargetT()
    {
        return thisT;
    }

    // How far the unit has walked since its spawn.
    public float GetDistanceMovedCreep()
    {
        return distanceMoved;
    }

    // The multiplier on damage of that type against that armour.
    private static float GetDamageModifier(int dmgType, int armType)
    {
        int band = armType / 4;
        int level = armType % 4;
        if (band == dmgType || band >= 2)
            return 1f - armourPerLevel * level;
        return 1f;
    }

    public void ApplyDamage(float dmg, int dmgType, Unit attacker)
    {
        if (dead)
            return;
        float value = dmg * GetDamageModifier(dmgType, armorType) * (1f - dmgReducMod) - dmgReducVal;
        TakeDamage(Mathf.Max(value, 0f), attacker);
    }

    // A fraction of full HP, armour ignored (1 = kill).
    public void ApplyDamagePercentage(float fraction, Unit attacker)
    {
        if (dead)
            return;
        TakeDamage(HPAttribute.fullHP * fraction, attacker);
    }

    private void TakeDamage(float value, Unit attacker)
    {
        if (attacker != null)
        {
            lastUnitAttackMe = attacker;
            lastAtkUnitChanged = true;
        }
        HPAttribute.Damage(value);
        if (HPAttribute.HP <= 0)
        {
            dead = true;
            OnDead();
            return;
        }
        if (subHero != null)
            subHero.PlayHit();
    }

    protected virtual void OnDead()
    {
        if (subHero != null)
            subHero.Dead();
    }

    protected static void RaiseDead(int wave)
    {
        if (onDeadE != null)
            onDeadE(wave);
    }

    public void ApplyStun(float duration)
    {
        if (dead || duration <= 0)
            return;
        stunEnd = Mathf.Max(stunEnd, Time.time + duration);
        if (!stunShown)
        {
            stunShown = true;
            if (subHero != null)
                subHero.Stunned();
        }
    }

    // The strongest slow running wins; it lasts until the last one ends.
    public void ApplySlow(Slow slow)
    {
        if (dead)
            return;
        float mod = 1f - Mathf.Clamp01(slow.slowFactor);
        if (Time.time >= slowEnd || mod < slowModifier)
            slowModifier = mod;
        slowEnd = Mathf.Max(slowEnd, Time.time + slow.duration);
    }

    // Pushed away from the attacker by hitBackDistance over the duration.
    public void ApplyHitBack(float duration, Unit attacker, bool flag)
    {
        if (dead || duration <= 0)
            return;
        Vector3 dir = attacker != null ? thisT.position - attacker.thisT.position : -thisT.forward;
        dir.y = 0;
        if (dir.magnitude < 0.01f)
            dir = -thisT.forward;
        hitBackDir = dir.normalized;
        hitBackSpeed = hitBackDistance / duration;
        hitBackEnd = Time.time + duration;
    }

    // Thrown up hitFlyHeight and back down over the duration.
    public void ApplyHitFly(float duration, Unit attacker)
    {
        if (dead || duration <= 0 || (hitFlyEnd > 0 && Time.time < hitFlyEnd))
            return;
        hitFlyBaseY = thisT.position.y;
        hitFlyStart = Time.time;
        hitFlyEnd = hitFlyStart + duration;
    }

    public void ApplyCatch(float duration, Unit catcher)
    {
        if (dead)
            return;
        catched = true;
        unitCatchMe = catcher;
        catchEnd = Time.time + duration;
    }

    public void ApplyDot(Dot dot, int dmgType)
    {
        if (dead || dot.GetTickCount() <= 0)
            return;
        DotRun run = new DotRun();
        run.damage = dot.damage;
        run.interval = dot.interval;
        run.dmgType = dmgType;
        run.ticksLeft = dot.GetTickCount();
        run.nextTick = Time.time + dot.interval;
        dots.Add(run);
    }

    public virtual bool MoveToPoint(Vector3 point)
    {
        float dist = Vector3.Distance(point, thisT.position);
        if (dist < 0.15f)
            return true;
        if (currentMoveSpd > 0)
        {
            Quaternion newRot = Quaternion.LookRotation(point - thisT.position);
            thisT.rotation = Quaternion.Slerp(thisT.rotation, newRot, rotateSpd * Time.deltaTime);
        }
        Vector3 moveDir = (point - thisT.position).normalized;
        float step = Mathf.Min(dist, currentMoveSpd * Time.deltaTime * slowModifier);
        thisT.Translate(moveDir * step, Space.World);
        distanceMoved += step;
        return false;
    }

    public void StopMoving()
    {
        stopMoving = true;
        currentMoveSpd = 0;
    }

    public void ResumeMoving()
    {
        stopMoving = false;
        currentMoveSpd = GetDefaultMoveSpeed();
    }

    public bool HasStoppedMoving()
    {
        return stopMoving;
    }

    public virtual float GetDefaultMoveSpeed()
    {
        if (subHero != null)
            return subHero.moveSpeed;
        return 0;
    }

    public float GetSlowModifier()
    {
        return slowModifier;
    }

    // A quick dash toward the unit, at three times the move speed for up to dashTime.
    public void ApplyDash(Unit toward)
    {
        if (Dashing || dead || toward == null || !thisObj.activeInHierarchy)
            return;
        Dashing = true;
        if (subHero != null)
            subHero.PlayDash();
        StartCoroutine(DashRoutine(toward));
    }

    private IEnumerator DashRoutine(Unit toward)
    {
        float end = Time.time + dashTime;
        float speed = GetDefaultMoveSpeed() * 3f;
        while (Time.time < end && toward != null && toward.thisObj.activeInHierarchy && !InUnNormalState())
        {
            Vector3 p = toward.thisT.position;
            p.y = thisT.position.y;
            float dist = Vector3.Distance(p, thisT.position);
            float stop = Mathf.Max(1f, toward.beenAttackedRadious);
            if (dist <= stop)
                break;
            thisT.position = Vector3.MoveTowards(thisT.position, p, Mathf.Min(speed * Time.deltaTime, dist - stop));
            yield return null;
        }
        Dashing = false;
    }

    // Shows the bob icon of the unit's BobShow child.
    public void ShowBob(int id)
    {
        BobShow[] bobs = thisObj.GetComponentsInChildren<BobShow>(true);
        if (bobs.Length > 0)
            bobs[0].ShowBob(id);
    }
}
