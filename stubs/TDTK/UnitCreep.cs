// Stand-in for the Tower Defense Toolkit's UnitCreep: a creep that walks its path's waypoints, costs lives at the end and pays its value when killed.
using UnityEngine;

public class UnitCreep : Unit
{
    public float moveSpeed = 2f;
    public bool flying;
    public float flightHeightOffset = 2f;
    public bool Aggressive;
    public int lifeCost = 1;
    public int value = 10;     // gold paid when killed

    [HideInInspector] public UnitCreepAttack unitCreepAttack;

    private Animation anim;

    public override void Awake()
    {
        base.Awake();
        unitCreepAttack = GetComponent<UnitCreepAttack>();
        if (anim == null)
            anim = GetComponent<Animation>();
    }

    public override void Start()
    {
        thisObj.layer = flying ? LayerManager.LayerCreepF() : LayerManager.LayerCreep();
        base.Start();
    }

    // Called by the spawner after setting path and waveID.
    public override void Init()
    {
        base.Init();
        SetWPCounter(0);
        stopMoving = false;
        currentMoveSpd = moveSpeed;
        if (flying)
            thisT.position += new Vector3(0, flightHeightOffset, 0);
    }

    public override float GetDefaultMoveSpeed()
    {
        return moveSpeed;
    }

    public override void Update()
    {
        base.Update();
        if (dead || path == null || stopMoving || InUnNormalState())
            return;
        if (unitCreepAttack != null && unitCreepAttack.specialAttacking)
            return;

        if (wpCounter < path.waypoints.Length)
        {
            Vector3 point = path.waypoints[wpCounter].position;
            if (flying)
                point.y += flightHeightOffset;
            if (MoveToPoint(point))
                wpCounter++;
        }
        else
        {
            ReachEnd();
        }
    }

    private void ReachEnd()
    {
        if (scored)
            return;
        scored = true;
        GameControl.LoseLife(lifeCost);
        GameMainUI2.escapeNo++;
        ObjectPoolManager.Unspawn(thisObj);
    }

    protected override void OnDead()
    {
        if (unitCreepAttack != null)
            unitCreepAttack.LoseTarget();
        GameControl.GainResource(value);
        RaiseDead(waveID);
        GameMainUI2.killNo++;
        ObjectPoolManager.Unspawn(thisObj);
    }

    public void ForceStun(float seconds)
    {
        ApplyStun(seconds);
    }

    // Can this creep fight that soldier (air/ground rule of its attack's target mode)?
    public bool TargetModeAvalible(UnitHero soldier)
    {
        if (soldier == null || unitCreepAttack == null)
            return false;
        if (unitCreepAttack.targetMode == _TargetMode.Both)
            return true;
        if (unitCreepAttack.targetMode == _TargetMode.Air)
            return soldier.flying;
        return !soldier.flying;
    }

    public void AddAnimClip(AnimationClip clip, string animName, int layer)
    {
        if (anim == null)
            anim = gameObject.AddComponent<Animation>();
        anim.AddClip(clip, animName);
        anim[animName].layer = layer;
        anim[animName].wrapMode = WrapMode.Once;
    }

    // Plays a special-attack clip; false when the creep cannot act now.
    public bool PlaySpecialAtkAnim(AnimationClip clip, float speed)
    {
        if (clip == null || anim == null || dead || InUnNormalState())
            return false;
        anim[clip.name].speed = speed;
        anim.CrossFade(clip.name);
        return true;
    }

    public void StopSpecialAtkAnim(AnimationClip clip)
    {
        if (clip != null && anim != null)
            anim.Stop(clip.name);
    }
}
