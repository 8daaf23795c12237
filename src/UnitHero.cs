/*
 * A Unity hero unit that walks a route, plays layered animations, sounds and pooled effects for
 * each state, and returns itself to the object pool when it dies or finishes. Awake registers the
 * configured clips on the body's Animation component, each with its own layer and wrap mode. One
 * of the Init overloads then chooses the route, either a plain waypoint list or a PathTD made of
 * PathSections, and resets the counters. MovePathMode and MoveWPMode step along that route through
 * MoveToPoint and end in ReachFinalWayPoint and Score, which raise the static score events. Buff
 * and UnBuff scale the attached UnitHeroAttack's damage, range and cooldown up and back down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("TDTK/InGameObject/Hero")]

public class UnitHero : Unit
{
	/// <summary>
	/// Set by both Init overloads and read through GetUnitID.
	/// </summary>
	private int unitID;
	
	public bool  Aggressive;
	
	public bool flying = false;
	
	public float moveSpeed = 3.0f;
	
	public float dynamicOffset = 0;
	/// <summary>
	/// When true, Score warps the hero back to its spawn point instead of unspawning it, and
	/// reports -1 as the wave to onScoreE.
	/// </summary>
	[HideInInspector]
	public bool pathLooping = false;
	
	[HideInInspector]
	public int waveID;
	
	public GameObject spawnUponDestroyed;
	public int spawnNumber;
	
	public bool  userControl = true;
	
	/// <summary>
	/// For flying heroes this is added to Y on Init, InitReset and warp, and to every target in
	/// MoveToPoint, so callers always pass ground-level points.
	/// </summary>
	public float flightHeightOffset = 3.0f;
	
	public float stunEffectOffset = 1.8f;
	
	public GameObject spawnEffect;
	public GameObject deadEffect;
	public GameObject scoreEffect;
	public GameObject hitEffect;
	public GameObject stunEffect;
	/// <summary>
	/// Holds the pooled instance spawned by Stunned so that Unstunned and the unspawn methods can
	/// return it to the pool.
	/// </summary>
	public GameObject stunEffectObj;
	public GameObject attackEffect;
	public Transform attackEftPos;
	//For muliple animation need seperate effect
	public GameObject[] attackEffects;
	/// <summary>
	/// Indexed by the same animation ID as attackEffects in PlayAttack, so it needs at least as
	/// many entries.
	/// </summary>
	public Transform[] attackEftPosS;
	
	public GameObject animationBody;
	
	/// <summary>
	/// Found or added lazily, in Awake or in SetAttackAnimation.
	/// </summary>
	private Animation aniBody;
	
	public AnimationClip[] animationSpawn;
	public AnimationClip[] animationMove;
	public AnimationClip[] animationHit;
	public AnimationClip[] animationDead;
	public AnimationClip[] animationScore;

	public AnimationClip animationDash;
	
	[HideInInspector]
	public UnitHeroAttack unitHeroAttack;
	
	/// <summary>
	/// The section being walked in path mode; null means the next section is fetched from path at
	/// index wpCounter.
	/// </summary>
	protected PathSection currentPS;
	
	/// <summary>
	/// Path ID of currentPS at the time subPath was built; a mismatch makes MovePathMode search a
	/// fresh sub-path.
	/// </summary>
	protected int currentPathID;
	
	protected List<Vector3> subPath = new List<Vector3>();
	protected int subWPCounter=0;	
	
	public AnimationClip[] animationAttack;
	/// <summary>
	/// Only set through SetIdleAnimation; until then PlayIdle and StopAnimation do nothing.
	/// </summary>
	private AnimationClip animationIdle;
	
	public static UnitHero lastSelectedHero;
	
	public AudioClip audioSpawn;
	public AudioClip audioHit;
	public AudioClip audioDead;
	public AudioClip audioScore;
	
	public AudioClip[] foucsUnit;

	/// <summary>
	/// One amount per resource type; InitValue resizes it to the resource count.
	/// </summary>
	public int[] value = new int[1];
	public int lifeCost = 1;

	public float moveAnimationModifier = 1.0f;
	
	public int GetUnitID(){
		return unitID;
	}

	public override void Awake () {
		base.Awake();
		SetSubClassInt(this);
		unitHeroAttack = gameObject.GetComponent<UnitHeroAttack>();

		// add collider if none
		if(thisObj.GetComponent<Collider>()==null){
			SphereCollider coll = thisObj.AddComponent<SphereCollider>();
			coll.center = new Vector3(0, 0, 0);
			coll.radius = 0.25f;
		}
		
		
		if(animationBody != null){
			if(aniBody==null){
				aniBody = animationBody.GetComponent<Animation>();
				if(aniBody==null){
					aniBody=animationBody.AddComponent<Animation>();
				}
			}

			if(animationSpawn!=null && animationSpawn.Length>0){
				foreach(AnimationClip a in animationSpawn){
					if(a!=null){
						aniBody.AddClip(a, a.name);
						// Layers set priority: move clips loop on 0, spawn and hit on 1, dash and
						// attack on 5, score on 10 and death on 20. One-shot reactions therefore
						// override movement while they play, and death overrides everything.
						aniBody.GetComponent<Animation>()[a.name].layer = 1;
						aniBody.GetComponent<Animation>()[a.name].wrapMode = WrapMode.Once;
					}
				}
			}
			
			if(animationMove!=null && animationMove.Length>0){
				foreach(AnimationClip a in animationMove){
					if(a!=null){
						aniBody.AddClip(a, a.name);
						aniBody.GetComponent<Animation>()[a.name].layer = 0;
						aniBody.GetComponent<Animation>()[a.name].wrapMode = WrapMode.Loop;
						// Provisional speed only; both Init overloads overwrite it from the actual
						// move speed.
						aniBody.GetComponent<Animation>()[a.name].speed = moveSpeed/2;
					}
				}
			}
			
			if(animationHit!=null && animationHit.Length>0){
				foreach(AnimationClip a in animationHit){
					if(a!=null){
						aniBody.AddClip(a, a.name);
						aniBody.GetComponent<Animation>()[a.name].layer = 1;
						aniBody.GetComponent<Animation>()[a.name].wrapMode = WrapMode.Once;
					}
				}
			}
			if(animationDead!=null && animationDead.Length>0){
				foreach(AnimationClip a in animationDead){
					if(a!=null){
						aniBody.AddClip(a, a.name);
						aniBody.GetComponent<Animation>()[a.name].layer = 20;
						aniBody.GetComponent<Animation>()[a.name].wrapMode = WrapMode.Once;
					}
				}
			}
			if(animationScore!=null && animationScore.Length>0){
				foreach(AnimationClip a in animationScore){
					if(a!=null){
						aniBody.AddClip(a, a.name);
						aniBody.GetComponent<Animation>()[a.name].layer = 10;
						// No wrap mode is set here, so the score clip keeps the component's
						// default and plays at 0.3 times normal speed.
						aniBody.GetComponent<Animation>()[a.name].speed = 0.3f;
					}
				}
			}
			
			if(animationDash!=null){
				aniBody.AddClip(animationDash, animationDash.name);
				aniBody.GetComponent<Animation>()[animationDash.name].layer = 5;
			}
		
		}
		
		if(spawnEffect!=null){
			ObjectPoolManager.New(spawnEffect, 1, false);
		}
		if(deadEffect!=null){
			ObjectPoolManager.New(deadEffect, 1, false);
		}
	}
	
	public override void Start () {
		if(!flying){
			// The layer is chosen before base.Start runs; flying heroes get the flying layer
			// whatever userControl says.
			if(!userControl) thisObj.layer = LayerManager.LayerHero();
			else thisObj.layer = LayerManager.LayerHeroUserControl();
		}
		else{
			thisObj.layer = LayerManager.LayerHeroF();
		}
		
		base.Start();
		PlayIdle();
	}
	
	public void SetMoveSpeed (float moveSpd) {
		moveSpeed = moveSpd;
	}
	public void AddMoveSpeed (float moveSpd) {
		moveSpeed += moveSpd;
	}
	/// <summary>
	/// Sets full HP to the default plus hp and refills HP, so calls do not stack. With a default of
	/// 100, calling AddHP(20) twice leaves fullHP at 120, not 140.
	/// </summary>
	public void AddHP (float hp) {
		HPAttribute.fullHP = HPAttribute.fullHPDefault + hp;
		HPAttribute.HP = HPAttribute.fullHP;
	}
	
	
	public void SetLifeCost(int lc){
		lifeCost=lc;
	}
	
	
	public void SetValue(int[] vals){
		value=vals;
	}
	/// <summary>
	/// Pads with zeros or truncates to rscCount entries. Value {5} with a count of 3 becomes
	/// {5,0,0}. When the length already matches, the existing array is kept.
	/// </summary>
	public void InitValue(int rscCount){
		if(value.Length!=rscCount){
			int[] val_new = new int[rscCount];
			for(int i=0; i<rscCount; i++){
				if(i<value.Length){
					val_new[i]=value[i];
				}
				else{
					val_new[i]=0;
				}
			}
			value = val_new;
		}
	}
	
	
	/// <summary>
	/// Waypoint-mode start: it resets the route counters and sets each move clip's speed to
	/// max(moveSpeed, currentMoveSpd) times moveAnimationModifier. For example, 3 times 1.0 gives
	/// 3. Unlike the path overload, it starts the move clip and spawns no spawn effect.
	/// </summary>
	public void Init(List<Vector3> waypoints, int uID, int wID){
		base.Init();
		
		SetWPCounter(0);
		currentPS = null;
		
		unitID = uID;
		waveID=wID;
		
		wp = waypoints;
		wpMode = true;
		
		if(flying) thisT.position += new Vector3(0, flightHeightOffset, 0);
		
		// A hero created while stopMoving is set keeps its previous currentMoveSpd.
		if(!stopMoving) currentMoveSpd = moveSpeed;
		
		if(aniBody != null && animationMove!=null && animationMove.Length>0){
			foreach(AnimationClip a in animationMove){
				aniBody.GetComponent<Animation>()[a.name].speed = Mathf.Max(moveSpeed, currentMoveSpd)*moveAnimationModifier;
			}
		}
		PlaySpawn();
		PlayMove();
	}
	
	/// <summary>
	/// Path-mode start: same reset as the waypoint overload, but the route comes from the PathTD's
	/// sections. This overload spawns the spawn effect and does not start the move clip.
	/// </summary>
	public void Init(PathTD p, int uID, int wID){
		
		base.Init();
		
		SetWPCounter(0);
		currentPS = null;
		
		unitID = uID;
		waveID=wID;
		
		path = p;
		wpMode = false;
		
		if(flying) thisT.position += new Vector3(0, flightHeightOffset, 0);
		
		if(!stopMoving) currentMoveSpd = moveSpeed;
		
		if(aniBody != null && animationMove!=null && animationMove.Length>0){
			foreach(AnimationClip a in animationMove){
				aniBody.GetComponent<Animation>()[a.name].speed = Mathf.Max(moveSpeed, currentMoveSpd)*moveAnimationModifier;
			}
		}
		
		if(spawnEffect!=null){
			ObjectPoolManager.Spawn(spawnEffect, thisT.position, Quaternion.identity);
		}
		PlaySpawn();
		
	}
	
	/// <summary>
	/// Re-initialises the base state without touching the route or counters; the flight offset is
	/// added to the current position again.
	/// </summary>
	public void InitReset(){
		base.Init();
		
		if(flying) thisT.position += new Vector3(0, flightHeightOffset, 0);
		
		if(!stopMoving) currentMoveSpd = moveSpeed;
		
		if(spawnEffect!=null){
			ObjectPoolManager.Spawn(spawnEffect, thisT.position, Quaternion.identity);
		}
		
		PlaySpawn();
		PlayMove();
	}
	

	
	
	/// <summary>
	/// In path mode it uses the first waypoint's transform. In waypoint mode it faces from wp[0]
	/// toward wp[1], so wp needs at least two points. Clearing the counter and section makes
	/// movement restart at the first section.
	/// </summary>
	public void WarpBackToSpawnPoint(){
		if(path!=null){
			thisT.position = path.waypoints[0].position;
			thisT.rotation = path.waypoints[0].rotation;
		}
		else{
			thisT.position = wp[0];
			Quaternion newRot = Quaternion.LookRotation(wp[1]-wp[0]);
			thisT.rotation = newRot;
		}
		
		if(flying) thisT.position += new Vector3(0, flightHeightOffset, 0);
		
		SetWPCounter(0);
		currentPS = null;
	}
	
	
	public void Dead(){
		// The deading flag makes a second call a no-op, so effects, the death animation and the
		// counter run once.
		if(deading) return;
		
		deading = true;
		
		if(lastSelectedHero==this) lastSelectedHero=null;

		if(deadEffect!=null){
			ObjectPoolManager.Spawn(deadEffect, thisT.position, Quaternion.identity);
		}
		
		float time = PlayDead();
		// Unity cannot start a coroutine on an inactive object, so an inactive hero is not
		// scheduled for unspawn here.
		if(gameObject.activeInHierarchy){
			StartCoroutine(Unspawn(time));
		}
		
		GameMainUI2.dieUnitNo++;
	}
	
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}
	
	/// <summary>
	/// Waits one frame, then restores a movement state captured by the caller, so the hero carries
	/// on along that earlier route from the same point.
	/// </summary>
	public IEnumerator ResumeParentPath(bool wpM, List<Vector3> w, int wpC, 
	                    PathSection cPS, 
	                    List<Vector3> sP, int pID, int subWPC){
		yield return null;
		wpMode=wpM;
		wpCounter=wpC;
		wp=w;
		currentPS=cPS;
		subPath=sP;
		currentPathID=pID;
		subWPCounter=subWPC;
		
	}

	
	/// <summary>
	/// Loads the section's own point list and restarts at its first point.
	/// </summary>
	private void GetSubPath(){
		subPath = currentPS.GetSectionPath();
		currentPathID = currentPS.GetPathID();
		subWPCounter=0;
	}
	
	/// <summary>
	/// Starts one grid size ahead along the hero's local forward axis and aims for the last point
	/// of the current subPath, so subPath must not be empty. The result is delivered through
	/// SetSubPath.
	/// </summary>
	private void SearchSubPath(){
		currentPathID = currentPS.GetPathID();
		
		Vector3 startPoint = thisT.TransformPoint(0, 0, BuildManager.GetGridSize());
		
		PathFinderTD.GetPath(startPoint, 
		                    subPath[subPath.Count-1], 
		                    currentPS.platform.GetNodeGraph(), 
		                    SetSubPath);
	}
	
	/// <summary>
	/// Picks the starting index as the last point within one grid size of the hero, moving on to
	/// the next point if that one is also within range. With grid 2 and distances [5, 1.5, 1.0, 4],
	/// i=1 sets 2 and i=2 keeps 2. If no point is in range, the index stays 0.
	/// </summary>
	public void SetSubPath(List<Vector3> wp){
		
		subPath =wp;
		subWPCounter = 0;
		
		float min = BuildManager.GetGridSize();
		for(int i=0; i<wp.Count; i++){
			float dist = Vector3.Distance(wp[i], thisT.position);
			if(dist<min){
				if(wp.Count>i+1){
					float dist2 = Vector3.Distance(wp[i+1], thisT.position);
					if(dist2<min){
						subWPCounter=i+1;
					}
					else{
						subWPCounter = i;
					}	
				}
				else{
					subWPCounter = i;
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// wpCounter indexes sections here. Finishing a section increments it and clears currentPS, so
	/// the next call fetches the following section. Running past the last section triggers
	/// ReachFinalWayPoint.
	/// </summary>
	private void MovePathMode(){

		if(currentPS==null){
			
			if(path==null) return;
			
			List<PathSection> paths = path.GetPath();
			
			if(wpCounter<paths.Count){

				currentPS = paths[wpCounter];
				
				GetSubPath();
			}
			else{
				ReachFinalWayPoint();
			}
		}
		
		
		if(currentPS!=null){
			// The section's path ID changed since subPath was built, so a new route is searched
			// from the hero's position.
			if(currentPathID!=currentPS.GetPathID()){
				
				SearchSubPath();
			}
			
			if(MoveToPoint(subPath[subWPCounter])){
				
				// Flying heroes set the counter past the end after reaching a section's first
				// point, so the rest of that section is skipped.
				if(flying && subWPCounter==0){
					subWPCounter=subPath.Count+1;	
				}
				else{
					subWPCounter+=1;
				}
				
				if(subWPCounter>=subPath.Count){
					wpCounter+=1;
					currentPS=null;
				}
			}
		}
		
	}
	
	/// <summary>
	/// wpCounter indexes wp directly and advances once per reached point.
	/// </summary>
	private void MoveWPMode(){
		if(wpCounter<wp.Count){
			if(MoveToPoint(wp[wpCounter])){
				wpCounter+=1;
			}
		}
		else{
			ReachFinalWayPoint();
		}
	}
	
	/// <summary>
	/// Arrival means being within 0.15 units. The step is clamped to the remaining distance so the
	/// hero never overshoots. With speed 3, deltaTime 0.02 and slowModifier 1, it moves 0.06 per
	/// frame. Rotation only updates while currentMoveSpd is above zero.
	/// </summary>
	public override bool MoveToPoint (Vector3 point) {
		if(flying){
			point += new Vector3(0, flightHeightOffset, 0);
		}
		
		float dist=Vector3.Distance(point, thisT.position);
		if(dist < 0.15f){
			return true;
		}
		else{
			if(currentMoveSpd>0){
				Quaternion newRot = Quaternion.LookRotation(point - thisT.position);
				thisT.rotation = Quaternion.Slerp(thisT.rotation, newRot, rotateSpd*Time.deltaTime);
			}
			Vector3 moveDir = (point - thisT.position).normalized;
			thisT.Translate(moveDir*Mathf.Min(dist, currentMoveSpd*Time.deltaTime*slowModifier), Space.World);
			
			return false;
		}
	}
	
	
	/// <summary>
	/// Receives the hero's waveID, or -1 when a looping hero completes a lap.
	/// </summary>
	public delegate void ScoreHandler(int waveID);
	public static event ScoreHandler onScoreE;
	/// <summary>
	/// Receives lifeCost each time the hero scores, including every lap of a looping path.
	/// </summary>
	public delegate void ScoreDeductLifeHandler(int life);
	public static event ScoreDeductLifeHandler onScoreDeductLifeE;
	
	private void ReachFinalWayPoint(){
		// The scored flag stops a non-looping hero from scoring again while its score animation
		// plays.
		if(!scored) Score();
	}
	

	
	/// <summary>
	/// A looping hero is warped back and keeps going. Otherwise it is marked scored, plays the
	/// score clip and is unspawned after that clip's length.
	/// </summary>
	public void Score(){

		if(pathLooping){
			WarpBackToSpawnPoint();
			if(onScoreE!=null) onScoreE(-1);
			if(onScoreDeductLifeE!=null) onScoreDeductLifeE(lifeCost);
		}
		else{
			scored=true;
			
			if(scoreEffect!=null){
				ObjectPoolManager.Spawn(scoreEffect, thisT.position, Quaternion.identity);
			}
			
			float time = PlayScore();
			
			StartCoroutine(Unspawn(time));
			
			if(onScoreE!=null) onScoreE(waveID);
			if(onScoreDeductLifeE!=null) onScoreDeductLifeE(lifeCost);
		}
	}
	
	
	/// <summary>
	/// The stun effect prefab must have a child named StunStars, which is lifted to
	/// stunEffectOffset above the hero.
	/// </summary>
	public void Stunned(){
		PlayIdle();
		if(stunEffect!=null){
			stunEffectObj = ObjectPoolManager.Spawn(stunEffect, thisT.position, Quaternion.identity);
			stunEffectObj.transform.Find("StunStars").localPosition = Vector3.up*stunEffectOffset;
		}
		
	}
	
	public void Unstunned(){
		PlayMove();
		if(stunEffectObj) {
			ObjectPoolManager.Unspawn(stunEffectObj);
			stunEffectObj=null;
		}
	}
	
	
	public void SetAttackAnimation(AnimationClip aniAttack){
		AnimationClip[] animationAttackArr = new AnimationClip[1];
		animationAttackArr[0] = aniAttack;
		SetAttackAnimation(animationAttackArr);
	}
	/// <summary>
	/// Needs unitHeroAttack. If the cooldown is shorter than a clip, the clip is sped up so that
	/// its length plus 0.2 s fits the cooldown, and the time offsets are treated as fractions
	/// scaled to the played duration. Length 1.0 with cooldown 0.6 gives speed 2.0, a played
	/// duration of 0.5 s, and offset 0.5 becomes 0.25 s. Otherwise offsets are multiplied by the
	/// clip length.
	/// </summary>
	public void SetAttackAnimation(AnimationClip[] aniAttack){
		animationAttack = aniAttack;
		if(animationBody == null) return;
		
		if(aniBody==null){
			aniBody = animationBody.GetComponent<Animation>();
			if(aniBody==null)	aniBody=animationBody.AddComponent<Animation>();
		}
		if(aniBody!=null && animationAttack!=null && animationAttack.Length>0){
			int i=0;
			foreach(AnimationClip a in animationAttack){
				aniBody.AddClip(a, a.name);
				aniBody[a.name].layer = 5;
				aniBody[a.name].wrapMode = WrapMode.Once;
				
				
				if(unitHeroAttack.cooldown<aniBody[a.name].length){
					aniBody[a.name].speed = (aniBody[a.name].length+0.2f)/unitHeroAttack.cooldown;
					if(unitHeroAttack.aniAttackTimeOffsets.Length>i){
						unitHeroAttack.aniAttackTimeOffsets[i]*=aniBody[a.name].length/aniBody[a.name].speed;
					}
					else if(unitHeroAttack.aniAttackTimeOffsets.Length==0){
						// The single offset is used only when there is no per-clip array.
						unitHeroAttack.aniAttackTimeOffset*=aniBody[a.name].length/aniBody[a.name].speed;
					}
				}
				else{
					if(unitHeroAttack.aniAttackTimeOffsets.Length>i){
						unitHeroAttack.aniAttackTimeOffsets[i]*=aniBody[a.name].length;
					}
					else if(unitHeroAttack.aniAttackTimeOffsets.Length==0){
						unitHeroAttack.aniAttackTimeOffset*=aniBody[a.name].length;
					}
				}
				i+=1;
			}
		}
	}
	
	/// <summary>
	/// Uses layer 0 with looping, like the move clips, so idle and move crossfade with each other.
	/// </summary>
	public void SetIdleAnimation(AnimationClip aniIdle){
		animationIdle = aniIdle;
		if(aniBody!=null){
			aniBody.AddClip(animationIdle, animationIdle.name);
			aniBody.GetComponent<Animation>()[animationIdle.name].layer = 0;
			aniBody.GetComponent<Animation>()[animationIdle.name].wrapMode = WrapMode.Loop;
		}
	}
	
	
	public void StopAnimation(){
		if(aniBody!=null && animationIdle!=null){
			aniBody.CrossFade(animationIdle.name);
		}
	}
	
	public void ResumeAnimation(){
		PlayMove();
	}
	
	
	public bool PlayAttack(){
		// Returns false while the target is dead or the previous attack clip is still inside its
		// attacking window.
		if(unitHeroAttack.target.IsDead() || attacking )	return false;
		
		if(aniBody!=null && animationAttack!=null){
			int animID = 0;
			// A non-negative atkFlyAnimID reserves that clip for flying targets; the target is
			// cast to UnitCreep for that check.
			if(unitHeroAttack.atkFlyAnimID>=0){
				if(((UnitCreep)unitHeroAttack.target).flying){
					animID = unitHeroAttack.atkFlyAnimID;
				}
				else{
					// The int overload of Random.Range excludes its upper bound, so any clip in
					// the array may be picked.
					animID = Random.Range(0, animationAttack.Length);
				}
			}
			else{
				animID = Random.Range(0, animationAttack.Length);
			}
				
			aniBody.CrossFade(animationAttack[animID].name, 0.2f);
			
			// With per-clip offsets, the effect, its position and the hit timing all follow the
			// chosen clip.
			if(unitHeroAttack.aniAttackTimeOffsets.Length>0){
				if(attackEffects.Length>0){
					attackEffect = attackEffects[animID];
					attackEftPos = attackEftPosS[animID];
				}
				unitHeroAttack.aniAttackTimeOffset = unitHeroAttack.aniAttackTimeOffsets[animID];
			}
			
			// With several clips, the sound index matches the clip index; with one clip, a random
			// sound is chosen.
			if(animationAttack.Length>1){
				unitHeroAttack.atkSoundID=animID;
			}
			else{
				unitHeroAttack.atkSoundID = Random.Range(0, unitHeroAttack.attackSound.Length);
			}

			
			// Stops the previous timer first, so attacking clears only after the new clip's played
			// length, which is its length divided by its speed.
			StopCoroutine("WaitAttackTime");
			
			StartCoroutine("WaitAttackTime", animationAttack[animID].length/aniBody[animationAttack[animID].name].speed);
			return true;
		}
		return false;
	}
	
	
	public void StopAttack(){
		if(aniBody!=null && animationAttack!=null && animationAttack.Length>0){
			foreach(AnimationClip a in animationAttack){
				aniBody.Stop(a.name);
			}
		}
		
	}
	IEnumerator WaitAttackTime(float time){
		attacking=true;
		yield return new WaitForSeconds(time);
		attacking=false;
	}
	
	public void PlayMove(){

		if(aniBody!=null && animationMove!=null && animationMove.Length>0){
			aniBody.CrossFade(animationMove[Random.Range(0, animationMove.Length)].name, 0.1f);
		}
	}
	
	public void PlayDash(){
		if(aniBody!=null && animationDash!=null){
			aniBody.CrossFade(animationDash.name);
		}
	}
	
	
	/// <summary>
	/// Picks a random move clip and only crossfades if it is not already playing, so a running loop
	/// is not restarted.
	/// </summary>
	public void CheckAndMove(){
		if(aniBody!=null && animationMove!=null && animationMove.Length>0 && !dead){
			int i = Random.Range(0, animationMove.Length);
			if(!aniBody.IsPlaying(animationMove[i].name)){
				aniBody.CrossFade(animationMove[i].name, 0.1f);
			}
		}
	}
	public void PlayIdle(){
		// The dead and deading checks keep idle from replacing the death animation.
		if(aniBody!=null && animationIdle!=null && !dead && !deading){
			aniBody.CrossFade(animationIdle.name, 0.1f);
		}
	}
	
	public void AddAnimClip(AnimationClip clip, string animName, int layer=0){
		if(aniBody!=null){
			aniBody.AddClip(clip, animName);
			aniBody.GetComponent<Animation>()[animName].layer = layer;
			aniBody.GetComponent<Animation>()[animName].wrapMode = WrapMode.Once;
		}
	}
	public void SetAnimSpeed(string animName, float spd){
		if(aniBody!=null){
			aniBody[animName].speed = spd;
		}
	}
	
	public void PlayAnim(string anim){
		if(aniBody!=null){
			aniBody.GetComponent<Animation>().CrossFade(anim);
		}
	}
	
	/// <summary>
	/// Needs aniBody to exist, unlike the other animation helpers.
	/// </summary>
	public bool IsPlayAnim(string anim){
		return aniBody.IsPlaying(anim);
	}
	
	public void PlayFocus(){
		// Random.Range(0, 3) > 0 plays a focus line on two of every three calls.
		if(foucsUnit.Length>0 && Random.Range(0, 3)>0){
			AudioManager.PlaySound(foucsUnit[Random.Range(0, foucsUnit.Length)], thisT.position);
		}
	}
	
	IEnumerator DebugPlay(){
		yield return null;
	}
	
	public void PlaySpawn(){
		if(aniBody!=null && animationSpawn!=null && animationSpawn.Length>0){
			aniBody.CrossFade(animationSpawn[Random.Range(0, animationSpawn.Length)].name);
		}
		if(audioSpawn!=null){
			AudioManager.PlaySound(audioSpawn, thisT.position);
		}
	}
	
	public void PlayHit(){
		// Hit reactions cannot overlap: the hitting flag blocks further calls until the chosen
		// clip's length has passed. With no hit clips, the flag is never set, so the sound and
		// effect play on every call.
		if(hitting) return;

		if(aniBody!=null && animationHit!=null && animationHit.Length>0){
			int id = Random.Range(0, animationHit.Length);
			aniBody.CrossFade(animationHit[id].name);
			
			StartCoroutine(WaitHittingTime(animationHit[id].length));
		}
		if(audioHit!=null){
			AudioManager.PlaySound(audioHit, thisT.position);
		}
		if(hitEffect!=null){
			hitEffectT=ObjectPoolManager.Spawn(hitEffect, thisT.position+Vector3.up*0.5f, Quaternion.identity).transform;
			// Parented to the hero so the effect follows it.
			hitEffectT.parent = thisT;
		}
	}

	private Transform hitEffectT;
	
	IEnumerator WaitHittingTime(float time){
		hitting=true;
		yield return new WaitForSeconds(time);
		// Only drops the reference; the pooled effect itself is not unspawned here.
		hitEffectT=null;
		hitting=false;
	}
	
	
	string deadAnim="";
	
	
	/// <summary>
	/// Stops all clips and then plays either designatedDeathAni or a random death clip. It returns
	/// that clip's length for the unspawn delay, or 0 when no death clips exist. The death sound
	/// plays 80% of the time.
	/// </summary>
	public float PlayDead(){
		
		float time=0; 
		
		if(this.aniBody!=null) aniBody.Stop();

		if(this.aniBody!=null && animationDead!=null && animationDead.Length>0){
			
			int i = 0;
			if(designatedDeathAni>=0){
				i=designatedDeathAni;
			}
			else{
				i = Random.Range(0, animationDead.Length);
			}
			
			deadAnim = animationDead[i].name;
			aniBody.CrossFade(deadAnim, 0.3f, PlayMode.StopAll);
			time = animationDead[i].length;
		}
		
		deading=true;

		if(audioDead!=null && Random.Range(0f, 1f)<0.8f){
			AudioManager.PlaySound(audioDead, thisT.position);
		}
		return time;
	}
	
	public float PlayScore(){
		
		float time =0; 
		if(aniBody!=null && animationScore!=null && animationScore.Length>0){
			// Always the first score clip; the returned time is the clip's length in seconds.
			aniBody.CrossFade(animationScore[0].name);
			time = animationScore[0].length;
		}
		return time;
	}
	
	
	private List<BuffStat> activeBuffList = new List<BuffStat>();
	
	public void Buff(BuffStat newBuff){
		// Adding the same BuffStat instance twice is ignored.
		if(activeBuffList.Contains(newBuff))   return;
		
		
		activeBuffList.Add(newBuff);
		if(unitHeroAttack!=null){
			// Damage 10 with damageBuff 0.2 becomes 12, and cooldown 2 with cooldownBuff 0.25
			// becomes 1.5. UnBuff divides by the same factors, so 12 / 1.2 gives back 10.
			unitHeroAttack.damage*=(1+newBuff.damageBuff);
			unitHeroAttack.range*=(1+newBuff.rangeBuff);
			unitHeroAttack.cooldown*=(1-newBuff.cooldownBuff);
		}
		if(newBuff.regenHP>0) StartCoroutine(RegenHPRoutine(newBuff));
		
	}
	
	/// <summary>
	/// Removes only the first buff with a matching buffID and reverses its multipliers.
	/// </summary>
	public void UnBuff(int buffID){
		BuffStat buff;
		for(int i=0; i<activeBuffList.Count; i++){
			buff = activeBuffList[i];
			if(buff.buffID==buffID){
				if(unitHeroAttack!=null){
					unitHeroAttack.damage/=(1+buff.damageBuff);
					unitHeroAttack.range/=(1+buff.rangeBuff);
					unitHeroAttack.cooldown/=(1-buff.cooldownBuff);
				}
				
				activeBuffList.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Adds regenHP times deltaTime each frame, so regenHP is HP per second. The loop ends once
	/// UnBuff removes the buff.
	/// </summary>
	IEnumerator RegenHPRoutine(BuffStat buff){
		while(activeBuffList.Contains(buff)){
			GainHP(Time.deltaTime*buff.regenHP);
			yield return null;
		}
	}
	
	
	//Unit Ability
	public void AbilityArmorReduc(float val, _ModifierType modType, float duration){
		// A percentage sets the reduction modifier and a raw value sets the flat amount. Each call
		// starts its own timer that later clears both.
		if(modType==_ModifierType.percentage) dmgReducMod=val;
		else if(modType==_ModifierType.rawValueModifier) dmgReducVal=val;
		StartCoroutine(ArmorReset(duration));
	}
	
	IEnumerator ArmorReset(float duration){
		yield return new WaitForSeconds(duration);
		dmgReducMod=0;
		dmgReducVal=0;
	}
	
	
	/// <summary>
	/// References to the move target object and any spawning tower or base are dropped at once,
	/// then the object returns to the pool after duration seconds.
	/// </summary>
	IEnumerator Unspawn(float duration){
		if(unitHeroAttack!=null ){
			if(unitHeroAttack.moveTargetObj!=null) unitHeroAttack.UnSpawnTargetObj();
			if(unitHeroAttack.towerSpawnMe!=null) unitHeroAttack.towerSpawnMe.RemoveUnSpawnUnit(unitHeroAttack);
			if(unitHeroAttack.reinForceBase!=null) unitHeroAttack.reinForceBase.RemoveUnSpawnUnit(unitHeroAttack);
		}
		
		if(stunEffectObj) {
			ObjectPoolManager.Unspawn(stunEffectObj);
			stunEffectObj=null;
		}
		
		
		yield return new WaitForSeconds(duration);
		
		ObjectPoolManager.Unspawn(thisObj);
	}
	
	/// <summary>
	/// Same cleanup as Unspawn but with no delay; the stun effect is only released when
	/// unitHeroAttack exists.
	/// </summary>
	public void UnSpawnNow(){
		if(unitHeroAttack!=null ){
			if(unitHeroAttack.moveTargetObj!=null) unitHeroAttack.UnSpawnTargetObj();
			if(unitHeroAttack.towerSpawnMe!=null) unitHeroAttack.towerSpawnMe.RemoveUnSpawnUnit(unitHeroAttack);
			if(unitHeroAttack.reinForceBase!=null) unitHeroAttack.reinForceBase.RemoveUnSpawnUnit(unitHeroAttack);
			
			if(stunEffectObj) {
				ObjectPoolManager.Unspawn(stunEffectObj);
				stunEffectObj=null;
			}
		}
		
		ObjectPoolManager.Unspawn(thisObj);
	}
	
	/// <summary>
	/// Releases only the move target object and the stun effect, leaving tower and base references
	/// untouched.
	/// </summary>
	public void UnSpawnSimple(){
		if(unitHeroAttack!=null && unitHeroAttack.moveTargetObj!=null) unitHeroAttack.UnSpawnTargetObj();
		ObjectPoolManager.Unspawn(thisObj);
			
		if(stunEffectObj) {
			ObjectPoolManager.Unspawn(stunEffectObj);
			stunEffectObj=null;
		}
	}
	
	/// <summary>
	/// True when the creep's attack mode covers this hero: Both always matches, Air only flying
	/// heroes and Ground only ground heroes.
	/// </summary>
	public bool TargetModeAvalible(UnitCreep check){
		if(check==null)	return false;
		
		if(check.unitCreepAttack==null)   return false;
		
		if(check.unitCreepAttack.targetMode==_TargetMode.Both)   return true;
		
		if(check.unitCreepAttack.targetMode==_TargetMode.Air && flying) 	return true;
		if(check.unitCreepAttack.targetMode==_TargetMode.Ground && !flying) 	return true;
		
		return false;
	}


	public delegate void ResourceGainHandler(GainResourcePos grp);
	public static event ResourceGainHandler onGainResourceE;
}
