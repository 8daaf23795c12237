// Stand-in for the Tower Defense Toolkit's ShootObject: a pooled projectile that flies to its target and hits it.
using UnityEngine;

public class ShootObject : MonoBehaviour
{
    public float speed = 15f;

    private Unit target;
    private UnitHeroAttack srcHero;
    private UnitTower srcTower;
    private Vector3 aimPos;
    private bool flying;

    // A hero's shot: on arrival the hero applies its hit (UnitHeroAttack.HitTarget).
    public void Shoot(Unit tgt, UnitHeroAttack src, Transform shootPoint)
    {
        Launch(tgt, shootPoint);
        srcHero = src;
        srcTower = null;
    }

    // A tower's shot: on arrival the target takes the tower's damage.
    public void Shoot(Unit tgt, UnitTower src, Transform shootPoint)
    {
        Launch(tgt, shootPoint);
        srcHero = null;
        srcTower = src;
    }

    private void Launch(Unit tgt, Transform shootPoint)
    {
        target = tgt;
        transform.position = shootPoint.position;
        aimPos = tgt.GetTargetT().position;
        flying = true;
    }

    void Update()
    {
        if (!flying)
            return;
        // A target that is gone is still flown to, at its last position.
        if (target != null && target.thisObj.activeInHierarchy)
            aimPos = target.GetTargetT().position;

        transform.position = Vector3.MoveTowards(transform.position, aimPos, speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, aimPos) > 0.05f)
            return;

        flying = false;
        if (srcHero != null)
            srcHero.HitTarget(aimPos, target);
        else if (srcTower != null && target != null && target.thisObj.activeInHierarchy)
            target.ApplyDamage(srcTower.GetDamage(), srcTower.damageType, srcTower);
        ObjectPoolManager.Unspawn(gameObject);
    }
}
