/*
 * Runs one configurable special attack for a unit: the serializable item holds its chance, damage,
 * area, status effects, animation, timed effects and sounds, plus two optional sub-behaviours for
 * catching and rotating. isApplicable rolls the chance and, for catch attacks, rejects targets
 * that cannot be caught. DealWithSpecialAttack runs as a coroutine. It starts the animation
 * through host.catk and schedules the state reset, sounds and movie camera on host's coroutine
 * runner. It then launches the catch or rotate coroutine and, at each attack offset, spawns an
 * effect and calls ApplyHitEffect. Most methods read host.catk or host.hatk, so host must be
 * assigned before use.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SpecialAttackItem
{
    public string atkName = string.Empty;
    [HideInInspector]
    public UnitSpecialAttack host;
    [HideInInspector]
    public float totalFxTime;

    /// <summary>
    /// Probability compared against Random.Range(0, 1); zero or below never passes, and values
    /// above 1 always pass.
    /// </summary>
    public float chance;
    public float damage;
    public int damageType;
    public bool aoeEffect;
    /// <summary>
    /// When above zero, damage and damage over time hit every unit in this radius around the attack
    /// center instead of only the target.
    /// </summary>
    public float aoeRadius;
    public Dot dotEffect = new Dot();
    public HitBack hitBack = new HitBack();
    public HitFly hitFly = new HitFly();
    /// <summary>
    /// Every clip length, sound time and attack offset is divided by this, so a value of 2 halves
    /// all waits.
    /// </summary>
    public float animSpeed = 1.0f;
    public AnimationClip atkClip;
    /// <summary>
    /// Paired by index with attackTimeOffsets; an effect is spawned only for hits whose index is
    /// below this array's length, at the matching atkEffectPos entry.
    /// </summary>
    public GameObject[] atkEffects;
    public Transform[] atkEffectPos;
    public AudioClip[] atkSfx;
    /// <summary>
    /// Each entry is a wait after the previous sound, not after the start; entries beyond atkSfx's
    /// length wait without playing. The catch and rotate coroutines also play atkSfx[0], and
    /// single-hand catches play atkSfx[1].
    /// </summary>
    public float[] atkSfxTime;
    /// <summary>
    /// Each entry is a delay after the previous hit; e.g. {0.5, 0.3} at animSpeed 1 hits at 0.5 s
    /// and 0.8 s.
    /// </summary>
    public float[] attackTimeOffsets;
    public bool generateBloodFx = true;
    public bool autoMovieCamera;
    public float movieCameraStartTime;
	public float movieCameraChance=0.3f;
    public int movieCameraPathID;
	public GameObject movieTitlePrefab;
    public SpecialAttackCatch catchFX = new SpecialAttackCatch();
    public SpecialRotateHit rotateFX = new SpecialRotateHit();

    /// <summary>
    /// Gets a value indicating whether this instance is applicable.
    /// </summary>
    /// <returns><c>true</c> if this instance is applicable; otherwise, <c>false</c>.</returns>
    public bool isApplicable()
    {
        // A catch attack is refused when its target is not catchable, even after the roll
        // succeeds.
        if (chance > 0 && (Random.Range(0, 1.0f) < chance))
        {
            if(catchFX.useCatch)
            {
                if(!CheckCatchTargetAvailable()) return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks the catch target available or not. 
    /// Target is no catched target except of the host--This works for PVP
    /// </summary>
    /// <returns><c>true</c>, if catch target available was checked, <c>false</c> otherwise.</returns>
    public bool CheckCatchTargetAvailable()
    {
        // Both components are checked, and either one failing blocks the catch; with neither
        // component the check passes.
        if(host.catk != null)
        {
            if(host.catk.target.catched || !host.catk.target.gameObject.activeInHierarchy || host.catk.target.immuneToCatched) return false;
        }
        if(host.hatk != null)
        {
            if(host.hatk.target.catched || !host.hatk.target.gameObject.activeInHierarchy || host.hatk.target.immuneToCatched) return false;
        }
        return true;
    }

    /// <summary>
    /// Checks the target active or not.
    /// </summary>
    /// <returns><c>true</c>, if target active was checked, <c>false</c> otherwise.</returns>
    public bool CheckTargetActive()
    {
        // catk wins when both exist; with neither, the target counts as active.
        if(host.catk != null)
        {
            return host.catk.target.gameObject.activeInHierarchy;
        }
        if(host.hatk != null)
        {
            return host.hatk.target.gameObject.activeInHierarchy;
        }
        return true;
    }

    /// <summary>
    /// Prefers the catk unit, then the hatk unit, and returns null when host has neither.
    /// </summary>
    public Unit GetHostUnit()
    {
        if(host.catk != null)
        {
            return host.catk.unit;
        }

        if(host.hatk != null)
        {
            return host.hatk.unit;
        }

        return null;
    }

    /// <summary>
    /// Resets the host target.
    /// </summary>
    public void ResetHostTarget()
    {
        // Only the catk path also stops the special animation; hatk just loses its target.
        if(host.catk != null)
        {
            host.catk.target = null;
            host.catk.unit.StopSpecialAtkAnim(atkClip);
        }
        if(host.hatk != null)
        {
            host.hatk.target = null;
        }
    }

    /// <summary>
    /// Resets the host SPATK state.
    /// </summary>
    public void ResetHostSPATKState()
    {
        // Unity's object truthiness is used, so a destroyed catk counts as absent.
        if(host.catk)
        {
            host.catk.specialAttacking = false;
        }
    }

    /// <summary>
    /// Started with totalFxTime, so the special-attacking flag clears when the scaled clip ends.
    /// </summary>
    IEnumerator AutoResetHostSPAtkState(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        ResetHostSPATKState();
    }

	/// <summary>
	/// Waits run one after another: times {0.2, 0.5} at animSpeed 1 play sounds at 0.2 s and 0.7 s.
	/// </summary>
	IEnumerator AutoPlayAudioAtSetTime()
	{
		if(atkSfxTime.Length>0)
		{
			for(int i=0;i<atkSfxTime.Length;i++)
			{
				yield return new WaitForSeconds(atkSfxTime[i]/animSpeed);
				if(i<atkSfx.Length)
				{
					AudioManager.PlaySound(atkSfx[i],GetHostUnit().thisT.position);
				}
			}
		}
	}

	/// <summary>
	/// Autos the start movie camera.
	/// </summary>
	/// <returns>The start movie camera.</returns>
	/// <param name="waitStartTime">Wait start time.</param>
	/// <param name="pathID">Path ID.</param>
    IEnumerator AutoStartMovieCamera(float waitStartTime,int pathID=0)
    {
        // ShowBob(0) is called at once; only the movie camera start is delayed.
        GetHostUnit().ShowBob(0);
        yield return new WaitForSeconds(waitStartTime);
        DynamicMovieCameraManager._instance.StartPlayerMovieCamera(GetHostUnit(),true,movieCameraChance,movieTitlePrefab);
    }
	/// <summary>
	/// Deals the with special attack.
	/// </summary>
	/// <returns>The with special attack.</returns>
    public IEnumerator DealWithSpecialAttack()
    {
        // Must be set before the coroutines below read it for their durations.
        totalFxTime = atkClip.length/animSpeed;
        // Both coroutines start before the animation is attempted, so they still run if
        // PlaySpecialAtkAnim refuses and this coroutine ends.
        host.StartCoroutine(AutoResetHostSPAtkState(totalFxTime));
		host.StartCoroutine(AutoPlayAudioAtSetTime());
        // The back references let the sub-behaviours reach the host unit, sounds and movie camera
        // settings.
        catchFX.hostItem = this;
        rotateFX.hostItem = this;
        Unit target = null;
        // A mask of 1 selects only layer 0; without catk, target stays null and every hit below
        // does nothing.
        LayerMask mask = 1;

        if(host.catk != null)
        {
            // A refused animation ends the attack before any camera, catch, rotate or hit step.
            if(!host.catk.unit.PlaySpecialAtkAnim(atkClip,animSpeed)) yield break;
            target = host.catk.target;
            mask = host.catk.GetTargetMask();
        }

        if(autoMovieCamera)
        {
            host.StartCoroutine(AutoStartMovieCamera(movieCameraStartTime,movieCameraPathID));
        }

        // If both catch and rotate are enabled, rotate's selfAsCenter wins because it is assigned
        // last.
        bool selfCenter = false;
        if(catchFX.useCatch)
        {
            host.StartCoroutine(catchFX.DealWithCatch(target,mask,totalFxTime));
            selfCenter = catchFX.selfAsCenter;
        }

        if(rotateFX.useRotate)
        {
            host.StartCoroutine(rotateFX.DealWithRotate(totalFxTime));
            selfCenter = rotateFX.selfAsCenter;
        }

        if(attackTimeOffsets.Length > 0)
        {
            for(int i = 0; i < attackTimeOffsets.Length; i++)
            {
                yield return new WaitForSeconds(attackTimeOffsets[i]/animSpeed);
                // For catch attacks, hits stop once the target is no longer held by this host,
                // e.g. after the catch coroutine cancelled because another unit holds it.
                if(catchFX.useCatch && target.unitCatchMe != GetHostUnit()) yield break;
                if(i < atkEffects.Length)
                {
                    // The effect keeps the marker's x and z but uses a fixed height of -0.18.
                    Vector3 v=new Vector3(atkEffectPos[i].position.x,-0.18f,atkEffectPos[i].position.z);
                    ObjectPoolManager.Spawn(atkEffects[i], v, Quaternion.identity);
                }
                // The hit applies on every offset, even when no effect is spawned for that index.
                ApplyHitEffect(target,mask,selfCenter);
            }
        }

        // Yields one more frame after the last hit before the coroutine ends.
        yield return null;
    }

    /// <summary>
    /// Does nothing without a target; the center for all area checks is the host or the target,
    /// chosen by selfAsCenter.
    /// </summary>
    void ApplyHitEffect(Unit targetUnit,LayerMask targetMask,bool selfAsCenter = false)
    {
        if(targetUnit != null)
        {
            
            Unit atkCenter = null;
            if(selfAsCenter)
            {
                atkCenter = GetHostUnit();
                
            }
            else
            {
                atkCenter = targetUnit;
            }
            Unit attacker = GetHostUnit();

            if(damage > 0)
            {
                if(aoeRadius > 0)
                {
                    // Only colliders on layers in targetMask are found, and each is expected to
                    // carry a Unit component.
                    Collider[] cols = Physics.OverlapSphere(atkCenter.thisT.position, aoeRadius, targetMask);
                    foreach (Collider col in cols)
                    {
                        Unit u = col.gameObject.GetComponent<Unit>();
                        if(u.gameObject.activeInHierarchy)
                        {
                            u.ApplyDamage(damage, damageType, null);
                            if(generateBloodFx) PaintGroundTool._instance.PaintRandom(u.thisT.position);
                            // The record of who last attacked a unit is filled when empty, and
                            // replaced only on a strictly higher beenAttackedPrio; e.g. stored
                            // priority 2 stays against a priority-2 attacker but is replaced by
                            // priority 3.
                            if(u.lastUnitAttackMe != attacker)
                            {
                                if(u.lastUnitAttackMe == null)
                                {
                                    u.lastUnitAttackMe = attacker;
                                }
                                else
                                {
                                    if(attacker.beenAttackedPrio > u.lastUnitAttackMe.beenAttackedPrio)
                                    {
                                        u.lastUnitAttackMe = attacker;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if(targetUnit.gameObject.activeInHierarchy)
                    {
                        targetUnit.ApplyDamage(damage, damageType, null);
                        if(generateBloodFx) PaintGroundTool._instance.PaintRandom(targetUnit.thisT.position);
                        if(targetUnit.lastUnitAttackMe != attacker)
                        {
                            if(targetUnit.lastUnitAttackMe == null)
                            {
                                targetUnit.lastUnitAttackMe = attacker;
                            }
                            else
                            {
                                if(attacker.beenAttackedPrio > targetUnit.lastUnitAttackMe.beenAttackedPrio)
                                {
                                    targetUnit.lastUnitAttackMe = attacker;
                                }
                            }
                        }
                    }
                }
            }

            // Hit-back uses its own AOE flag and radius, independent of aoeRadius.
            if(hitBack.IsApplicable())
            {
                if(!hitBack.AOE)
                {
                    if(targetUnit.gameObject.activeInHierarchy)
                        targetUnit.ApplyHitBack(hitBack.duration, attacker, false);
                }
                else
                {
                    Collider[] cols = Physics.OverlapSphere(atkCenter.thisT.position, hitBack.aoeRadius, targetMask);
                    foreach (Collider col in cols)
                    {
                        Unit u = col.gameObject.GetComponent<Unit>();
                        if(u.gameObject.activeInHierarchy)
                            u.ApplyHitBack(hitBack.duration, attacker, false);
                    }
                }
            }

            // Damage over time follows the same aoeRadius rule as direct damage.
            if(dotEffect.GetTotalDamage() > 0)
            {
                if(aoeRadius > 0)
                {
                    Collider[] cols = Physics.OverlapSphere(atkCenter.thisT.position, aoeRadius, targetMask);
                    foreach (Collider col in cols)
                    {
                        Unit u = col.gameObject.GetComponent<Unit>();
                        if(u.gameObject.activeInHierarchy)
                            u.ApplyDot(dotEffect, damageType);
                    }
                }
                else
                {
                    if(targetUnit.gameObject.activeInHierarchy)
                        targetUnit.ApplyDot(dotEffect, damageType);
                }
            }

            // Hit-fly, like hit-back, uses its own AOE flag and radius.
            if(hitFly.IsApplicable())
            {
                if(!hitFly.AOE)
                {
                    if(targetUnit.gameObject.activeInHierarchy)
                        targetUnit.ApplyHitFly(hitFly.duration, attacker);
                }
                else
                {
                    Collider[] cols = Physics.OverlapSphere(atkCenter.thisT.position, hitFly.aoeRadius, targetMask);
                    foreach (Collider col in cols)
                    {
                        Unit u = col.gameObject.GetComponent<Unit>();
                        if(u.gameObject.activeInHierarchy)
                            u.ApplyHitFly(hitFly.duration, attacker);
                    }
                }
            }
        }
    }
}

/// <summary>
/// Grabs one target or several nearby units onto hand transforms, holds them from catchTime to
/// dropTime, then drops them back to their original height.
/// </summary>
[System.Serializable]
public class SpecialAttackCatch
{
    public bool useCatch;
    public bool selfAsCenter;
    [HideInInspector]
    public SpecialAttackItem hostItem;
    /// <summary>
    /// Both times are measured from the start of DealWithCatch, so the hold lasts dropTime minus
    /// catchTime; e.g. 0.4 and 1.2 hold for 0.8 s.
    /// </summary>
    public float catchTime;
    public float catchRadius = 0.3f;
    public float dropTime;
    public GameObject atkEffectPrefab;

    /// <summary>
    /// Exactly one hand catches only the given target; any other count catches units around it, one
    /// per hand.
    /// </summary>
    public Transform[] hands;

    public IEnumerator DealWithCatch(Unit target, LayerMask targetMask, float fxDuration)
    {
        AudioManager.PlaySound(hostItem.atkSfx[0],hostItem.GetHostUnit().thisT.position);
        hostItem.GetHostUnit().ShowBob(0);
        yield return new WaitForSeconds(catchTime);
        // Cancels when another unit caught the target during the wait, clearing the host's attack
        // state and target.
        if(target.unitCatchMe != null && target.unitCatchMe != hostItem.GetHostUnit())
        {
            hostItem.ResetHostSPATKState();
            hostItem.ResetHostTarget();
            yield break;
        }
		DynamicMovieCameraManager._instance.StartPlayerMovieCamera(hostItem.GetHostUnit(),true,hostItem.movieCameraChance,hostItem.movieTitlePrefab);
        if(hands.Length == 1)
        {
            Vector3 initp = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            // The catch state lasts the whole effect time, longer than the hold itself.
            target.ApplyCatch(fxDuration, hostItem.GetHostUnit());
            initp = target.transform.position;
            rot = target.transform.rotation;
            target.transform.position = hands[0].position;
            target.transform.rotation = hands[0].rotation;
            // Parenting makes the target follow the hand's animation until it is released.
            target.transform.parent = hands[0];
            yield return new WaitForSeconds(dropTime-catchTime);

            AudioManager.PlaySound(hostItem.atkSfx[1],hostItem.GetHostUnit().thisT.position);
            target.transform.parent = null;
            // Restores the original height and rotation but keeps the x and z where the hand left
            // the target.
            target.transform.position = new Vector3(target.transform.position.x, initp.y, target.transform.position.z);
            target.transform.rotation = rot;
            if(atkEffectPrefab != null)
            {
                ObjectPoolManager.Spawn(atkEffectPrefab, target.transform.position, Quaternion.identity);
			}
            // Requires a ShakeCamera component on the main camera.
            Camera.main.GetComponent<ShakeCamera>().ShakeIt();
			PaintGroundTool._instance.PaintOnce(target.thisT.position,1.0f,2);
        }
        else
        {
            Collider[] cols = Physics.OverlapSphere(target.thisT.position, catchRadius, targetMask);
            // Colliders are paired with hands by index; e.g. 5 units in range and 2 hands grab 2
            // units, and no hands grab none but still wait.
            int no = Mathf.Min(cols.Length,hands.Length);

            Vector3[] initpos = new Vector3[no];
            Quaternion[] rots = new Quaternion[no];
            for(int i = 0; i < no; i++)
            {
                Unit u = cols[i].GetComponent<Unit>();
                // If any unit in range is held by another host, the whole catch is cancelled and
                // the units already grabbed in earlier loop steps are put back where they stood.
                if(u.unitCatchMe != null && u.unitCatchMe != hostItem.GetHostUnit())
                {
                    for(int j = 0; j < i; j++)
                    {
                        cols[j].transform.parent = null;
                        cols[j].transform.position = initpos[j];
                        cols[j].transform.rotation = rots[j];
                    }
                    hostItem.ResetHostSPATKState();
                    hostItem.ResetHostTarget();
                    yield break;
                }
                initpos[i] = cols[i].transform.position;
                rots[i] = cols[i].transform.rotation;
                cols[i].transform.position = hands[i].position;
                cols[i].transform.rotation = hands[i].rotation;
                cols[i].transform.parent = hands[i];
                u.ApplyCatch(fxDuration, hostItem.GetHostUnit());
            }

            yield return new WaitForSeconds(dropTime-catchTime);

            // Every grabbed unit is released at its current x and z, with its original height and
            // rotation restored.
            for(int i = 0; i < no; i++)
            {
                cols[i].transform.parent = null;
                cols[i].transform.position = new Vector3(cols[i].transform.position.x, initpos[i].y, cols[i].transform.position.z);
                cols[i].transform.rotation = rots[i];
                if(atkEffectPrefab != null)
                {
                    ObjectPoolManager.Spawn(atkEffectPrefab, cols[i].transform.position, Quaternion.identity);
                }
            }
        }
    }
}

/// <summary>
/// Plays the first attack sound and waits for the effect duration; hits still come from the item's
/// offset loop, and selfAsCenter defaults to true, which centers them on the host.
/// </summary>
[System.Serializable]
public class SpecialRotateHit
{
    public bool useRotate;
    [HideInInspector]
    public SpecialAttackItem hostItem;
    public bool selfAsCenter = true;

    public IEnumerator DealWithRotate(float fxDuration)
    {
        AudioManager.PlaySound(hostItem.atkSfx[0],hostItem.GetHostUnit().thisT.position);
        yield return new WaitForSeconds(fxDuration);
    }
}
