/*
 * Holds one screen skill's inspector settings and runs its effects as coroutines: each waits a
 * delay, finds creeps on the two creep layers inside a sphere, and damages, slows, stuns or
 * grounds them. The preparing flag is mirrored onto the linked ScreenSkillSlot's cross and hint
 * markers, and CoolDown makes the skill available again after cooldown seconds.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class ScreenSkillItem
{
	[SerializeField]
	public GameObject effectPrefab;

	public AudioClip effectSfx;

	[SerializeField]
	public GameObject[] buffPrefabs;

	/// <summary>
	/// Backing field for preparing; it only changes while a slot is linked.
	/// </summary>
	private bool _preparing = false;

	[SerializeField]
	public int[] costRes;

	/// <summary>
	/// Filled in by ScreenSkillSlot.Start, so it stays null until that slot has started.
	/// </summary>
	[HideInInspector]
	public ScreenSkillSlot slot = null;

	public LayerMask castLayer = 1;

	[SerializeField]
	public string name = string.Empty;

	[SerializeField]
	public int id = -1;

	[SerializeField]
	public float cooldown = 1;

	/// <summary>
	/// CoolDown sets this back to true; a slot shows a message instead of preparing the skill while
	/// it is false.
	/// </summary>
	[SerializeField]
	public bool avaliable = true;

	[SerializeField]
	public bool preparing
	{
		get
		{
			return _preparing;
		}

		set
		{
			// Without a linked slot the assignment is dropped, so preparing stays false before the
			// slot's Start has run.
			if (slot)
			{
				slot.ShowCross(value);
				_preparing = value;
			}
			
		}
	}
	
	/// <summary>
	/// Run as a coroutine, it waits cooldown seconds of scaled game time and then reopens the
	/// skill.
	/// </summary>
	public IEnumerator CoolDown()
	{
		yield return new WaitForSeconds(this.cooldown);
		avaliable = true;
	}

	public IEnumerator AOEDamage(Vector3 pos, float range, _ModifierType modType, float damage, int dmgType, float delay)
	{
		yield return new WaitForSeconds(delay);

		// Bit mask holding the ground creep and flying creep layers, so the sphere query hits
		// both.
		LayerMask mask = ( 1 << LayerManager.LayerCreep()) | ( 1 << LayerManager.LayerCreepF());

		Collider[] cols = Physics.OverlapSphere(pos, range, mask);
		
		foreach (Collider col in cols)
		{
			Unit unit = col.gameObject.GetComponent<Unit>();

			// Addictive deals damage as a flat amount of dmgType, percentage passes damage to
			// ApplyDamagePercentage, and any other modifier value deals nothing.
			if(modType == _ModifierType.addictive)
			{
				unit.ApplyDamage(damage,dmgType, null);
			}

			if (modType == _ModifierType.percentage)
			{
				unit.ApplyDamagePercentage(damage, null);
			}
		}

	} 
	
	public IEnumerator AOEDotUnit(Vector3 pos, float range, float delay, float duration, float damage, float interval)
	{
		yield return new WaitForSeconds(delay);
		

		float totaltime = 0;
		LayerMask mask = ( 1 << LayerManager.LayerCreep()) | ( 1 << LayerManager.LayerCreepF());
		
		float intv = 0;
		
		// Time is summed from frame deltas and intv resets to zero rather than keeping the
		// overshoot, so ticks land slightly later than every interval seconds and the last one may
		// not fit inside duration.
		while (totaltime < duration) 
		{
			totaltime += Time.deltaTime;
			intv += Time.deltaTime;

			if(intv >= interval)
			{
				Collider[] cols = Physics.OverlapSphere(pos, range, mask);
				foreach (Collider col in cols)
				{
					Unit unit = col.gameObject.GetComponent<Unit>();
					unit.ApplyDamage(damage, 0, null);
				}
				intv = 0;

				// Roughly 70 percent of ticks also shake the main camera.
				if(Random.Range(0.0f,1.0f) < 0.7f)
				{
					Camera.main.GetComponent<ShakeCamera>().ShakeIt();
				}

			}

			yield return null;
		}
	}

	public IEnumerator IceStorm(Vector3 pos, float range, float delay, float stunTime, float duration)
	{
		yield return new WaitForSeconds(delay);
		
		
		LayerMask mask = ( 1 << LayerManager.LayerCreep()) | ( 1 << LayerManager.LayerCreepF());

		Collider[] cols = Physics.OverlapSphere(pos, range, mask);
		foreach (Collider col in cols)
		{
			Unit unit = col.gameObject.GetComponent<Unit>();
			// Each creep gets its own Slow, fixed at 5 seconds with factor 0.75.
			Slow s = new Slow();
			s.duration = 5;
			s.slowFactor = 0.75f;
			unit.ApplySlow(s);

		}
	}

	public IEnumerator EleckBall(Vector3 pos, float range, float delay, float stunTime, float duration)
	{
		yield return new WaitForSeconds(delay);
		
		LayerMask mask = ( 1 << LayerManager.LayerCreep()) | ( 1 << LayerManager.LayerCreepF());
				
		Collider[] cols = Physics.OverlapSphere(pos, range, mask);
		foreach (Collider col in cols)
		{
			UnitCreep unit = col.gameObject.GetComponent<UnitCreep>();
			// Every creep hit is stunned for stunTime and takes a fixed 75 damage of type 0.
			unit.ForceStun(stunTime);
			unit.ApplyDamage(75f, 0, null);

			// Flying creeps are dropped by their flight offset and marked not flying, which
			// grounds them for duration seconds.
			if(unit.gameObject.layer == LayerManager.LayerCreepF())
			{
				unit.transform.position -= Vector3.up * unit.flightHeightOffset;	
				unit.flying = false;
			}
		}

		yield return new WaitForSeconds(duration);

		// This reuses the colliders hit earlier, so only units lowered above are raised back by
		// the same offset; a creep destroyed during the wait is skipped.
		foreach (Collider col in cols)
		{
			if(col == null) continue;
			UnitCreep unit = col.gameObject.GetComponent<UnitCreep>();
			
			if(unit.gameObject.layer == LayerManager.LayerCreepF())
			{
				unit.transform.position += Vector3.up * unit.flightHeightOffset;	
				unit.flying = true;
			}
		}


	}
}
