/*
 * Drives a hero's active skills and one passive skill. Start reads each skill's level from
 * PlayerData and registers animations and effect prefabs, Update polls cooldowns and keeps the
 * first ready skill in currentItem, and FireMagic starts that skill's coroutine through the method
 * name held in SkillFunc. Most skill coroutines follow one timeline: set atk.FiringSkill, play the
 * animation, wait part of it, spawn the effect and sound, wait applyEffectTime, apply the effect,
 * then wait out the remaining animation time. At the end they clear FiringSkill and currentItem
 * and restart the skill's cooldown. Timed buffs are undone by separate restore coroutines, and
 * OnDisable stops every coroutine and clears the firing flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class UnitHeroSkill : MonoBehaviour {
	/// <summary>
	/// Key into PlayerData._intance.hero. Start reads per-skill levels from that entry, so it must
	/// exist and hold at least as many values as there are skills.
	/// </summary>
	public string heroDataKey = string.Empty;
	
	/// <summary>
	/// Order matters. Index i takes level i from the player data, and PassiveDamageDown reads
	/// skills[3].
	/// </summary>
	public SkillItem[] skills;
	
	public UnitHeroAttack atk;
	
	/// <summary>
	/// Only element 0 is used. DevilCry, ShieldUp and DamageUpOnce show its renderer during the
	/// cast and hide it at the end, and OnDisable hides it too.
	/// </summary>
	public GameObject[] attachObjs;
	/// <summary>
	/// FireMagic sets this before each cast to the animation length divided by animSpeed. The
	/// coroutines use it to decide how long FiringSkill stays set.
	/// </summary>
	[HideInInspector]
	public float totalItemTime;
	
	private Queue<SkillItem> list = new Queue<SkillItem>();
	
	/// <summary>
	/// The skill chosen to fire next. Update fills it only while it is empty, so other ready skills
	/// wait until a coroutine, FireMagic or NullCurrentItem clears it.
	/// </summary>
	private SkillItem currentItem;
	
	private SkillItem readyItem;
	
	/// <summary>
	/// Targeted casts copy the target and its position at cast start, so the effect lands where the
	/// target stood then, even if it moves during the wait.
	/// </summary>
	private Unit castTarget;
	
	private Vector3 targetPos;
	
	void Awake () {
		// atk stays null if there is no UnitHeroAttack. OnEnable and OnDisable check for that, but
		// the other methods dereference it directly.
		this.atk = this.GetComponent<UnitHeroAttack>();
		
		this.ReadFromConfig();
	}
	void Start () {
		// lvs holds one stored level per skill, read by index. The conversion below turns it into
		// a zero-based table index plus the raw value.
		var lvs = PlayerData._intance.hero[this.heroDataKey];
		for (int i = 0; i < skills.Length; i ++) {
			// Stored level 3 gives skillLevel 2, which picks the third entry of each four-entry
			// table in the coroutines. Levels 0 and 1 both give skillLevel 0, and realLevel keeps
			// the raw value.
			if ((int)lvs[i] >= 1) {
				this.skills[i].skillLevel = (int)lvs[i] - 1;
			}
			else{
				this.skills[i].skillLevel = 0;
			}
			this.skills[i].realLevel = (int)lvs[i];
		}
		
		foreach (var item in skills) {
			item.skill = this;
			if (item.heroAnim != null) {
				// The clip is registered under the skill's name, and every coroutine plays it with
				// PlayAnim(it.name), so the two names must match.
				atk.unit.AddAnimClip(item.heroAnim, item.name, 10);
				atk.unit.SetAnimSpeed(item.name, item.animSpeed);
			}
			if (item.effectPrefab != null) {
				ObjectPoolManager.New(item.effectPrefab, 1);
			}
			
			// skill is assigned before InitItem, so the item can reach back to this component from
			// that point.
			item.InitItem();
		}
	}
	
	/// <summary>
	/// Restarts every cooldown and clears the firing flag, so a re-enabled hero begins with no cast
	/// in progress.
	/// </summary>
	void OnEnable() {
		if (atk)
			atk.FiringSkill = false;
		
		for (int i = 0; i < skills.Length; i ++) {
			skills[i].ResetCoolDown();
		}
	}
	
	void Update () {
		// No skill is polled or picked while time runs slower than normal, including a pause at 0.
		if (Time.timeScale < 1f) {
			return;
		}
		// While the unit is in an abnormal state, force-moving or dashing, cooldowns are not
		// polled and no new skill is selected.
		if (atk.unit.InUnNormalState() || atk.unit.ForceMoving || atk.unit.Dashing) {
			return;
		}
		
		for (int i = 0; i < skills.Length; i ++) {
			// A skill whose stored level is 0 is never polled, so it can never become currentItem.
			if (skills[i].ActiveInList && skills[i].realLevel > 0) {
				readyItem = skills[i].WaitCoolDown();
				// WaitCoolDown is still called for every eligible skill each frame, but only the
				// first ready one in array order is kept. If skills 1 and 2 are both ready and
				// nothing is selected, skill 1 wins and skill 2 waits.
				if (readyItem != null && currentItem == null) {
					currentItem = readyItem;
				}
			}
		}
		
	}
	
	
	void OnDisable() {
		// Stopping coroutines can end a cast midway, so its own cleanup never runs. That is why
		// the firing flag and the attached renderer are reset here.
		this.StopAllCoroutines();
	
		if (atk)
			atk.FiringSkill = false;
		
		// attachObjs must be assigned, because Length is read even when no skill uses it.
		if (attachObjs.Length > 0) {
			attachObjs[0].GetComponent<Renderer>().enabled = false;
		}
	}
	
	public void FireMagic() {
		// A cast starts only when a skill is selected, that skill reports it can fire now, and no
		// other skill is mid-cast.
		if (currentItem != null && currentItem.canFireNow && !atk.FiringSkill) {
			// Example: a 2 s clip at animSpeed 0.5 gives totalItemTime 4 s.
			this.totalItemTime = currentItem.heroAnim.length / currentItem.animSpeed;
			
			// An OnlyInBattle skill with no target is dropped rather than cast. Its cooldown is
			// not restarted here.
			if (currentItem.OnlyInBattle && atk.target == null) {
				currentItem = null;
				return;
			}
			
			// StartCoroutine(string, object) looks the coroutine up by method name on this
			// component. SkillFunc must therefore match one of the IEnumerator names below, and
			// renaming one requires changing the stored names too.
			this.StartCoroutine(currentItem.SkillFunc, currentItem);
		}
	}
	
	/// <summary>
	/// True as soon as any skill, selected or not, reports it can fire now.
	/// </summary>
	public bool IsApplicable() {
		foreach (var item in skills) {
			if (item.canFireNow) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns false when no skill is selected.
	/// </summary>
	public bool UseHitBacked() {
		if (this.currentItem != null) {
			return this.currentItem.useDeadHitBack;
		}
		return false;
	}
	
	public bool IsFiring() {
		return atk.FiringSkill;
	}
	
	/// <summary>
	/// Lets other components drop the selected skill so Update can pick another.
	/// </summary>
	public void NullCurrentItem() {
		currentItem = null;
	}
	
	
	public void ReadFromConfig() {
	}
	
	/// <summary>
	/// Heals every active Ally-tagged object by a per-level amount.
	/// </summary>
	IEnumerator RestoreHP(SkillItem it) {
		atk.FiringSkill = true;
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[9]);
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		// Captured after the sound starts. The final wait subtracts the real time spent since then
		// from totalItemTime.
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		// Example: magicAnimOffset 0.5, a 2 s clip and animSpeed 1 give a 1 s wait before the
		// effect appears.
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
		}
		if (it.effectSound != null) {
			AudioManager.PlaySound(it.effectSound, atk.unit.thisT.position);
		}
		yield return new WaitForSeconds(it.applyEffectTime);
		
			// Level index 2 heals 100 HP. Each Ally-tagged object must carry a Unit component.
			int[] genHP = new int[]{35, 65, 100, 135};
			var ary = GameObject.FindGameObjectsWithTag("Ally");
			for (int i = 0; i < ary.Length; i ++) {
				var o = ary[i];
				if (o.activeInHierarchy) {
					Unit u = o.GetComponent<Unit>();
					u.HPAttribute.GainHP(genHP[it.skillLevel]);
				}
			}
		
		// Example: totalItemTime 2 s and 1 s elapsed give 2 - 1 - 0.6 = 0.4 s more. A result of
		// zero or less skips the wait, so the cast ends 0.6 s before the animation would.
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		
		// These three steps re-arm the skill. Without them FiringSkill stays true and FireMagic
		// never starts another cast.
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// Grounds flying enemies carrying the EnemyFly tag.
	/// </summary>
	IEnumerator FlyerDown(SkillItem it) {
		atk.FiringSkill = true;
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[10]);
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
		}
		if (it.effectSound != null) {
			AudioManager.PlaySound(it.effectSound, atk.unit.thisT.position);
		}
		yield return new WaitForSeconds(it.applyEffectTime);
		
		bool bRunEffect = false;
		var ary = GameObject.FindGameObjectsWithTag("EnemyFly");
		for (int i = 0; i < ary.Length; i ++) {
			var o = ary[i];
			if (o.activeInHierarchy) {
				UnitCreep u = o.GetComponent<UnitCreep>();
				// Each flying creep drops by its own flight offset, stops flying and moves to the
				// creep layer. Creeps already grounded are left alone.
				if (u.flying) {
					u.transform.position -= Vector3.up * u.flightHeightOffset;
					u.flying = false;
					u.gameObject.layer = LayerManager.LayerCreep();
				}
			}
		}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// Tries to stun the EnemyBoss-tagged object.
	/// </summary>
	IEnumerator StunSong(SkillItem it) {
		var tempObj = GameObject.FindGameObjectWithTag("EnemyBoss");
		UnitCreep u = null;
		// With no boss present, the cast ends at once but still restarts the cooldown, so the
		// skill is tried again later instead of staying selected.
		if (tempObj == null) {
			atk.FiringSkill = false;
			currentItem = null;
			it.ResetCoolDown();
			yield break;
		}
		u = tempObj.GetComponent<UnitCreep>();
		atk.unit.thisT.LookAt(u.thisT);
		atk.FiringSkill = true;
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		// The boss is checked again after the wait, since it may have been destroyed or
		// deactivated meanwhile.
		if (it.effectPrefab && u && u.gameObject.activeInHierarchy) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
		}
		if (it.effectSound != null) {
			AudioManager.PlaySound(it.effectSound, atk.unit.thisT.position);
		}
		yield return new WaitForSeconds(it.applyEffectTime);
		if (u && u.gameObject.activeInHierarchy) {
			float[] stun = new float[]{1f, 2f, 3f, 5f};
			// The stun lands on a 25% roll. At level index 3 it lasts 5 s, and the notification is
			// shown only on a hit.
			if (Random.Range(0f, 1f) < 0.25f) {
				u.ForceStun(stun[it.skillLevel]);
				NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[11]);
			}
		}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// Gives a per-level chance to fully damage non-boss creeps within 3 units of the hero.
	/// </summary>
	IEnumerator Kill3Meter(SkillItem it) {
		float[] ratio = new float[]{0.03f, 0.1f, 0.15f, 0.45f};
		// The roll must not exceed the level's ratio. At level index 1 that is about a 10% chance
		// to proceed. Otherwise the skill ends quietly and its cooldown restarts.
		if (Random.Range(0f, 1f) > ratio[it.skillLevel]) {
			atk.FiringSkill = false;
			currentItem = null;
			it.ResetCoolDown();
			yield break;
		}
		// Only a successful roll reaches this point, and it needs atk.target to be set.
		castTarget = this.atk.target;
		targetPos = castTarget.thisT.position;
		atk.FiringSkill = true;
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[12]);
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
		}
		if (it.effectSound != null) {
			AudioManager.PlaySound(it.effectSound, atk.unit.thisT.position);
		}
		yield return new WaitForSeconds(it.applyEffectTime);
		// The mask ORs the two creep layers, so both ground and second-layer creeps inside 3 units
		// are hit.
		Collider[] c = Physics.OverlapSphere(atk.unit.thisT.position, 3f, 1 << LayerManager.LayerCreep() | 1 << LayerManager.LayerCreepF());
		if (c != null && c.Length > 0) {
			for (int i =0; i < c.Length; i ++ ) {
				UnitCreep u = c[i].GetComponent<UnitCreep>();
				// EnemyBoss-tagged creeps are skipped. Every other collider found must carry a
				// UnitCreep.
				if (u.gameObject.tag != "EnemyBoss") {
					u.ApplyDamagePercentage(1f, atk.unit);
				}
			}
		}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// Slows creeps around the hero while showing the attached object.
	/// </summary>
	IEnumerator DevilCry(SkillItem it) {

		castTarget = this.atk.target;
		targetPos = castTarget.thisT.position;
		atk.FiringSkill = true;
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[13]);
		atk.unit.PlayAnim(it.name);
		// preTime is taken after this 0.3 s delay, so the delay is not subtracted from
		// totalItemTime and FiringSkill stays set about 0.3 s longer than in the other skills.
		yield return new WaitForSeconds(0.3f);
		attachObjs[0].GetComponent<Renderer>().enabled = true;
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			// The effect appears at the target's captured position, while the slow is applied
			// around the hero.
			var o = ObjectPoolManager.Spawn(it.effectPrefab, targetPos, Quaternion.identity);
		}

		yield return new WaitForSeconds(it.applyEffectTime);
		float[] slow = new float[]{0.1f, 0.25f, 0.35f, 0.8f};
		// One Slow instance is shared by every creep hit. It lasts 3 with slowFactor 0.25 at level
		// index 1.
		Slow s = new Slow();
		s.duration = 3;
		s.slowFactor = slow[it.skillLevel];
		Collider[] c = Physics.OverlapSphere(atk.unit.thisT.position, 3f, 1 << LayerManager.LayerCreep() | 1 << LayerManager.LayerCreepF());
		if (c != null && c.Length > 0) {
			for (int i =0; i < c.Length; i ++ ) {
				UnitCreep u = c[i].GetComponent<UnitCreep>();
				u.ApplySlow(s);
				UnitHUDText hud = u.GetComponent<UnitHUDText>();
				if (hud) {
					hud.SetRedText("!!!");
				}
			}
		}

		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		attachObjs[0].GetComponent<Renderer>().enabled = false;
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// Damages every creep within 3 units of the hero. Unlike most skills, its effect sound plays
	/// at cast start.
	/// </summary>
	IEnumerator Damage3Meter(SkillItem it) {
		castTarget = this.atk.target;
		targetPos = castTarget.thisT.position;
		atk.FiringSkill = true;
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[14]);
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		if (it.effectSound != null) {
			AudioManager.PlaySound(it.effectSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
		}
	
		yield return new WaitForSeconds(it.applyEffectTime);
		
		// At level index 2, each creep inside the sphere takes 55 of the hero's damage type.
		int[] dmg = new int[]{15, 35, 55, 100};
		
		Collider[] c = Physics.OverlapSphere(atk.unit.thisT.position, 3f, 1 << LayerManager.LayerCreep() | 1 << LayerManager.LayerCreepF());
		if (c != null && c.Length > 0) {
			for (int i =0; i < c.Length; i ++ ) {
				UnitCreep u = c[i].GetComponent<UnitCreep>();
				u.ApplyDamage(dmg[it.skillLevel], atk.unit.damageType, atk.unit);
			}
		}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// Raises the armour type of nearby heroes for a while.
	/// </summary>
	IEnumerator ShieldUp(SkillItem it) {
		atk.FiringSkill = true;
		atk.unit.PlayAnim(it.name);
		
		yield return new WaitForSeconds(0.4f);
		attachObjs[0].GetComponent<Renderer>().enabled = true;
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
		
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, o.transform.position);
			}
		}

		yield return new WaitForSeconds(it.applyEffectTime);
		// The radius grows with level: index 0 covers 1.5 units and index 3 covers 4.
		float[] radius = new float[]{1.5f, 2f, 3.5f, 4f};
		
		// The mask covers both the hero layer and the user-controlled hero layer, so the caster
		// itself can be included.
		Collider[] c = Physics.OverlapSphere(atk.unit.thisT.position, radius[it.skillLevel], 1 << LayerManager.LayerHero() | 1 << LayerManager.LayerHeroUserControl());
		List<int> lastArmor = new List<int>();
		List<Unit> heros = new List<Unit>();
		if (c != null && c.Length > 0) {
			for (int i =0; i < c.Length; i ++ ) {
			if (c[i].gameObject.activeInHierarchy) {
				Unit u = c[i].GetComponent<Unit>();
				// Only armour types 0 to 2 are raised, by one, so the buffed value stays at most
				// 3. Each buffed hero needs a child named shieldUp with a Renderer.
				if (u.armorType >= 0 && u.armorType <= 2) {
						heros.Add(u);
						lastArmor.Add(u.armorType);
						u.armorType += 1;
						u.transform.Find("shieldUp").GetComponent<Renderer>().enabled = true;
					}
					
				}
			}
		}
		// The restore coroutine and the notification run only when at least one hero was buffed.
		if (heros.Count > 0) {
			this.StartCoroutine(ShieldRestore(heros.ToArray(), lastArmor.ToArray()));
			NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[15]);
		}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		attachObjs[0].GetComponent<Renderer>().enabled = false;
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// After 5 s, this takes back the one armour type that its cast added to each hero, so
	/// overlapping casts leave each hero at its own armour once both have expired.
	/// </summary>
	IEnumerator ShieldRestore(Unit[] units, int[] lastArmor) {
		yield return new WaitForSeconds(5f);
		for (int i = 0; i < units.Length; i ++ ) {
			units[i].armorType -= 1;
			units[i].transform.Find("shieldUp").GetComponent<Renderer>().enabled = false;
		}
	}
	
	/// <summary>
	/// Adds flat damage to this hero until the end of its next attack.
	/// </summary>
	IEnumerator DamageUpOnce(SkillItem it) {
		atk.FiringSkill = true;
		atk.unit.PlayAnim(it.name);

		yield return new WaitForSeconds(0.4f);
		attachObjs[0].GetComponent<Renderer>().enabled = true;
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
				
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, o.transform.position);
			}
		}

		yield return new WaitForSeconds(it.applyEffectTime);
		int[] dmg = new int[]{5, 10, 25, 50};
		// The table must stay identical to the one in CheckDamageUpFinish, which subtracts the
		// same amount. Level index 3 adds and later removes 50.
		this.atk.damage += dmg[it.skillLevel];
		atk.unit.transform.Find("dmgUp").GetComponent<Renderer>().enabled = true;
		this.StartCoroutine(CheckDamageUpFinish(it));
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[16]);
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;
		attachObjs[0].GetComponent<Renderer>().enabled = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// Waits for an attack to start and then finish before removing the bonus. If the unit is
	/// already attacking, that attack counts.
	/// </summary>
	IEnumerator CheckDamageUpFinish(SkillItem it) {
		while (!atk.unit.attacking) {
			yield return null;
		}
		while (atk.unit.attacking) {
			yield return null;
		}
		int[] dmg = new int[]{5, 10, 25, 50};
		this.atk.damage -= dmg[it.skillLevel];
		atk.unit.transform.Find("dmgUp").GetComponent<Renderer>().enabled = false;
	}
	
	/// <summary>
	/// Lowers the armour type of nearby creeps for 6.5 s.
	/// </summary>
	IEnumerator ShieldDown(SkillItem it) {
		atk.FiringSkill = true;
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, o.transform.position);
			}
		}
		
		yield return new WaitForSeconds(it.applyEffectTime);
		float[] radius = new float[]{1f, 2f, 3.5f, 5.5f};
		
		Collider[] c = Physics.OverlapSphere(atk.unit.thisT.position, radius[it.skillLevel], 1 << LayerManager.LayerCreep() | 1 << LayerManager.LayerCreepF());
		List<int> lastArmor = new List<int>();
		List<Unit> creeps = new List<Unit>();
		if (c != null && c.Length > 0) {
			for (int i =0; i < c.Length; i ++ ) {
			
				Unit u = c[i].GetComponent<Unit>();
				// The ranges are checked from low to high and each match lowers the value. A
				// lowered value never lands in a later range, so each creep is lowered at most
				// once: 6 becomes 5, and 12 becomes 11. Values outside these ranges are untouched.
				if (u.armorType >= 1 && u.armorType <= 3) {
					creeps.Add(u);
					lastArmor.Add(u.armorType);
					u.armorType -= 1;
				}
				if (u.armorType >= 5 && u.armorType <= 7) {
					creeps.Add(u);
					lastArmor.Add(u.armorType);
					u.armorType -= 1;
				}
				if (u.armorType >= 12 && u.armorType <= 13) {
					creeps.Add(u);
					lastArmor.Add(u.armorType);
					u.armorType -= 1;
				}
				if (u.armorType >= 15 && u.armorType <= 16) {
					creeps.Add(u);
					lastArmor.Add(u.armorType);
					u.armorType -= 1;
				}
			}
		}
		// The restore starts only if some creep was lowered, but notification 17 is shown either
		// way.
		if (creeps.Count > 0) {
			this.StartCoroutine(ShieldRestore2(creeps.ToArray(), lastArmor.ToArray()));
		
		}
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[17]);
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;

		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// After 6.5 s, raises each listed unit's armour type by one, skipping units that no longer
	/// exist.
	/// </summary>
	IEnumerator ShieldRestore2(Unit[] units, int[] lastArmor) {
		yield return new WaitForSeconds(6.5f);
		for (int i = 0; i < units.Length; i ++ ) {
			if (units[i] != null) {
				units[i].armorType += 1;
			}
		}
	}
	
	/// <summary>
	/// Boosts the damage of every tower within 10 units for 15 s, with a per-class amount.
	/// </summary>
	IEnumerator TowerDamageUp(SkillItem it) {
		atk.FiringSkill = true;
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.unit.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, o.transform.position);
			}
		}
		
		yield return new WaitForSeconds(it.applyEffectTime);
		
		float[] dmgArrow = new float[]{1, 3, 5, 7};
		float[] dmgMagic = new float[]{1, 5, 6, 9};
		float[] dmgCannon = new float[]{1, 5, 9, 12};
		
		Collider[] c = Physics.OverlapSphere(atk.unit.thisT.position, 10, 1 << LayerManager.LayerTower());
		List<float> dmg = new List<float>();
		List<int> levels = new List<int>();
		List<UnitTower> towers = new List<UnitTower>();
		if (c != null && c.Length > 0) {
			for (int i =0; i < c.Length; i ++ ) {
				UnitTower u = c[i].GetComponent<UnitTower>();
				towers.Add(u);
				// Each tower's current level is stored so TowerDmgRestore can tell whether it
				// changed during the buff.
				dmg.Add(u.GetDamage());
				levels.Add(u.GetLevel());
				// Only Arrow, Magic and Cannon towers get a bonus. Towers of any other class are
				// listed but unchanged.
				if (u.towerClass == _TowerClass.Arrow) {
					u.AddDamage(dmgArrow[it.skillLevel]);
				}
				if (u.towerClass == _TowerClass.Magic) {
					u.AddDamage(dmgMagic[it.skillLevel]);
				}
				if (u.towerClass == _TowerClass.Cannon) {
					u.AddDamage(dmgCannon[it.skillLevel]);
				}
				
			}
		}
		if (towers.Count > 0) {
			this.StartCoroutine(TowerDmgRestore(towers.ToArray(), levels.ToArray(), dmg.ToArray(), it.skillLevel));
		}
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[18]);
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;

		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// After 15 s, subtracts the same per-class amount, but only from towers that still exist at
	/// their recorded level. A Magic tower buffed at level index 2 gains 6 and later loses 6. If it
	/// was upgraded meanwhile, its damage is not reduced.
	/// </summary>
	IEnumerator TowerDmgRestore(UnitTower[] units, int[] levels, float[] lastDmg, int skillLevel) {
		yield return new WaitForSeconds(15f);
		float[] dmgArrow = new float[]{1, 3, 5, 7};
		float[] dmgMagic = new float[]{1, 5, 6, 9};
		float[] dmgCannon = new float[]{1, 5, 9, 12};
		
		for (int i = 0; i < units.Length; i ++ ) {
			if (units[i] != null && levels[i] == units[i].GetLevel()) {
				if (units[i].towerClass == _TowerClass.Arrow) {
					units[i].AddDamage(-dmgArrow[skillLevel]);
				}
				if (units[i].towerClass == _TowerClass.Magic) {
					units[i].AddDamage(-dmgMagic[skillLevel]);
				}
				if (units[i].towerClass == _TowerClass.Cannon) {
					units[i].AddDamage(-dmgCannon[skillLevel]);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Damages creeps within 4 units of the target's captured position.
	/// </summary>
	IEnumerator FireBlast(SkillItem it) {
		castTarget = this.atk.target;
		targetPos = castTarget.thisT.position;
		atk.FiringSkill = true;
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[19]);
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			// The effect is spawned rotated -90 degrees about the X axis.
			var o = ObjectPoolManager.Spawn(it.effectPrefab, targetPos, Quaternion.Euler(-90, 0, 0));
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, targetPos);
			}
		}
	
		yield return new WaitForSeconds(it.applyEffectTime);
		
		int[] dmg = new int[]{25, 50, 80, 125};
		
		Collider[] c = Physics.OverlapSphere(targetPos, 4f, 1 << LayerManager.LayerCreep() | 1 << LayerManager.LayerCreepF());
		if (c != null && c.Length > 0) {
			for (int i =0; i < c.Length; i ++ ) {
				UnitCreep u = c[i].GetComponent<UnitCreep>();
				u.ApplyDamage(dmg[it.skillLevel], atk.unit.damageType, atk.unit);
			}
		}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;

		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// The last attacker this hero weakened. It stops the same attacker from being weakened again
	/// on every hit.
	/// </summary>
	private Unit damageDownAttacker;
	
	/// <summary>
	/// Scales down the damage of a creep that hits this hero, using skills[3]'s level.
	/// </summary>
	public void PassiveDamageDown() {
		
		// Acts only when the latest attacker differs from the stored one. A second creep and then
		// the first again would reapply to the first.
		if (atk.unit.lastUnitAttackMe != null && damageDownAttacker != atk.unit.lastUnitAttackMe) {
			this.damageDownAttacker = atk.unit.lastUnitAttackMe;
			var skill = skills[3];
			float[] dmgDown = new float[]{0.95f, 0.9f, 0.85f, 0.8f};
			UnitCreep u = this.damageDownAttacker as UnitCreep;
			if (u != null) {
				u.unitCreepAttack.SetDamgePercent(dmgDown[skill.skillLevel]);
				// At level index 1 the factor is 0.9, and the text shows messageItems[36] followed
				// by round((1 - 0.9) * 100) = 10 and a percent sign.
				u.GetComponent<UnitHUDText>().SetRedText(ScreenSkillManager._instance.messageItems[36] + Mathf.RoundToInt((1 - dmgDown[skill.skillLevel]) * 100f) + "%");
			}
		}
	}
	
	
	/// <summary>
	/// Damages creeps within 5 units of the target's captured position. Level index 3 deals 130.
	/// </summary>
	IEnumerator ArrowRain(SkillItem it) {
		castTarget = this.atk.target;
		targetPos = castTarget.thisT.position;
		atk.FiringSkill = true;
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[20]);
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, targetPos, Quaternion.identity);
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, targetPos);
			}
		}

		yield return new WaitForSeconds(it.applyEffectTime);
		
		int[] dmg = new int[]{35, 50, 80, 130};
		
		Collider[] c = Physics.OverlapSphere(targetPos, 5f, 1 << LayerManager.LayerCreep() | 1 << LayerManager.LayerCreepF());
		if (c != null && c.Length > 0) {
			for (int i =0; i < c.Length; i ++ ) {
				UnitCreep u = c[i].GetComponent<UnitCreep>();
				u.ApplyDamage(dmg[it.skillLevel], atk.unit.damageType, atk.unit);
			}
		}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	
	/// <summary>
	/// Damages only the target captured at cast start.
	/// </summary>
	IEnumerator FallStone(SkillItem it) {
		castTarget = this.atk.target;
		targetPos = castTarget.thisT.position;
		atk.FiringSkill = true;
		NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[21]);
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab) {
			// The effect spawns 10 units above the captured position, while its sound plays at the
			// position itself.
			var o = ObjectPoolManager.Spawn(it.effectPrefab, targetPos + Vector3.up * 10, Quaternion.identity);
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, targetPos);
			}
		}
	
		yield return new WaitForSeconds(it.applyEffectTime);
		
		int[] dmg = new int[]{45, 60, 100, 150};
		
		// Damage applies only if the captured target is still active after the waits.
		if (castTarget != null && castTarget.gameObject.activeInHierarchy) {
			castTarget.ApplyDamage(dmg[it.skillLevel], atk.unit.damageType, atk.unit);
		}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}	
	
	/// <summary>
	/// Sets the target creep's lifeCost to 0. Boss targets end the skill at once and restart its
	/// cooldown.
	/// </summary>
	IEnumerator NoThreat(SkillItem it) {
		if (this.atk.target != null && this.atk.target.tag == "EnemyBoss") {
			atk.FiringSkill = false;
			currentItem = null;
			it.ResetCoolDown();
			yield break;
		}
		atk.FiringSkill = true;
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab && atk.target) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.target.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, o.transform.position);
			}
		}
	
		yield return new WaitForSeconds(it.applyEffectTime);
		
		// atk.target is read again here, so this applies to whatever the hero targets at this
		// moment.
		if (atk.target) {
			UnitCreep cr = atk.target as UnitCreep;
			if (cr != null) {
				cr.lifeCost = 0;
				UnitHUDText hud = atk.target.GetComponent<UnitHUDText>();
				if (hud) {
					hud.SetYellowText(ScreenSkillManager._instance.messageItems[37]);
					// The success notification is tied to the HUD check, so a creep without
					// UnitHUDText gets lifeCost 0 and no notification.
					NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[22]);
				}
			}
			else{
				
				NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[23]);
			}
		}
		else{
				
				NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[23]);
			}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
	
	/// <summary>
	/// Fully damages the current target. Boss targets end the skill at once and restart its
	/// cooldown.
	/// </summary>
	IEnumerator MoveFromBattle(SkillItem it) {
		if (this.atk.target != null && this.atk.target.tag == "EnemyBoss") {
			atk.FiringSkill = false;
			currentItem = null;
			it.ResetCoolDown();
			yield break;
		}
		atk.FiringSkill = true;
		atk.unit.PlayAnim(it.name);
		if (it.heroSound != null) {
			AudioManager.PlaySound(it.heroSound, atk.unit.thisT.position);
		}
		float preTime = Time.realtimeSinceStartup; //Gets the pre time
	
		yield return new WaitForSeconds(it.magicAnimOffset * it.heroAnim.length / it.animSpeed);
		if (it.effectPrefab && atk.target) {
			var o = ObjectPoolManager.Spawn(it.effectPrefab, atk.target.thisT.position + Vector3.up * 1.5f, Quaternion.identity);
			if (it.effectSound != null) {
				AudioManager.PlaySound(it.effectSound, o.transform.position);
			}
		}
	
		yield return new WaitForSeconds(it.applyEffectTime);
		
		if (atk.target) {
			int[] dmg = new int[]{45, 60, 100, 150};
			// ApplyDamagePercentage(1f) is called on whatever atk.target holds at this point, not
			// on a target captured at cast start.
			atk.target.ApplyDamagePercentage(1f, atk.unit);
			NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[24]);
		}
		else{
				
				NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[25]);
			}
		
		float excuteTime = totalItemTime - ((Time.realtimeSinceStartup) - preTime) - 0.6f;
		if (excuteTime > 0) {
			yield return new WaitForSeconds(excuteTime);
		}
		atk.FiringSkill = false;
		currentItem = null;
		it.ResetCoolDown();
	}
}
