using UnityEngine;

//master object class for unit skill
//an instance of this class is created for each skill

[System.Serializable]
public class SkillItem{
	public bool ActiveInList=true;

	public string name="magic";
	public string SkillFunc=string.Empty;

	public bool OnlyInBattle;
	public bool useDeadHitBack;

	public int skillLevel;
	[HideInInspector]
	public int realLevel;

	[HideInInspector] public UnitHeroSkill skill;

	public AnimationClip heroAnim;
	public float animSpeed=1;

	public AudioClip effectSound;
	public AudioClip heroSound;
	public GameObject effectPrefab;
	[HideInInspector] public GameObject effectObj;

	public float magicAnimOffset;

	public float applyEffectTime;

	[HideInInspector] public float currentTime;
	
	public bool canFireNow=true;
	public float cooldown=1;

	public int damageType;

	private float colddownDelay;

	
	//reset the cooldown timer counter
	public void ResetCoolDown(){
		canFireNow=false;
		currentTime=Time.time;
		colddownDelay=0;
	}
	
	//wait for cooldown time, set canFireNow to true once its ready
	public SkillItem WaitCoolDown(){
		//only start counting cooldown time if skill is not currenly firing
		if(Time.time-currentTime>=cooldown+colddownDelay){
			//if not currently firing
			if(!skill.IsFiring()){
				canFireNow=true;
				currentTime=Time.time;
				return this;
			}
			else{
				// While the skill is still firing, the wait grows by 2 seconds, so with cooldown 5
				// it next becomes ready 7 seconds after currentTime.
				colddownDelay=2.0f;
			}
		}
		// Returns the item only on the call that makes it ready; every other call gets null.
		return null;
	}

	public void ResetItem(){
		currentTime=0;
		canFireNow=false;
		colddownDelay=0;
	}

	public void InitItem(){
		//基地减少空降兵cd时间
		if(name=="FlyerDown" && skillLevel>0){
			// Indexed by skillLevel, so level 1 gives 50 seconds; slot 0 is never read because
			// skillLevel must be above 0.
			int[] cds=new int[4]{60,50,35,25};
			cooldown=cds[skillLevel];
		}
		//没有披挂的战士有概率补助
		if(name=="GetMoney"&& skillLevel>0){
			float[] probability=new float[4]{0.1f,0.33f,0.45f,1.0f};
			float random=Random.Range(0,1.0f);
			// The roll happens once per InitItem call; on success every later Unit.onDeadE event
			// grants 1 resource.
			if(random<=probability[skillLevel]){
				Unit.onDeadE+=GainMoneyPlus1;
			}
		}

		//英雄拥有额外生命
		if(name=="FastSpeed"&& skillLevel>0){
			float[] ex=new float[4]{50,150,200,300};
			skill.atk.unit.AddHP(ex[skillLevel]);
		}
		//英雄额外伤害
		if(name=="AttackUp"&& skillLevel>0){
			// A flat +6 at any level above 0.
			skill.atk.damage+=6.0f;
		}

		// Repeats every 0.3 seconds whatever skillLevel is.
		if(name=="PassiveDamageDown") skill.InvokeRepeating("PassiveDamageDown",0,0.3f);

		//降低视力
		if(name=="NoThreat"&& skillLevel>0){
			float[] cds=new float[4]{120,100,80,55};
			cooldown=cds[skillLevel];
		}
		//降低回城cd
		if(name=="MoveFromBattle"&& skillLevel>0){
			float[] cds=new float[4]{60,50,40,23};
			cooldown=cds[skillLevel];
		}
		//增加红龙攻速
		if(name=="FastAttack"&& skillLevel>0){
			float[] cooldownCuts=new float[4]{0.1f,0.3f,0.5f,1.0f};
			// Lowers the attack cooldown itself; level 2 takes 0.5 seconds off.
			skill.atk.cooldown-=cooldownCuts[skillLevel];
		}
	}

	void GainMoneyPlus1(int waveID){
		GameControl.GainResource(1);
	}
}
