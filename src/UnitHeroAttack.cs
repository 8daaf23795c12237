/*
 * Runs a hero unit's combat. Each frame, Update chases, faces and aims at the current target.
 * Coroutines started in OnEnable either scan for targets and strike on a cooldown, or buff nearby
 * heroes. A player tap becomes a move order: a reusable marker Unit is placed, made the target,
 * and unit.ForceMoving is set, so the same chase code walks the hero to that point. target,
 * meleeState, targetInLos and unit.canAttack are shared flags. Update and ScanForTarget write
 * them, and AttackRoutine reads them to decide when to strike. ApplyEffect then resolves damage,
 * stun, knockback, knock-up and creep aggro.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof (UnitHero))]
[AddComponentMenu("TDTK/InGameObject/HeroAttack")]

public class UnitHeroAttack : MonoBehaviour {
	
	/// <summary>
	/// The UnitHero on the same GameObject, fetched in Awake. Nearly every method dereferences it
	/// without a null check.
	/// </summary>
	[HideInInspector] public UnitHero unit;

	/// <summary>
	/// Melee heroes get AttackRoutine and the chase logic in Update. Any other value starts
	/// SupportRoutine, and Update then does only tap handling.
	/// </summary>
	public _AttackHeroType type = _AttackHeroType.Melee;
	private enum _MeleeState{OutOfRange, Attacking}
	/// <summary>
	/// Becomes Attacking once the hero is in reach and facing the target. ScanForTarget and the
	/// melee raycast branch set it back to OutOfRange.
	/// </summary>
	private _MeleeState meleeState = _MeleeState.OutOfRange;
	/// <summary>
	/// Update uses the larger of this and the target's beenAttackedRadious as reach; for example, 2
	/// against 3.5 gives 3.5. DealWithSelected also stops a move order this far short of a tapped
	/// creep.
	/// </summary>
	public float meleeAttackRange = 2.0f;
	/// <summary>
	/// When set, ScanForTarget switches to unit.lastUnitAttackMe whenever unit.lastAtkUnitChanged
	/// is raised.
	/// </summary>
	public bool AttackHighPrioFirst = true;
	
	public bool shakeCamera = true;
	
	/// <summary>
	/// Chooses the ScanForTarget search shape: sphere, frontal cone or forward raycast.
	/// </summary>
	public _TargetingA targetArea; 
	/// <summary>
	/// Chooses which creep layers GetTargetMask includes and which hero layers GetSupportTargetMask
	/// includes.
	/// </summary>
	public _TargetMode targetMode; 
	/// <summary>
	/// Angle in degrees. The cone search accepts a collider whose direction lies less than this far
	/// from the hero's facing.
	/// </summary>
	public float frontalConeAngle = 35f;
	
	/// <summary>
	/// Optional rotating part. For projectile attacks it turns toward the target, and targetInLos
	/// is true only while it is within 10 degrees.
	/// </summary>
	public Transform turretObject;
	/// <summary>
	/// AttackRoutine replaces an empty array with the hero's own transform. The one-argument
	/// ApplyEffect divides damage by this length, so three points with 30 damage deal 10 each.
	/// </summary>
	public Transform[] shootPos= new Transform[0];
	
	/// <summary>
	/// Update sets this while the hero faces or aims at the target. AttackRoutine strikes only
	/// while it is true.
	/// </summary>
	[HideInInspector] public bool targetInLos;
	/// <summary>
	/// Search radius for ScanForTarget and SupportRoutine. A projectile hero's target is dropped
	/// only beyond 1.25 times this, so 5 becomes 6.25.
	/// </summary>
	public float range = 5.0f;
	public _AttackMode attackMode;
	
	public Unit target;
	/// <summary>
	/// Distance to the target, never less than the hero's own beenAttackedRadious. ScanForTarget
	/// compares it with the drop range.
	/// </summary>
	private float currentTargetDist = 0f;
	
	public _AttackMethod attackMethod = _AttackMethod.Projectile;
	/// <summary>
	/// With Precise, an idle AttackRoutine checks again every frame; otherwise it sleeps a full
	/// cooldown between checks.
	/// </summary>
	public _CDTracking cdTracking;
	public float shakeCameraChance;
	
	public GameObject shootObject;
	
	/// <summary>
	/// Seconds per attack. AttackRoutine waits aniAttackTimeOffset after starting the animation and
	/// then cooldown minus that, so the two waits add up to cooldown.
	/// </summary>
	public float cooldown;
	public float damage = 0.0f;
	public float aoeRadius = 0f;
	public float stun = 0.0f;
	/// <summary>
	/// Applied on hit when IsApplicable returns true. The AOE variants use their own aoeRadius
	/// rather than the damage radius.
	/// </summary>
	public HitBack hitBack = new HitBack();
	public HitFly hitFly = new HitFly();

	private int clipSize = -1;
	private float reloadDuration = 4.0f;
	private int currentClip = 1;
	/// <summary>
	/// SupportRoutine pushes this buff to heroes in range. Its buffID is overwritten with this
	/// unit's ID so that UnBuff removes exactly this buff.
	/// </summary>
	public BuffStat buff;
	
	public bool playAtkFxAtStart;
	public AudioClip[] attackSound;
	/// <summary>
	/// Chance from 0 to 1 that an attack sound plays. It is rolled once before and once after the
	/// hit, and playAtkFxAtStart decides which roll may play.
	/// </summary>
	public float sfxChance = 0.85f;
	
	public AnimationClip animationIdle;
	public AnimationClip animationAttack;
	/// <summary>
	/// Seconds between starting the attack animation and applying the hit.
	/// </summary>
	public float aniAttackTimeOffset = 0.1f;
	/// <summary>
	/// When this array is non-empty, Awake hands it to the unit instead of the single
	/// animationAttack.
	/// </summary>
	public AnimationClip[] animationAttacks;
	
	public float[] aniAttackTimeOffsets;
	
	public int atkFlyAnimID = -1;
	
	/// <summary>
	/// Index into attackSound. Negative or too-large values play nothing.
	/// </summary>
	[HideInInspector] public int atkSoundID;
	
	/// <summary>
	/// Slerp factor per second for turning toward targets and move points.
	/// </summary>
	public float turnTargetSpeed = 3f;
	private Quaternion iniRot = Quaternion.identity;

	/// <summary>
	/// If the hero strays this far from lastHoldPos, HoldPosition makes it walk back. A chase may
	/// trigger a dash only when the chase point is within this distance of lastHoldPos.
	/// </summary>
	[HideInInspector] private float holdRange = 5f;
    public GameObject moveTargetPrefab = null;  
	/// <summary>
	/// The one marker instance made from moveTargetPrefab in Awake. It is reused for every move
	/// order by switching it active and inactive, never destroyed here.
	/// </summary>
	public GameObject moveTargetObj = null;  
	
	/// <summary>
	/// The Unit on moveTargetObj. Making it the target while unit.ForceMoving is set turns the
	/// chase logic into walking to the marker.
	/// </summary>
	private Unit moveTarget;
	
	/// <summary>
	/// Heroes this support hero has buffed. Each SupportRoutine pass compares it with the heroes
	/// currently in range.
	/// </summary>
	private List<Collider> colList = new List<Collider>();
	
	protected bool dash;
	
	[HideInInspector] public UnitHeroTower towerSpawnMe = null;
	[HideInInspector] public ReinForcePoint reinForceBase = null;
    /// <summary>
    /// Optional skill component linked back in Awake. AttackRoutine calls its FireMagic every pass
    /// and waits totalItemTime while FiringSkill is set.
    /// </summary>
    [HideInInspector] public UnitHeroSkill heroSkill;
	public bool FiringSkill=false;
    public delegate void BuffHandler(UnitHeroAttack unitHeroAttack);
    public static event BuffHandler buffE;
	
	void Enable() {
		buffE += Buff;
	}

	void Disable() {
		buffE -= Buff;
	}
	/// <summary>
	/// Tests whether this hero lies within the raising hero's range.
	/// </summary>
	private void Buff(UnitHeroAttack src) {
        if (Vector3.Distance(src.unit.thisT.position, unit.thisT.position) < src.range) {
		}
	}

	/// <summary>
	/// The target position flattened to the hero's height. It is recomputed each frame while a
	/// melee StopNAttack hero chases.
	/// </summary>
	Vector3 movePos;
	
	Vector3 startPos;
	
	/// <summary>
	/// Sets things up once before play. It registers the attack and idle animations, registers
	/// shootObject with the pool, and creates the move marker, deactivating it at once so it shows
	/// only after a move order activates it. Without a UnitHero it returns early, and none of this
	/// setup happens.
	/// </summary>
	void Awake (){
		unit=this.gameObject.GetComponent<UnitHero>();
		if(unit==null){
			return;
		}
		
		if(animationAttacks.Length > 0 ) {
			unit.SetAttackAnimation(animationAttacks);
		}
		else if(animationAttack!=null){
			unit.SetAttackAnimation(animationAttack);
		}	
		
		if(animationIdle!=null){
			unit.SetIdleAnimation(animationIdle);
		}

		if(shootObject!=null){
			ObjectPoolManager.New(shootObject, 1);
		}
		
		if(moveTargetPrefab!=null){
			moveTargetObj=(GameObject)GameObject.Instantiate(moveTargetPrefab, transform.position, Quaternion.identity);
			UnSpawnTargetObj();
		}
        heroSkill = GetComponent<UnitHeroSkill>();
        if (heroSkill) {
            heroSkill.atk = this;
        }
	}
	public bool attackStrategicPointOnly = false;
	public int damageType;
	void Start (){

	}
	/// <summary>
	/// Any abnormal unit state clears canAttack so that AttackRoutine holds off, and it also skips
	/// tap handling for that frame.
	/// </summary>
	void Update (){
		
		if(unit.InUnNormalState()){ unit.canAttack=false; return; }


		CheckTapOnHero();
		
		if(type == _AttackHeroType.Melee){
		
			if(target!=null){
				
				if(attackMethod == _AttackMethod.Melee){
					if(attackMode == _AttackMode.StopNAttack){
						
						LayerMask mask=GetTargetMask();
						
						// Reach is whichever is larger, the hero's melee range or the target's hit
						// radius.
						float tempAtkRange = Mathf.Max(meleeAttackRange, target.beenAttackedRadious);
						
						bool outOfRange = false;
                            movePos = target.thisT.position;						
                            movePos.y = unit.thisT.position.y;
						// On a move order the hero must get within 0.5 of the marker. Otherwise it
						// stops as soon as the target is within attack reach.
						if(unit.ForceMoving){
							outOfRange = Vector3.Distance(unit.thisT.position, movePos) >= 0.5f;
						}
						else {
							outOfRange=Vector3.Distance(unit.thisT.position, movePos) >= tempAtkRange;
						}
						
						if(outOfRange) {
							if(unit.ForceMoving){
								unit.canAttack=false;
								
								MoveToPoint(movePos);
								unit.ResumeMoving();
								unit.PlayMove();
								
							}
							else if(!unit.attacking&&!FiringSkill){
								unit.canAttack = false;
								
								MoveToPoint(movePos);
								unit.ResumeMoving();
								unit.PlayMove();
								// A dash is allowed only if none is running and the chase point
								// lies within holdRange of lastHoldPos.
								if(unit.DashAble && !unit.Dashing && Vector3.Distance(movePos, lastHoldPos) <= holdRange)
									unit.ApplyDash(target);
							}
						}
						else{
							// clear the target's ForceMoving , if set
							if(unit.ForceMoving){
								unit.StopMoving();
								unit.PlayIdle();
								target=null;
								if(moveTarget){ UnSpawnTargetObj();moveTarget=null; }
								unit.ForceMoving=false;
								return;
							}
							
							unit.canAttack=true;
							// The hero turns only around the vertical axis and counts as facing
							// within 30 degrees. A dying target leaves facingTarget false, so no
							// attack is armed.
							bool facingTarget=false;
							if(!target.deading){
								Quaternion rot=Quaternion.LookRotation(target.thisT.position-unit.thisT.position );
								rot.eulerAngles=new Vector3(0, rot.eulerAngles.y,0);
								unit.thisT.rotation=Quaternion.Slerp(unit.thisT.rotation, rot, turnTargetSpeed*Time.deltaTime);
								facingTarget= (Quaternion.Angle(rot, unit.thisT.rotation) <= 30);
							}
							
							unit.StopMoving();
							unit.PlayIdle();
							
							// The switch into Attacking happens once. StopAnimation ends the move
							// or idle clip before the attack animation takes over.
							if(meleeState!=_MeleeState.Attacking && facingTarget){
								unit.StopAnimation();

								meleeState = _MeleeState.Attacking;
								targetInLos = true;
							}
							
						}
					
					}
					else{
						// Moving-attack melee: the hero never chases. An attack is armed while a
						// forward ray, cast from 1 unit above the hero, hits a target layer within
						// reach.
						LayerMask mask=GetTargetMask();
						float tempAtkRange=Mathf.Max(meleeAttackRange, target.beenAttackedRadious);
						if( Physics.Raycast(unit.thisT.position+new Vector3(0,1,0), unit.thisT.forward, tempAtkRange , mask) ){
							if(meleeState!=_MeleeState.Attacking){
								meleeState = _MeleeState.Attacking;
								targetInLos = true;
							}
						}else if(meleeState==_MeleeState.Attacking){
							meleeState = _MeleeState.OutOfRange;
							targetInLos = false;
						}
					}
				}
				
				else if(attackMethod == _AttackMethod.Projectile){
					if(turretObject!=null){
						// The turret aims at the target at a fixed Slerp speed of 10, and it
						// counts as on target within 10 degrees.
						Quaternion rot=Quaternion.LookRotation( target.thisT.position- unit.thisT.position  );
						turretObject.rotation=Quaternion.Slerp(turretObject.rotation, rot, Time.deltaTime*10);
						
						if(Quaternion.Angle(rot, turretObject.rotation)<10){ targetInLos=true; unit.canAttack=true; }
						else{ targetInLos=false; }
						
						// In StopNAttack mode the body also turns to face the target, using yaw
						// only.
						if(attackMode == _AttackMode.StopNAttack ){
							Vector3 tempPos=target.GetTargetT().position;
							tempPos.y=unit.thisT.position.y;	
							rot=Quaternion.LookRotation(tempPos-unit.thisT.position);
							unit.thisT.rotation=Quaternion.Slerp(unit.thisT.rotation, rot, 10*Time.deltaTime);
						}
					}
					
					else if(attackMode == _AttackMode.StopNAttack){
						
						LayerMask mask=GetTargetMask();
						float tempAtkRange=Mathf.Max(range, target.beenAttackedRadious);
						// This local shadows the field and only records whether the forward ray
						// hit something. The field is updated further down through
						// this.targetInLos.
						bool targetInLos=Physics.Raycast(unit.thisT.position+new Vector3(0,0.5f,0), unit.thisT.forward, tempAtkRange , mask);
						
						bool outOfRange=false;
						if(unit.ForceMoving){
							outOfRange=Vector3.Distance(unit.thisT.position, target.thisT.position) > 0.5f;
						}
						else {
							outOfRange=Vector3.Distance(unit.thisT.position, target.thisT.position) > tempAtkRange;
						}
						
						// The hero walks only when the ray misses and the target is beyond reach.
						// Returning skips the aiming step.
						if(!targetInLos && outOfRange){
						
							unit.canAttack=false;
							MoveToPoint(target.thisT.position);
							unit.ResumeMoving();
							unit.PlayMove();
							return;
						}
						else if(unit.ForceMoving){
							// clear the target's ForceMoving , if set
							unit.StopMoving();
							unit.PlayIdle();
							target=null;
							if(moveTargetObj){ UnSpawnTargetObj();}
							unit.ForceMoving=false;
							return;
						}
						
						unit.StopMoving();
						unit.PlayIdle();
						
						Vector3 tempPos=target.GetTargetT().position;
						tempPos.y=unit.thisT.position.y;	

						Quaternion rot=Quaternion.LookRotation(tempPos-unit.thisT.position);
						unit.thisT.rotation=Quaternion.Slerp(unit.thisT.rotation, rot, turnTargetSpeed*Time.deltaTime);
						// Armed once the body is within 10 degrees of facing the target.
						if(Quaternion.Angle(unit.thisT.rotation, rot)<= 10 ){
							if(!this.targetInLos){ this.targetInLos=true; }
							unit.canAttack=true;
						}else if(this.targetInLos){
							this.targetInLos=false;
						}
					}
					else {
						if(!targetInLos){ targetInLos=true; }
						unit.canAttack=true;
					}
				}
				
			}
			else{
			
				if(targetInLos){ targetInLos=true; }
				
				if(attackMethod == _AttackMethod.Melee){
					unit.StopMoving();
					unit.PlayIdle();
				}
				else if(attackMethod == _AttackMethod.Projectile && !unit.deading){
					unit.StopMoving();
					unit.PlayIdle();
					
					if(turretObject!=null){
						Quaternion rot=Quaternion.Euler(0,0,0);
						turretObject.localRotation=Quaternion.Slerp(turretObject.localRotation, rot, Time.deltaTime*10);
					}
				}
			}
		
		}
	
	}
	
	/// <summary>
	/// Moves the hero one frame toward point and returns true once within 0.15 of it; it returns
	/// false if the unit is dead. tempOffset has no y part, so the added offset is horizontal. The
	/// step is the smaller of the remaining distance and speed × deltaTime × slow modifier, so the
	/// hero never overshoots. For example, speed 4, deltaTime 0.02 and modifier 1 give a 0.08 step.
	/// </summary>
	public bool MoveToPoint(Vector3 point){
		
		if(unit.deading) return false;
		point+=unit.dynamicOffset*tempOffset;
		point.y=unit.thisT.position.y;
		
		
		float dist=Vector3.Distance(point, unit.thisT.position);
		if(dist<0.15f) return true;
		
		Quaternion rot=Quaternion.LookRotation(point - unit.thisT.position);
		unit.thisT.rotation=Quaternion.Slerp(unit.thisT.rotation, rot, turnTargetSpeed*Time.deltaTime);
		
		Vector3 dir=(point - unit.thisT.position).normalized;
		unit.thisT.Translate(dir * Mathf.Min(dist, unit.GetDefaultMoveSpeed() *Time.deltaTime* unit.GetSlowModifier()) , Space.World);
		
		return false;
	}
	
	public void TurnToTarget(){
	}
	
	/// <summary>
	/// Cancels a move order and clears target so that scanning can resume.
	/// </summary>
	public void StopForceMoving(){
		target=null;
		moveTarget=null;
		if(moveTargetObj!=null) UnSpawnTargetObj();;
		unit.ForceMoving=false;
	}
	
	/// <summary>
	/// Resets state on each enable and does nothing while unit.thisT is null. StopAllCoroutines
	/// runs first so that only one copy of each routine is running. Target scanning runs only for
	/// user-controlled heroes.
	/// </summary>
	void OnEnable (){
		if(unit.thisT!=null){
			unit.InitReset();
			
			target=null;
			moveTarget=null;
			towerSpawnMe=null;
			reinForceBase=null;
			
			if(moveTargetObj!=null) moveTargetObj.transform.position=this.transform.position; ;
			
			StopAllCoroutines();
			if(unit.userControl) StartCoroutine("ScanForTarget");
			
			if(type == _AttackHeroType.Melee) StartCoroutine("AttackRoutine");
			else StartCoroutine("SupportRoutine");
		}
	}
	
	/// <summary>
	/// Moves the hero onto the user-control layer and activates the marker, or back onto the ground
	/// or flying hero layer. On the way back the marker is hidden, and target is cleared if it was
	/// the marker; moveTarget itself is kept.
	/// </summary>
	public void SetUserControl(bool ctr){
		
		if(ctr){
			 unit.thisObj.layer = LayerManager.LayerHeroUserControl();
			 if(moveTarget==null){
				SpawnTargetObj();
				moveTarget=moveTargetObj.GetComponent<Unit>();
				moveTarget.gameObject.layer=LayerManager.LayerHeroMoveTarget();
			 }
		}
		else{
			if(!unit.flying) unit.thisObj.layer = LayerManager.LayerHero();
			else unit.thisObj.layer = LayerManager.LayerHeroF();
			
			if(moveTargetObj!=null){ 
				if(target==moveTarget) target=null;
				UnSpawnTargetObj();
			}
		}
	}
	
	
	/// <summary>
	/// Builds a layer bitmask of the creep layers chosen by targetMode, with layer 0 as the
	/// fallback. For example, creep layers 8 and 9 would give (1&lt;&lt;8)|(1&lt;&lt;9) = 768.
	/// During a move order only the marker layer is used, so scans and damage overlaps hit nothing
	/// else.
	/// </summary>
	public LayerMask GetTargetMask(){
		LayerMask mask=(LayerMask)1;
		
		if(targetMode == _TargetMode.Both){
			LayerMask layerTemp1 = (LayerMask) ( 1 << LayerManager.LayerCreep() );
			LayerMask layerTemp2 = (LayerMask) ( 1 << LayerManager.LayerCreepF() );
			mask= (LayerMask)( (int)layerTemp1 | (int)layerTemp2 );
		}
		else if(targetMode == _TargetMode.Air)	mask=(LayerMask) ( 1 << LayerManager.LayerCreepF() );
		else if(targetMode == _TargetMode.Ground)  mask=(LayerMask) ( 1 << LayerManager.LayerCreep() );
		
		if(unit.ForceMoving){
			mask=(LayerMask) ( 1 << LayerManager.LayerHeroMoveTarget() );
		}
		
		return mask;
	}
	
	/// <summary>
	/// Builds a mask of hero layers for support buffs. Ground also includes user-controlled heroes,
	/// since they sit on their own layer.
	/// </summary>
	private LayerMask GetSupportTargetMask(){
		LayerMask mask=(LayerMask)1;
		
		if(targetMode == _TargetMode.Both){
			LayerMask layerTemp1 = (LayerMask) ( 1 << LayerManager.LayerHero() );
			LayerMask layerTemp2 = (LayerMask) ( 1 << LayerManager.LayerHeroF() );
			LayerMask layerTemp3 = (LayerMask) ( 1 << LayerManager.LayerHeroUserControl() );
			mask= (LayerMask)( (int)layerTemp1 | (int)layerTemp2 |(int)layerTemp3 );
		}
		else if(targetMode == _TargetMode.Air)	mask=(LayerMask) ( 1 << LayerManager.LayerHeroF() );
		else if(targetMode == _TargetMode.Ground)  mask=(LayerMask) ( (1 << LayerManager.LayerHero() ) | (1 << LayerManager.LayerHeroUserControl()) );
		
		return mask;
	}
	
	/// <summary>
	/// Waits reloadDuration seconds, then refills currentClip to clipSize.
	/// </summary>
	private IEnumerator Reload(){
		yield return new WaitForSeconds(reloadDuration);
		currentClip=clipSize;
	}
	
	
	private IEnumerator ScanForTarget (){
		// The mask is computed once when the routine starts, so later changes to targetMode or
		// ForceMoving do not affect these scans.
		LayerMask maskTarget=GetTargetMask();
		
		while(true){
			if(target==null){
				
				if(unit.HasStoppedMoving()) unit.PlayIdle();
				
				Collider[] cols;
				Collider currentCollider;
				
				
				// The search branches below still run in this pass and overwrite this choice if
				// they find a unit.
				if(AttackHighPrioFirst&&unit.lastAtkUnitChanged){
					target=unit.lastUnitAttackMe;
					unit.lastAtkUnitChanged=false;
				}
				
				// Every living unit within range is tested with no break, so the last one in the
				// list wins.
				if(attackStrategicPointOnly){	
					List<Unit> lifeUnits=GameControl.GetLifeUnit();
					
					foreach(Unit targetUnit in lifeUnits){
						if(targetUnit!=null && targetUnit.HPAttribute.HP>0 && Vector3.Distance(unit.thisT.position, targetUnit.GetTargetT().position) <= range ){
							target = targetUnit;
							
							if(attackMode == _AttackMode.StopNAttack ){
								if(attackMethod != _AttackMethod.Melee){
									unit.StopAnimation();
								}
								unit.StopMoving();
							}
						}
					}
				
				}
				else if(targetArea == _TargetingA.Sphere){
					// Colliders are sorted with Compare, putting the creep that has moved furthest
					// first. Only that first collider is tried, so if it lacks a Unit or has no
					// HP, there is no target this pass.
					cols =  Physics.OverlapSphere(unit.thisT.position, range , maskTarget);
					if(cols.Length>0){
					     List<Collider> tempColList = new List<Collider >() ;  
						 foreach(Collider col in cols) tempColList.Add(col);
						 tempColList.Sort(delegate(Collider c1,Collider c2) {
							return Compare(c1, c2);});
						
						currentCollider = tempColList[0];
						Unit targetTemp=currentCollider.gameObject.GetComponent<Unit>();
						if(targetTemp!=null && targetTemp.HPAttribute.HP>0){
							
							target=targetTemp;
							if(attackMode == _AttackMode.StopNAttack){
								if(attackMethod != _AttackMethod.Melee){
									unit.StopAnimation();
								}
								unit.StopMoving();
							}
							
						}
					}
				}
				
				else if(targetArea == _TargetingA.FrontalCone){
					// Takes the first collider, in overlap order, that lies inside the cone and
					// carries a living Unit.
					cols =  Physics.OverlapSphere(unit.thisT.position, range , maskTarget);
					
					if(cols.Length>0){
					
						for(int i=0;i<cols.Length;i++){
							Quaternion targetRot = Quaternion.LookRotation( cols[i].transform.position -  unit.thisT.position );
							
							if(Quaternion.Angle(targetRot, unit.thisT.rotation) < frontalConeAngle){
							
								Unit targetTemp=cols[i].gameObject.GetComponent<Unit>();
								if(targetTemp!=null && targetTemp.HPAttribute.HP>0){
									
									target=targetTemp;
									if(attackMode == _AttackMode.StopNAttack){
										if(attackMethod != _AttackMethod.Melee) unit.StopAnimation();
										unit.StopMoving();
									}
									
									break;
								}
							}
						}
					}
				}
				
				else if(targetArea == _TargetingA.Obstacle){
					// Takes whatever the forward ray from the hero's position hits first on a
					// target layer.
					RaycastHit hit;
					if(Physics.Raycast(unit.thisT.position, unit.thisT.forward, out hit, range, maskTarget)) {
					
						Unit targetTemp=hit.collider.gameObject.GetComponent<Unit>();
						if(targetTemp!=null && targetTemp.HPAttribute.HP>0){
							
							target=targetTemp;
							if(attackMode == _AttackMode.StopNAttack){
								if(attackMethod != _AttackMethod.Melee) unit.StopAnimation();
								unit.StopMoving();
							}
							
						}
					}
				}
			
			}
			else{
				
				float dis=Vector3.Distance(unit.thisT.position, target.thisT.position);
				currentTargetDist=Mathf.Max(dis, unit.beenAttackedRadious);
				
				float tempAtkRange=range;
				// Projectile heroes get a 25% larger drop range, so range 5 keeps targets out to
				// 6.25.
				if(attackMethod == _AttackMethod.Projectile) tempAtkRange *= 1.25f;
					
				if(currentTargetDist > tempAtkRange || target.HPAttribute.HP<=0 || !target.thisObj.active){
					
					// During a move order the marker stays the target even when the test above
					// fails.
					if(!unit.ForceMoving){ //when force moving, attack target is moveTarget 
						target = null;
						unit.canAttack=false;
					}
				
					if(meleeState==_MeleeState.Attacking){
						meleeState = _MeleeState.OutOfRange;
					}
				}
				
			}
			yield return null;
		}
	}
	
	
	
	/// <summary>
	/// Every 0.2 seconds while the hero is neither stunned nor dead, it compares the heroes in
	/// range with colList, buffing new arrivals and unbuffing those that left. While stunned or
	/// dead it checks each frame and leaves existing buffs in place. Each collider found must carry
	/// a UnitHero.
	/// </summary>
	private IEnumerator SupportRoutine(){
		
		buff.buffID=unit.GetUnitID();
		
		LayerMask maskHero=GetSupportTargetMask();
		
		while(true){
			if(!unit.IsStunned() && !unit.IsDead()){
				
				Collider[] cols =  Physics.OverlapSphere(unit.thisT.position, range , maskHero);
				
				List<Collider> tempList=new List<Collider>();
				foreach(Collider col in cols)	tempList.Add(col);
				
				for(int i=0; i<colList.Count; i++){
					if(!tempList.Contains(colList[i])){
						colList[i].gameObject.GetComponent<UnitHero>().UnBuff(buff.buffID);
						colList.RemoveAt(i);
						// Stepping i back keeps the index on the element that RemoveAt shifted
						// into slot i.
						i--;
					}
				}
					
				for(int i=0; i<tempList.Count; i++){
					if(!colList.Contains(tempList[i])){
						tempList[i].gameObject.GetComponent<UnitHero>().Buff(buff);
						colList.Add(tempList[i]);
					}
				}
				
				yield return new WaitForSeconds(0.2f);
			}
			else yield return null;
		}
	}
	
	private Vector3 tempOffset=new Vector3(1,0,1);
	/// <summary>
	/// Loops forever, striking at most once per cooldown while every gate holds: a target, not
	/// stunned or dead, targetInLos, canAttack, no move order and no swing in progress. The hit is
	/// applied after aniAttackTimeOffset, through spawned shoot objects or directly.
	/// </summary>
	private IEnumerator AttackRoutine (){
		
		// With an empty shootPos the hero's own transform is used, so the loops fire once and
		// damage is divided by 1.
		if(shootPos==null || shootPos.Length==0) {
			shootPos=new Transform[1];
			shootPos[0]=unit.thisT;
		}
		
		while(true){
            if (heroSkill) heroSkill.FireMagic();
			if(target!=null && !unit.IsStunned() && !unit.IsDead() && targetInLos && unit.canAttack && !unit.ForceMoving && !unit.attacking ){
				if(!FiringSkill) {
					if(Random.Range(0f,1f)<sfxChance){
						if(playAtkFxAtStart && attackSound!=null && atkSoundID>=0 && atkSoundID<attackSound.Length ) AudioManager.PlaySound(attackSound[atkSoundID], unit.thisT.position);
					}
					
					//playing animation
					bool playing=unit.PlayAttack();
					// The delay applies only if an attack animation actually started.
					if(playing) yield return new WaitForSeconds(aniAttackTimeOffset);
					
					
					// State is checked again because stun, a move order or a skill may have begun
					// during the wait.
					if(!unit.InUnNormalState() && unit.canAttack && !unit.ForceMoving && !FiringSkill){
						if(attackMethod == _AttackMethod.Projectile){
							if(shootObject!=null){
								
								foreach(Transform sPoint in shootPos){
									GameObject obj = ObjectPoolManager.Spawn(shootObject, sPoint.position, sPoint.rotation);
									ShootObject shootObj = obj.GetComponent<ShootObject>();
									
									shootObj.Shoot( target, this, sPoint );
								}
							}
						}
						
						else if(attackMethod == _AttackMethod.Melee){
						
							if(shootObject!=null){
								foreach(Transform sPoint in shootPos){
									GameObject obj = ObjectPoolManager.Spawn(shootObject, sPoint.position, sPoint.rotation);
									ShootObject shootObj = obj.GetComponent<ShootObject>();
									shootObj.Shoot( target, this, sPoint );
								}
							}
							else{
								ApplyEffect(target);
							}
							
							if(shakeCamera) Camera.main.GetComponent<ShakeCamera>().ShakeIt(shakeCameraChance);
	
							if(unit.attackEffect!=null && unit.attackEftPos!=null) {
								ObjectPoolManager.Spawn(unit.attackEffect, unit.attackEftPos.position, Quaternion.identity);
							}
						}
					
						
						if(Random.Range(0f,1f)<sfxChance){
							if(!playAtkFxAtStart && attackSound!=null && atkSoundID>=0 && atkSoundID<attackSound.Length ) AudioManager.PlaySound(attackSound[atkSoundID], unit.thisT.position);
						}
					}
					
					// For example, cooldown 1 and offset 0.1 give a 0.9 wait, completing a
					// 1-second cycle.
					yield return new WaitForSeconds(cooldown - aniAttackTimeOffset);
				}else {
					// While a skill is firing, the loop waits out the skill's item time instead of
					// attacking.
					yield return new WaitForSeconds(heroSkill.totalItemTime);
				}
			}
			else if(cdTracking == _CDTracking.Precise ) yield return null;
			else yield return new WaitForSeconds(cooldown);
		}
	}
	
	
	/// <summary>
	/// Two-argument form. It applies the full effect with div 0, meaning undivided damage.
	/// </summary>
	public void HitTarget (Vector3 pos, Unit tgt) { 
		if(tgt==null) return; //in case the object is destroyed during flight, ie. plane bombing
		HitTarget(pos,tgt, true, 0);
	}
	
	/// <summary>
	/// Applies the effect only if the unit still exists and is active. A div above zero splits
	/// damage between hits.
	/// </summary>
	public void HitTarget (Vector3 pos, Unit tgt, bool effect, int div){ 
		//in case the object is destroyed during flight, ie. plane bombing
		if(tgt!=null && tgt.gameObject!=null && tgt.gameObject.active ) {
			ApplyEffect(tgt, effect, div);
		}
	}
	
	
	/// <summary>
	/// Does nothing during a move order. With div above 0, damage is divided; for example, 40 with
	/// div 4 gives 10. With aoeRadius above 0, every collider on the target layers around
	/// targetUnit is damaged instead of targetUnit alone. The method returns after damage if this
	/// hero's own target has become null. After that come stun, knockback, knock-up and aggro.
	/// </summary>
	private void ApplyEffect(Unit targetUnit, bool effect, int div){
		
		if(targetUnit==null || unit.ForceMoving) return;
		
		if(targetUnit.thisObj.active){

		if( damage >0 ){
                damageType = unit.damageType;
				if(div>0){
					if(aoeRadius>0){
						Collider[] cols =  Physics.OverlapSphere(targetUnit.thisT.position, aoeRadius, GetTargetMask());
						foreach(Collider col in cols){
							Unit tempTargetUnit= col.gameObject.GetComponent<Unit>();
							
							tempTargetUnit.ApplyDamage( damage/div, damageType, unit);
						}
					}
					else {
						targetUnit.ApplyDamage( damage/div, damageType, unit);
					}
				}
				
				else{
					if(aoeRadius>0){
						Collider[] cols =  Physics.OverlapSphere(targetUnit.thisT.position, aoeRadius, GetTargetMask());
						foreach(Collider col in cols){
							Unit tempTargetUnit= col.gameObject.GetComponent<Unit>();
							tempTargetUnit.ApplyDamage( damage, damageType, unit);
						}
					}
					else{
						targetUnit.ApplyDamage( damage, damageType, unit);
					}
				}
				
				
				if(target==null) return;
			}


			if(stun>0)targetUnit.ApplyStun(stun);
			
			if(hitBack.IsApplicable()){
				if(!hitBack.AOE)	targetUnit.ApplyHitBack( hitBack.duration, unit, false);
				else {
					Collider[] cols =  Physics.OverlapSphere(targetUnit.thisT.position, hitBack.aoeRadius, GetTargetMask());
					foreach(Collider col in cols){
						Unit tempTargetUnit= col.gameObject.GetComponent<Unit>();
						tempTargetUnit.ApplyHitBack( hitBack.duration, unit, false);
					}
				}
			}
			
			if(hitFly.IsApplicable()){
				if(!hitFly.AOE)	targetUnit.ApplyHitFly( hitFly.duration, unit);
				else {
					Collider[] cols =  Physics.OverlapSphere(targetUnit.thisT.position, hitFly.aoeRadius, GetTargetMask());
					foreach(Collider col in cols){
						Unit tempTargetUnit= col.gameObject.GetComponent<Unit>();
						tempTargetUnit.ApplyHitFly( hitFly.duration, unit);
					}
				}
			}
			
			
			// Aggro: the creep records this hero as lastUnitAttackMe if it had none or this hero's
			// beenAttackedPrio is higher. A non-aggressive creep with no current target also
			// starts targeting this hero.
			if((targetUnit as UnitCreep).unitCreepAttack!=null){
				if(targetUnit.lastUnitAttackMe!=unit){
					if(unit.TargetModeAvalible(targetUnit as UnitCreep)){	
							if( targetUnit.lastUnitAttackMe==null){
								targetUnit.lastUnitAttackMe=unit;
							}
							else{
								if(unit.beenAttackedPrio > targetUnit.lastUnitAttackMe.beenAttackedPrio){
									targetUnit.lastUnitAttackMe=unit;
								}
								else if( !(targetUnit as UnitCreep).Aggressive && (targetUnit as UnitCreep).unitCreepAttack && (targetUnit as UnitCreep).unitCreepAttack.target== null){
									targetUnit.lastUnitAttackMe=unit;
									(targetUnit as UnitCreep).unitCreepAttack.target=unit;
								}
							}
						
						
					}
				}
				else {
					if(unit.TargetModeAvalible(targetUnit as UnitCreep)){
						if( !(targetUnit as UnitCreep).Aggressive && (targetUnit as UnitCreep).unitCreepAttack && (targetUnit as UnitCreep).unitCreepAttack.target== null){
							targetUnit.lastUnitAttackMe=unit;
							(targetUnit as UnitCreep).unitCreepAttack.target=unit;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Direct melee hit with damage divided by the shootPos count. The damage goes to targetUnit or
	/// its area, while stun, knockback, knock-up and aggro are applied through the target field.
	/// </summary>
	private void ApplyEffect(Unit targetUnit){
		
		if(targetUnit==null || unit.ForceMoving) return;

		if( damage >0 ){
            damageType = unit.damageType;
			if(aoeRadius>0){
				Collider[] cols =  Physics.OverlapSphere(targetUnit.thisT.position, aoeRadius, GetTargetMask());
				foreach(Collider col in cols){
					Unit tempTargetUnit= col.gameObject.GetComponent<Unit>();
					
					tempTargetUnit.ApplyDamage( damage/shootPos.Length, damageType, unit);
				}
			}
			else {
				targetUnit.ApplyDamage( damage/shootPos.Length, damageType, unit);
			}
			
			if(target==null) return;
		}
		
		if(stun>0)target.ApplyStun(stun);
		
		if(hitBack.IsApplicable()){
			if(!hitBack.AOE)	target.ApplyHitBack( hitBack.duration, unit, false);
			else {
				Collider[] cols =  Physics.OverlapSphere(target.thisT.position, hitBack.aoeRadius, GetTargetMask());
				foreach(Collider col in cols){
					Unit tempTargetUnit= col.gameObject.GetComponent<Unit>();
					tempTargetUnit.ApplyHitBack( hitBack.duration, unit, false);
				}
			}
		}
		
		if(hitFly.IsApplicable()){
			if(!hitFly.AOE)	target.ApplyHitFly( hitFly.duration, unit);
			else {
				Collider[] cols =  Physics.OverlapSphere(target.thisT.position, hitFly.aoeRadius, GetTargetMask());
				foreach(Collider col in cols){
					Unit tempTargetUnit= col.gameObject.GetComponent<Unit>();
					tempTargetUnit.ApplyHitFly( hitFly.duration, unit);
				}
			}
		}
		
		
		if((target as UnitCreep).unitCreepAttack!=null){
			if(target.lastUnitAttackMe!=unit){
				if(unit.TargetModeAvalible(target as UnitCreep)){					
					if( target.lastUnitAttackMe==null){
						target.lastUnitAttackMe=unit;
					}
					else{
						if(unit.beenAttackedPrio > target.lastUnitAttackMe.beenAttackedPrio){
							target.lastUnitAttackMe=unit;
						}
						else if( !(target as UnitCreep).Aggressive && (target as UnitCreep).unitCreepAttack && (target as UnitCreep).unitCreepAttack.target== null){
							target.lastUnitAttackMe=unit;
							(target as UnitCreep).unitCreepAttack.target=unit;
						}
					}
				}
			}
			else {
				if(unit.TargetModeAvalible(target as UnitCreep)){
					if( !(target as UnitCreep).Aggressive && (target as UnitCreep).unitCreepAttack && (target as UnitCreep).unitCreepAttack.target== null){
						target.lastUnitAttackMe=unit;
						(target as UnitCreep).unitCreepAttack.target=unit;
					}
				}
			}
		}      
	}
	

	
	/// <summary>
	/// Requires heroSkill; it forwards to its UseHitBacked.
	/// </summary>
	public bool SkillItemHitBacked(){ 
        return heroSkill.UseHitBacked();   
	}
	
	
	public Unit GetTarget(){
		return target;
	}
	
	/// <summary>
	/// Draws a red line to the current target in the Scene view.
	/// </summary>
	void OnDrawGizmos (){
		if(target!=null){
			Gizmos.color = Color.red;
			Gizmos.DrawLine(unit.thisT.position, target.thisT.position);
		}
	}
	
	
	/// <summary>
	/// Sorts creeps by GetDistanceMovedCreep in descending order, so the creep that has moved
	/// furthest comes first and becomes tempColList[0]; equal distances compare as 0.
	/// </summary>
	public int Compare(Collider c1,Collider c2) {
		// Each collider passed in must carry a Unit, since both are dereferenced.
		Unit u1 = c1.GetComponent<Unit>();
		Unit u2 = c2.GetComponent<Unit>();
		
		int i =0;
		if(u1.GetDistanceMovedCreep() < u2.GetDistanceMovedCreep()) {
			i=1;
		}
		else if(u1.GetDistanceMovedCreep() > u2.GetDistanceMovedCreep()) {
			i=-1;
		}
		return i;
	}
	
	private float pressTime;
	/// <summary>
	/// A tap is a press and release within 0.15 × timeScale of scaled time, which is about 0.15
	/// real seconds; at timeScale 2 that is 0.3 game seconds. The first tap selects this hero, and
	/// the next tap issues a move or attack order. Tapping empty space clears the selection.
	/// HoldPosition then runs every frame for user-controlled heroes.
	/// </summary>
	private void CheckTapOnHero (){  
		if(!unit.userControl) return;
		if(Input.GetMouseButtonDown(0) && unit.userControl){
	    	pressTime=Time.time; 
		}
	
	    if(Input.GetMouseButtonUp(0) && unit.userControl){
	    	if(Time.time-pressTime > 0.15f*Time.timeScale){
				return;
			} 
			
		
			Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// The ray reaches 100 units and looks only at user-controlled heroes, so hitting
			// another such hero leaves the selection unchanged.
			if(Physics.Raycast(ray, out hit, 100, 1 << LayerManager.LayerHeroUserControl() )){
				if(hit.transform==unit.thisT){
					if(UnitHero.lastSelectedHero != unit)   unit.PlayFocus();
					UnitHero.lastSelectedHero=unit;
				}
			}else{
				UnitHero.lastSelectedHero=null;
			}
			
			if(!unit.Selecting){
				DealWithSelecting(Input.mousePosition);
			}
			else{
				DealWithSelected(Input.mousePosition);
			}
		}
		
		HoldPosition();
	}
	
	
	/// <summary>
	/// Selects this hero from a UI button, unless a screen skill is in use. Selection then waits
	/// for the next tap to give the order.
	/// </summary>
	public void SelectHeroByClickBt(){
		if(ScreenSkillManager._instance.usingSkill){
			return;
		}
		if(UnitHero.lastSelectedHero != unit){
			unit.PlayFocus();
			UnitHero.lastSelectedHero=unit;
			
			if(!unit.Selecting){
				DealWithSelecting(Vector3.zero);
			}
		}
		
	}
	
	/// <summary>
	/// Acts only if this hero is the selected one. The first time, it places the marker at the
	/// hero's ground position with y set to 0 and records that point as the hold point.
	/// </summary>
	private void DealWithSelecting(Vector3 pos){
		if(UnitHero.lastSelectedHero == unit){
				unit.Selecting=true;
				
				Vector3 pos1 = transform.position;
				pos1.y = 0;
				if(moveTarget==null){
					SpawnTargetObj();
					moveTarget=moveTargetObj.GetComponent<Unit>();
					moveTarget.gameObject.layer=LayerManager.LayerHeroMoveTarget();
					moveTarget.transform.position = pos1;
					lastHoldPos = pos1;
				}
		}
		
	}
	
	/// <summary>
	/// A sphere cast of radius 0.3, up to 1000 units, on the creep layer checks for a tapped creep.
	/// A creep beyond meleeAttackRange gets a marker that far short of it, on the line back to the
	/// hero; a creep 10 away with range 2 puts the marker 8 from the hero. A creep within reach
	/// becomes the target directly. Otherwise the first terrain hit becomes the destination, and
	/// missing terrain shows a cross and message 7. The selection is always cleared.
	/// </summary>
	private void DealWithSelected(Vector3 pos){
		RaycastHit hit;
		Ray ray1=Camera.main.ScreenPointToRay(pos);
		if(Physics.SphereCast(ray1, 0.3f, out hit, 1000,  1 << LayerManager.LayerCreep() ) ){
			if(moveTarget){			
				Vector3 dir = unit.thisT.position - hit.transform.position;
				dir = dir.normalized;			
				
				Vector3 tempForcePos;
				float dist = Vector3.Distance(hit.transform.position,unit.thisT.position);
				
				if(dist > meleeAttackRange){
					tempForcePos = hit.transform.position + dir * meleeAttackRange;
				}
				else{
					target= hit.transform.GetComponent<UnitCreep>();
					unit.Selecting=false;
					UnitHero.lastSelectedHero=null;
					return;
				}
				
				moveTarget.transform.position = tempForcePos;
				GameMainUI2._instance.ShowArrow(tempForcePos);
				moveTarget.gameObject.layer=LayerManager.LayerHeroMoveTarget();
				target=moveTarget;
				
				unit.StopAttack();
				unit.ForceMoving=true;
				
				lastHoldPos = tempForcePos;
			}
		}
		else {
			bool isFindTerrain = false;
			RaycastHit[] allHit = Physics.SphereCastAll(ray1, 1, 1000);
			if(allHit!=null){
				foreach(RaycastHit rayHit in allHit){
					if(rayHit.transform.gameObject.layer == LayerManager.LayerTerrain()){
						isFindTerrain = true;
						if(moveTarget){			
							moveTarget.transform.position = rayHit.point;
							GameMainUI2._instance.ShowArrow(rayHit.point);
							moveTarget.gameObject.layer=LayerManager.LayerHeroMoveTarget();
							target=moveTarget;
							
							unit.StopAttack();
							unit.ForceMoving=true;
							
							lastHoldPos = rayHit.point;
						}
						break;
					}
				}
				
			}
			if(!isFindTerrain){
				GameMainUI2._instance.ShowCross(unit.thisT.position);
				UI.DisplayMessage(ScreenSkillManager._instance.messageItems[7]);
			}
		}
		unit.Selecting=false;
		UnitHero.lastSelectedHero=null;
		
	}
	/// <summary>
	/// Orders the hero to hold at its current position, using the same marker mechanism.
	/// </summary>
	private void DealWithSelectedByClickBt(){
			if(moveTarget){
				
				moveTarget.transform.position = unit.thisT.position;
				moveTarget.gameObject.layer=LayerManager.LayerHeroMoveTarget();
				target=moveTarget;
				
				unit.StopAttack();
				unit.ForceMoving=true;
				
				lastHoldPos = unit.thisT.position;
			}
		
		unit.Selecting=false;
		UnitHero.lastSelectedHero=null;
		
	}
	
	
	/// <summary>
	/// Set each time a move order is given, and HoldPosition pulls the hero back toward it.
	/// </summary>
	public Vector3 lastHoldPos ;
	/// <summary>
	/// If the hero has strayed holdRange or more from lastHoldPos without a move order, it starts
	/// one back there. Only when no marker exists is one placed at lastHoldPos and a dash applied;
	/// an existing marker is reused at its current position.
	/// </summary>
	private void HoldPosition (){
		
		if( Vector3.Distance(unit.thisT.position,lastHoldPos) >= holdRange && !unit.ForceMoving){
			if(moveTarget==null){

                SpawnTargetObj();
				moveTarget=moveTargetObj.GetComponent<Unit>();
            	moveTarget.gameObject.layer=LayerManager.LayerHeroMoveTarget();
				Vector3 dir = (unit.thisT.position - lastHoldPos).normalized;
				moveTarget.transform.position = lastHoldPos;
				unit.ApplyDash(moveTarget);
			}

			target=moveTarget;
			unit.StopAttack();
			unit.ForceMoving=true;
		}
		
	}
	
	/// <summary>
	/// Starts a move order to rpos, activating the marker first if none is set.
	/// </summary>
	public void MoveSoldierToRally(Vector3 rpos){
		if(moveTarget==null){
			SpawnTargetObj();
			moveTarget=moveTargetObj.GetComponent<Unit>();
			moveTarget.gameObject.layer=LayerManager.LayerHeroMoveTarget();
		}
		
		if(moveTarget){

			moveTarget.transform.position = rpos;
			target=moveTarget;
			unit.StopAttack();
			unit.ForceMoving=true;
		}
	}
	/// <summary>
	/// Starts a move order that places the marker at ReinForcePos.
	/// </summary>
	public void MoveSoldierToReinForcePoint(Vector3 rpos){
		if(moveTarget==null){
			SpawnTargetObj();
			moveTarget=moveTargetObj.GetComponent<Unit>();
			moveTarget.gameObject.layer=LayerManager.LayerHeroMoveTarget();
		}
		
		if(moveTarget){

			moveTarget.transform.position = ReinForcePos;
			target=moveTarget;
			unit.StopAttack();
			unit.ForceMoving=true;
		}
	}
	public Vector3 ReinForcePos;
	/// <summary>
	/// Only deactivates the marker so it can be reused; moveTarget keeps referring to it.
	/// </summary>
	public void UnSpawnTargetObj() {
		if(moveTargetObj!=null)	moveTargetObj.SetActive(false);
	}
	public void SpawnTargetObj() {
		if(moveTargetObj!=null)	moveTargetObj.SetActive(true);
	}

}
