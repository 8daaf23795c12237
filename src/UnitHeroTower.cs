/*
 * Keeps a squad of pooled hero soldiers around the tower. Once the tower is built, SpawnAllOnce
 * fills the squad, and SpawnTowerUnit then adds one soldier per wave interval whenever a slot is
 * freed. Three coroutines started after OnEnable share spawnList, the spawn counters and
 * autoSignTargets: one spawns, one pulls stragglers back inside range, and one hands creeps near
 * the rally point to soldiers every 0.3 seconds. The player moves the rally point by clicking
 * terrain while the static SettingRallyPoint flag is raised for this tower. OnDisable despawns the
 * squad and resets the counters, so the next enable starts fresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//详细设定兵营兵
//obj first set to create units
//spawn unit once by one
//stop all coroutine an clean the list when unactive

[AddComponentMenu("TDTK/InGameObject/HeroTower")]
public class UnitHeroTower : UnitTower {
	/// <summary>
	/// Cap on soldiers alive at once. Start sizes rallyPoint and autoSignTargets from it, so
	/// changing it later also needs those arrays rebuilt, as CaculateUnion does.
	/// </summary>
	public int spawnTotalNumber=3;
	[HideInInspector]	public int currentSpawnNumber;
	public float backToRallyTime=0.5f;

	public float spawnInterval=3.0f;
	public UnitSpawnWave[] waves;
	[HideInInspector]	public List<UnitHeroAttack> spawnList=new List<UnitHeroAttack>();
	[HideInInspector]	public Vector3[] rallyPoint;
	[HideInInspector] public Vector3 realRallyPos;
	public static UnitHeroTower lastSettingTower=null;
	private bool checkSetting;
	public static bool SettingRallyPoint=false;
	[HideInInspector]	public bool spawnWaveFinished=false;
	/// <summary>
	/// Soldiers counted toward the cap. It rises with currentSpawnNumber on every spawn and drops
	/// with it in RemoveUnSpawnUnit.
	/// </summary>
	private int spawnedWaveNo=0;

	private List<UnitCreep> inRangeList=new List<UnitCreep>();
	private UnitCreep lastTarget;
	private List<UnitCreep> tempList=new List<UnitCreep>();

	 /// <summary>
	 /// Slot i holds the creep that soldier i is sent to attack, or null when nothing is assigned.
	 /// </summary>
	 public UnitCreep[] autoSignTargets;

	 private float unitSpace=1.0f;

	public override void Start () {
		base.Start();
		rallyPoint=new Vector3[spawnTotalNumber]; 
		autoSignTargets=new UnitCreep[spawnTotalNumber]; 
		for (int i = 0; i < spawnTotalNumber; i++) {
			autoSignTargets[i]=null;
		}
		// Creep search starts around the first wave's spawn point until the player places a rally
		// point.
		realRallyPos=waves[0].spawnPos.position;
	}

	/// <summary>
	/// Waits until the tower is built. Then, for each wave, it spawns that wave's spawnNumber
	/// soldiers from the prefab for currentLvl. It stops once the cap is reached or while an
	/// upgrade runs. Each soldier is sent to its rally slot one frame after it spawns.
	/// </summary>
	private IEnumerator SpawnAllOnce(){
		while (!IsBuilt()) {
			yield return null;
		}
		if(!spawnWaveFinished){
			foreach(UnitSpawnWave w in waves){
				if(w.unitLevelPrefab[currentLvl]!=null){
					for(int i=0;i<w.spawnNumber;i++){
						if(spawnedWaveNo<spawnTotalNumber && !upgrading){
							GameObject unitObj=ObjectPoolManager.Spawn(w.unitLevelPrefab[currentLvl],w.spawnPos.position,Quaternion.identity);
							UnitHeroAttack unitAttack=unitObj.GetComponent<UnitHeroAttack>();
							unitAttack.towerSpawnMe=this;

							spawnList.Add(unitAttack);
							// Raises the soldier's full HP by the percent that TechnicManager
							// grants this tower.
							unitAttack.unit.SetFullHPTempByPercent(TechnicManager._instance.AddWarriorHPPercent(this));
							currentSpawnNumber++;
							spawnedWaveNo++;
							yield return null;
						MoveToInitRally(unitAttack,w,rallyPoint[i],i);
						}
						
					}
				}
			}
			if(spawnedWaveNo>=spawnTotalNumber){
				spawnWaveFinished=true;
			}
		}
	} 
	
	public void LateUpdate(){
		// The base per-frame logic runs here, inside LateUpdate.
		base.Update();

		// checkSetting makes the indicator animation start once per setting session.
		// SetClickRallyPoint clears it again.
		if(SettingRallyPoint && !checkSetting){
			GameControl.gameControl.PlayIndicatorAnim(true);
			checkSetting=true;
		}
		if(SettingRallyPoint && lastSettingTower==this){//显示终点控制点
			SetClickRallyPoint();
		}
	}

	/// <summary>
	/// Clears the squad and any running loops, then restarts them through DealWithTechnic.
	/// </summary>
	void OnEnable(){//每次出现  开启协程 * 动作值重新开始
		spawnList.Clear();
		StopAllCoroutines();	
		DealWithTechnic();
	}

	void DealWithTechnic(){
		//降低兵营出兵时间
		waves[0].spawnUnitInterval-=TechnicManager._instance.ReduceWarriorSpawnTime(this);
		// The spawn interval cut is taken here and given back in OnDisable.
		StartCoroutine(CaculateUnion());

	}
	/// <summary>
	/// Waits one frame. If technology allows a union, it looks for hero towers within 3 units on
	/// the tower layer. The result includes this tower, which is why more than one hit is needed.
	/// Each neighbour is reset to three slots, with its third target cleared and its third rally
	/// point copied from the first. Both towers are marked unfinished so spawning resumes.
	/// </summary>
	IEnumerator CaculateUnion(){
		yield return null;
		if(TechnicManager._instance.BarrackCanUnion(this)){
			Collider[] cols=Physics.OverlapSphere(thisT.position,3.0f,1<<LayerManager.LayerTower());
			//获得真兵营数量大于1
			if(cols!=null && cols.Length>1){//判断只有自己
				//有一个不同就为真兵营
				bool has=false;
				for(int i=0;i<cols.Length;i++){
					UnitHeroTower ut=cols[i].GetComponent<UnitHeroTower>();
					if(ut!=null && ut!=this){
						//如果i号兵营消失，重置其他信息
						for(int j=0;j<3;j++){
							ut.autoSignTargets=new UnitCreep[3]{ut.autoSignTargets[0],ut.autoSignTargets[1],null};
						}
						ut.rallyPoint=new Vector3[3]{ut.rallyPoint[0],ut.rallyPoint[1],ut.rallyPoint[0]};
						ut.spawnWaveFinished=false;
						ut.waves[0].spawnNumber=3;
						ut.spawnTotalNumber=3;
						has =true ;
					}
				}
				if(has){
					//this empty tower setting
					spawnTotalNumber=3;
					waves[0].spawnNumber=spawnTotalNumber;
					spawnWaveFinished=false;
					rallyPoint=new Vector3[spawnTotalNumber];
					for(int j=0;j<3;j++){
						autoSignTargets=new UnitCreep[3];
						
					}
				}
			}
		}
		// These loops run until StopAllCoroutines in OnDisable or RemoveUnitWhenSold.
		StartCoroutine("SpawnTowerUnit");
		StartCoroutine("ReBackToRally");
		StartCoroutine("AutoAssignSoilderTarget");
	}

	void OnDisable(){
		RemoveUnitWhenSold();
		currentSpawnNumber=0;
		spawnWaveFinished=false;
		spawnedWaveNo=0;
		upgrading=false;
		// Gives back the technic reduction that OnEnable takes, so each enable starts from the
		// set interval.
		waves[0].spawnUnitInterval+=TechnicManager._instance.ReduceWarriorSpawnTime(this);
	}

	/// <summary>
	/// Runs SpawnAllOnce to the end, then polls every frame. While the squad is not full, it walks
	/// the waves again.
	/// </summary>
	IEnumerator SpawnTowerUnit(){
		yield return StartCoroutine("SpawnAllOnce");
		while(true){
			if(IsBuilt() && !spawnWaveFinished){
				foreach(UnitSpawnWave w in waves){
					if(w.unitLevelPrefab[currentLvl]!=null){
						for(int i=0;i<w.spawnNumber;i++){
							// The wait comes before the cap check, so every slot of a pass costs
							// one interval even when nothing spawns. Example: cap 3 with one
							// soldier lost: the first slot waits and spawns, and the next two only
							// wait.
							yield return new WaitForSeconds(w.spawnUnitInterval);
							if(spawnedWaveNo<spawnTotalNumber && !upgrading ){
								GameObject unitObj=ObjectPoolManager.Spawn(w.unitLevelPrefab[currentLvl],w.spawnPos.position,Quaternion.identity);
								UnitHeroAttack unitAttack=unitObj.GetComponent<UnitHeroAttack>();
								unitAttack.towerSpawnMe=this;
								
								spawnList.Add(unitAttack);
								unitAttack.unit.SetFullHPTempByPercent(TechnicManager._instance.AddWarriorHPPercent(this));
								currentSpawnNumber++;
								spawnedWaveNo++;
								yield return null;
								MoveToInitRally(unitAttack,w,rallyPoint[i],i);
							}
							
						}
					}
				}
				// Recomputed after every pass, so a removal made during the pass is picked up on
				// the next one.
				if(spawnedWaveNo>=spawnTotalNumber){
					spawnWaveFinished=true;
				}
				else{
					spawnWaveFinished=false;
				}
			}
			yield return null;
		}
	}

	//when have unit who the path is near the rally point, one will be removed .
	public void RemoveUnSpawnUnit(UnitHeroAttack u){
		// Frees one slot. Clearing spawnWaveFinished lets SpawnTowerUnit spawn a replacement. A
		// soldier not in spawnList changes nothing.
		if(u!=null){
			if(spawnList.Contains(u)){
				spawnList.Remove(u);
				spawnedWaveNo--;//have spawned number one less when one removed
				currentSpawnNumber--;
				spawnWaveFinished=false;
			}	
		}
	}

	//回到集合点不在攻击状态
	IEnumerator ReBackToRally(){
		// Every backToRallyTime seconds, each active soldier farther than GetRange from the tower
		// is sent back in. Soldiers that are force-moving or in an abnormal state are left alone.
		// The target is 75% of the range along the flat line from the tower to the soldier.
		// Example: range 4 and a soldier 6 units east gives a point 3 units east.
		while(true){
			for(int i=0;i<currentSpawnNumber;i++){
				if(i<spawnList.Count && spawnList[i].gameObject.activeInHierarchy && Vector3.Distance(thisT.position,spawnList[i].transform.position)>GetRange()&& !spawnList[i].unit.ForceMoving && !spawnList[i].unit.InUnNormalState()){
					Vector3 dir=(spawnList[i].unit.thisT.position-thisT.position).normalized;
					dir.y=0;
					Vector3 p=thisT.position;
					p.y=0;
					//每次大约只会移动一次，集合点靠近起源点
					spawnList[i].MoveSoldierToRally(p+dir*GetRange()*0.75f);
		} 
	}
			yield return new WaitForSeconds(backToRallyTime);
		}
	}

	/// <summary>
	/// Before the player sets a rally point, soldier i goes to the wave's rallyPos shifted along x
	/// by i*unitSpace - spawnTotalNumber*unitSpace/2. Three soldiers one unit apart get -1.5, -0.5
	/// and 0.5. After that, the stored rallySet is used.
	/// </summary>
	public void MoveToInitRally(UnitHeroAttack u,UnitSpawnWave w,Vector3 rallySet,int i){
		if(!rallyAlreadySet){
			//确保进队时 ，是直接增加点   不需要改变锚点
		Vector3 targetPos=w.rallyPos.position+new Vector3(-unitSpace*spawnTotalNumber/2+i*unitSpace,0,0);
			u.MoveSoldierToRally(targetPos);	
		}
		else{
			u.MoveSoldierToRally(rallySet);	
		}
	}

	/// <summary>
	/// Set to true only in SetClickRallyPoint.
	/// </summary>
	private bool rallyAlreadySet;
	//worked with rally point
	IEnumerator AutoAssignSoilderTarget(){
		// Every 0.3 seconds, it gathers the creeps within 2.5 units of realRallyPos that match the
		// target mask and accept the first soldier as a target, sorted nearest first. Each slot's
		// creep is dropped if the list is empty or the creep is beyond tower range. Empty slots
		// are refilled with creeps not yet taken. Each soldier then receives its slot's creep.
		while (true) {
			inRangeList.Clear();
			
			Collider[] cols=Physics.OverlapSphere(realRallyPos,2.5f,GetTargetMask());
			if(cols.Length>0){
				foreach(Collider c in cols){
					UnitCreep uc=c.GetComponent<UnitCreep>();
					// spawnList[0] stands in for the whole squad when checking target mode, which
					// is why currentSpawnNumber must be above zero.
					if(currentSpawnNumber>0 && uc.TargetModeAvalible(spawnList[0].unit)){
						inRangeList.Add(uc);
					}
				}
				// Nearest to the search point first.
				inRangeList.Sort(Compare);
			}
			for(int i=0;i<spawnTotalNumber;i++){
				if(i<autoSignTargets.Length){//如果单个目标变为null则需要反应出来
					if(autoSignTargets[i]!=null){
						if(inRangeList.Count==0 || Vector3.Distance(autoSignTargets[i].thisT.position,thisT.position)>GetRange()){
							autoSignTargets[i]=null;
						}
					}
				}
				if(i<autoSignTargets.Length){
					//上来确保所有攻击可达
					if(autoSignTargets[i]==null){
						autoSignTargets[i]=GetLastNotSameTarget();
					}
					else{//从弱到强自动分配三个目标，去掉最近的，一样的目标,保证攻击列表有3个目标  这里inrange 和autoassgin矛盾
						//重复分配的目标 确保每次如果inrange排行表单变化，那么一定会抹去之前的记录
						if(!inRangeList.Contains(autoSignTargets[i])){
							autoSignTargets[i]=null;
							autoSignTargets[i]=GetLastNotSameTarget();
						} 
						else if(lastTarget==autoSignTargets[i] && currentSpawnNumber>1){
							autoSignTargets[i]=GetLastNotSameTarget();
						}  
					}
					lastTarget=autoSignTargets[i];
				}
			}
			//auto assign soilder attack target onece
			for(int i=0;i<currentSpawnNumber;i++){
				// Soldiers the player ordered onto a hero move target keep that order. All others
				// get their slot's creep.
				if(!spawnList[i].unit.ForceMoving || (spawnList[i].target.gameObject.layer!=LayerManager.LayerHeroMoveTarget() && spawnList[i].unit.ForceMoving)){
					spawnList[i].target=autoSignTargets[i];
					//每一个设定目标都有call back ，如果不采用回调，则要改变下面的攻击期限
					if(autoSignTargets[i]!=null && autoSignTargets[i].unitCreepAttack!=null){
						// The creep is told to fight back at the soldier assigned to it.
						autoSignTargets[i].unitCreepAttack.SetTarget(spawnList[i].unit);
					}
				}
			}
			yield return new WaitForSeconds(0.3f);
		}
	}

	private UnitCreep lastCountedTarget;
	//正在攻击的目标数量  
	private int GetAtkTargetCount(){
		lastCountedTarget=null;
		int targetCount=0;
		foreach(UnitCreep u in autoSignTargets){
			if(u!=null){
				if(lastCountedTarget!=u){
					targetCount++;
					lastCountedTarget=u;
				}
			}
		}
		return targetCount;
	}

	/// <summary>
	/// Copies the in-range list, removes every creep already held in a slot, and returns the
	/// nearest one left. If all are taken, it returns the nearest overall, so extra soldiers double
	/// up. Example: in range [A,B,C] and slots [A,null,null] gives B. It returns null when nothing
	/// is in range.
	/// </summary>
	private UnitCreep GetLastNotSameTarget(){//0 1 2 根据距离进行测试
		tempList.Clear();//每次重新分配时将没攻击到的赋给这个数组
		inRangeList.ForEach(delegate (UnitCreep i) {
			tempList.Add(i);
		});
		foreach(UnitCreep u in autoSignTargets){//保证inrangeList里面有listattacktarget作为判断条件
			if(u!=null){
				tempList.Remove(u);//每次排序已经过  队列中前三依次优先攻击  所有结果优先按列表攻击前三
			}
		}
		if(tempList.Count>0){
			return tempList[0];
		}
		else{
			if(inRangeList.Count>0){
				return inRangeList[0];
			}
			else return null;
		}
	}

	/// <summary>
	/// Releases every slot and makes each assigned creep drop its target, so assignment rebuilds
	/// around the new rally point.
	/// </summary>
	public void LostAttackingListTarget(){
		for(int i=0;i<autoSignTargets.Length;i++){
			if(autoSignTargets[i] !=null && autoSignTargets[i].unitCreepAttack!=null){
				autoSignTargets[i].unitCreepAttack.LoseTarget();
			}
			autoSignTargets[i]=null;
		}
	}
	/// <summary>
	/// Both combines the ground and flying creep layers. Air and Ground use one layer each, and any
	/// other mode keeps mask 1.
	/// </summary>
	public LayerMask GetTargetMask(){
		LayerMask mask=1;
		if(targetMode==_TargetMode.Both){
			LayerMask m1=1<<LayerManager.LayerCreep();
			LayerMask m2=1<<LayerManager.LayerCreepF();
			mask=m1|m2;
		}
		else if(targetMode==_TargetMode.Air){
			mask=1<<LayerManager.LayerCreepF();
		}
		else if(targetMode==_TargetMode.Ground){
			mask=1<<LayerManager.LayerCreep();
		}
		return mask;	
	}
	/// <summary>
	/// True only when spawning has finished, no upgrade is running and no soldier is active.
	/// </summary>
	private bool CheckAllDead(){
		bool allDead=true;
		if(upgrading) return false;
		if(spawnWaveFinished){
			foreach(UnitHeroAttack u in spawnList){
				if(u.gameObject.activeInHierarchy){
					allDead=false;
					break;
				}
			}
		}
		else return false;
		return allDead;
	}
	
	//ui控制代码
	private void SetClickRallyPoint(){
		// A left click is cast against terrain within 100 units. A hit becomes the rally centre,
		// with slots spread along x as in MoveToInitRally. Active soldiers in a normal state walk
		// to their points, old targets are released and a message is shown. Any click ends the
		// setting mode.
		if(Input.GetMouseButtonDown(0)){
			Ray ray=Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0));
			RaycastHit hit;
			if(Physics.Raycast(ray,out hit,100,1<<LayerManager.LayerTerrain())){
				realRallyPos=hit.point;
				for(int i=0;i<spawnTotalNumber;i++){
					rallyPoint[i]=hit.point+new Vector3(-unitSpace*spawnTotalNumber/2+i*unitSpace,0,0);
					Vector3 dir=(realRallyPos-thisT.position).normalized;
					dir.y=0;
					// A slot beyond range pulls the centre to the range edge, in the direction of
					// the click. Example: range 4 and a click 6 units north puts the centre 4
					// units north.
					if(Vector3.Distance(rallyPoint[i],thisT.position)>GetRange()){
						realRallyPos=thisT.position+dir*GetRange();
						// find no collider near by the realRallyPos
						if(Physics.OverlapSphere(realRallyPos,0.1f)!=null){
							rallyPoint[i]=realRallyPos+new Vector3(-unitSpace*spawnTotalNumber/2+i*unitSpace,0,0);
						}
						else{
							GameMainUI2._instance.ShowCross(realRallyPos);
							return;
						}
					}
				}
				GameMainUI2._instance.ShowArrow(realRallyPos);
				for(int i=0;i<currentSpawnNumber;i++){
					if(i<spawnList.Count){
						//不要操作中的移动对象
						if(spawnList[i].gameObject.activeInHierarchy && !spawnList[i].unit.InUnNormalState()){
							spawnList[i].MoveSoldierToRally(rallyPoint[i]);
						}
					}
					rallyAlreadySet=true;
				}
				//从锁定的集合点出发。同时
				LostAttackingListTarget();
				UI.DisplayMessage(ScreenSkillManager._instance.messageItems[8]);
				
			}
			//如果不是落在可修建范围
			else if(Physics.Raycast(ray,out hit,100,1<<LayerManager.LayerGround())){
				GameMainUI2._instance.ShowCross(hit.point);
			}
			SettingRallyPoint=false;
			checkSetting=false;
			GameControl.gameControl.PlayIndicatorAnim(false);
		}
	}
	
	public void RemoveUnitWhenSold(){
		// Loops are stopped first so they cannot refill the squad while it is despawned.
		StopAllCoroutines();
		for(int i=0;i < spawnList.Count;i++){
			if(spawnList[i].unit && spawnList[i].unit.gameObject.activeInHierarchy){
				spawnList[i].unit.UnSpawnSimple();
			}
		}
		spawnList.Clear();
	}
	
	private int currentLvl;
	private bool upgrading;
	/// <summary>
	/// lvl is 1-based, so level 1 uses prefab index 0. Each current soldier is replaced at the same
	/// position by one of the new level, and the count is kept. upgrading blocks the spawn loops in
	/// the meantime. The positions come from spawnList but the count comes from currentSpawnNumber,
	/// so the two must match.
	/// </summary>
	public void UpgradeSoidler(int lvl){
		if(waves.Length > 0 && waves[0].unitLevelPrefab.Length > 0){
			currentLvl=lvl-1;
		}else{//没有前缀 返回
			return;
		}
		upgrading=true;
		int spawnNum=currentSpawnNumber;
		Vector3[] atkWhenPos=new Vector3[spawnList.Count];
		for(int i=0;i<spawnList.Count;i++){
			atkWhenPos[i]=spawnList[i].unit.thisT.position;
			spawnList[i].unit.UnSpawnSimple();
		}
		spawnList.Clear();
		for(int i=0;i<spawnNum;i++){
			GameObject unitObj=ObjectPoolManager.Spawn(waves[0].unitLevelPrefab[currentLvl],atkWhenPos[i],Quaternion.identity);
			UnitHeroAttack unitAttack=unitObj.GetComponent<UnitHeroAttack>();
			unitAttack.towerSpawnMe=this;
			spawnList.Add(unitAttack);
			unitAttack.unit.SetFullHPTempByPercent(TechnicManager._instance.AddWarriorHPPercent(this));
		}
		upgrading=false;
		spawnWaveFinished=false;
	}
	
	/// <summary>
	/// Sorts by distance to realRallyPos, nearest first. Example: 1.0 against 2.5 gives -1, and
	/// equal distances give 0.
	/// </summary>
	public int Compare(UnitCreep c1,UnitCreep c2){
		int value=0;
		if(Vector3.Distance(c1.thisT.position,realRallyPos)<Vector3.Distance(c2.thisT.position,realRallyPos)){
			value=-1;
		}else if(Vector3.Distance(c1.thisT.position,realRallyPos)>Vector3.Distance(c2.thisT.position,realRallyPos)){
			value=1;
		}
		return value;
	}
}
