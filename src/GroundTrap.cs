/*
 * Runs a reusable ground trap: an enemy on the creep layer entering its trigger closes it, takes
 * 150 damage and starts a coroutine that reopens it after reUseInterval. Each hit raises times,
 * and once times reaches useTimes (six by default) Update returns the trap to the object pool.
 */
using UnityEngine;
using System.Collections;

public class GroundTrap : MonoBehaviour {

    public AnimationClip close;
    public AnimationClip open;
    public AudioClip trapA;

    int times;

    /// <summary>
    /// 描述了陷阱的使用次数 有点类似于HP..
    /// </summary>
    public int useTimes=6;

    /// <summary>
    /// 描述了重新开启的间隔时间..
    /// </summary>
    public float reUseInterval=0.5f;

    /// <summary>
    /// 描述了陷阱在不启动的时候还可以存活长时间..
    /// </summary>
    public float unspawnTime= 40f;

    bool canTrap = true;


	void Start () {

    }

    /// <summary>
    /// Pooled instances are re-enabled rather than created, so this resets the use count, the trap
    /// flag and any pending reopen coroutine.
    /// </summary>
    void OnEnable() {
        StopAllCoroutines();

        times = 0;
        canTrap = true;

        if (open)
            GetComponent<Animation>().Play(open.name);
    }

	 void Update () {
         // Polled each frame, so the final hit finishes its damage and sound before the trap is
         // unspawned.
         if (times >= useTimes) {
             canTrap = false;
             ObjectPoolManager.Unspawn(gameObject);//消毁陷阱后立即返回到对象池中...
         }
	}

     //碰撞触发器..
     void OnTriggerEnter(Collider c) {



         if (c.tag == "Enemy" || c.tag == "EnemyBoss") {
             // canTrap blocks hits during the cooldown, and the times check blocks extra hits
             // before Update unspawns the trap.
             if (canTrap && times < useTimes) {
                 if (c.gameObject.layer == LayerManager.LayerCreep()) {

                     if (close != null) {
                         GetComponent<Animation>().Play(close.name);
                     }

                     canTrap = false;
                     //怪物被陷阱定身拉出来了 如果短时间内不能触发陷阱..
                     StartCoroutine(WaitReTrap());

                     var creep = c.GetComponent<UnitCreep>();


                     // Tested before ApplyDamage, so this uses the creep's HP from before the
                     // 150-point hit.
                     if (creep.HPAttribute.HP <= 150f)
                     {
                         creep.thisT.position = this.transform.position;//将怪物的位置对齐到陷阱为中心位置...
                     }
                     



                     creep.ApplyDamage(150f, 0, null);



                     times++;
                     //播放个激活音..
                     AudioManager.PlaySound(trapA, this.transform.position);
                 }
             }

         }
     }

     IEnumerator WaitReTrap() {
         yield return new WaitForSeconds(reUseInterval);

         canTrap = true;


         if (open!=null) {
             GetComponent<Animation>().Play(open.name);
         }


     }



}
