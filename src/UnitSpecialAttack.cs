/*
 * Holds special attacks for a hero or creep attacker. Awake links each item back to this host,
 * registers its clip on whichever attack component is set, and pre-creates one pooled copy of each
 * effect prefab.
 */
using UnityEngine;

public class UnitSpecialAttack : MonoBehaviour {	
	public UnitHeroAttack hatk;
    public UnitCreepAttack catk;

    public SpecialAttackItem[] ATKs;

    [HideInInspector] public SpecialAttackItem currentItem;

	public void GetRandomAtkItem () {
		
		if(ATKs.Length>0){
			// The integer Random.Range excludes its upper bound, so every index from 0 to Length-1
			// is equally likely.
			int number=Random.Range(0, ATKs.Length);
			currentItem=ATKs[number];
		}
	}

	void Awake(){

		foreach(SpecialAttackItem si in ATKs){
			si.host = this;
			// Effects are only pooled for items that have an attack clip.
			if(si.atkClip != null){
				if(hatk)
					hatk.unit.AddAnimClip(si.atkClip, si.atkClip.name,1);
				if(catk)
					catk.unit.AddAnimClip(si.atkClip, si.atkClip.name,1);
				
				if(si.catchFX.atkEffectPrefab!=null){
					
					ObjectPoolManager.New(si.catchFX.atkEffectPrefab, 1);
				}
				
				if(si.atkEffects.Length>0){
					for(int i=0; i<si.atkEffects.Length; i++){
						ObjectPoolManager.New(si.atkEffects[i], 1);
					}
				}
			
				if(si.movieTitlePrefab != null){
					ObjectPoolManager.New(si.movieTitlePrefab, 1);
				}
			}	
		}
	}
	
}
